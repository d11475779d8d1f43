using UnityEngine;

// One kind of brick given to the player in a puzzle level: its shape (0..6), its type and how many of them.
// A value type: the editor copies an entry of its list, changes it and writes it back.
[System.Serializable]
public struct PUZZLEBRICK_INFO
{
	public int					shape;
	public S_Brick.BrickType	type;
	public int					quantity;

	public PUZZLEBRICK_INFO (int _shape, S_Brick.BrickType _type, int _quantity)
	{
		shape 		= _shape;
		type 		= _type;
		quantity 	= _quantity;
	}
}
