using UnityEngine;

/// <summary>
/// S_ Destroy collectible.
/// This class manages any destroy tokens that the player doesn't collect that should be 
/// removed when you leave a scene.
/// </summary>
public class S_DestroyCollectible : S_Mono {
	
	private S_Brick_Manager	brickManagerScript;
	
	private Vector2			arrayIndex;
	
	private float			p_distanceFromReelAndCheese;
	
	private S_GUI_SpriteElement p_destroyMiniMapIcon;
	
	public GameObject		collectParticlePrefab;
	
	// Use this for initialization
	private void Start () {
		brickManagerScript = S_Brick_Manager.instance();
		
		// Registers with the mini map once, when the scene starts this object.
		S_MiniMap.instance().AddDestroyIcon(this.gameObject);
	}
	
	// Get the collectible when we enter its collider.
	public void OnTriggerEnter(Collider other)
	{
		if(other.tag.Equals("mouse"))
		{
			Collected();
		}
	}
	
	// Play a sound and visual effect when we collect it.
	private void Collected()
	{
		// Remove the mesh collider so we can't activate it multiple times.
		Destroy(collider);
		
		// Burst of sparkly things.
		Instantiate(collectParticlePrefab, transform.position, Quaternion.identity);
		 
		// Hook this to the brick manager.
		brickManagerScript.DestroyTokenCollected(this);
		
		// Play the particular 'power up' noise for our destroy token.
		AudioController.Play("DestroyPointsIncrease");
		
		// Destroy this object.
		DeleteObject();
	}
	
	/// <summary>
	/// Uses arrayIndex.x, so SetArrayIndex should run first; until then x is zero.
	/// </summary>
	public void SetIcon(S_GUI_SpriteElement destroyIcon)
	{
		p_destroyMiniMapIcon = destroyIcon;
		
		S_MiniMap.instance().SetIcon(arrayIndex.x, p_destroyMiniMapIcon);
	}
	
	/// <summary>
	/// Setting the index also refreshes the sort key used by CompareDestroysByReelDistance.
	/// </summary>
	public void SetArrayIndex(Vector2 arrayIndex)
	{
		this.arrayIndex = arrayIndex;
		
		CalculateDistanceFromReel();
	}
	
	/// <summary>
	/// Compare destroys by reel's distance.
	/// Sorts the cheese non-destroys so that those with the mouse will be sorted closer 
	/// to those without.
	/// </summary>
	/// <returns>
	/// The value of (collectible1.p_distanceFromReelAndCheese - destroy2.p_distanceFromReelAndCheese).
	/// </returns>
	/// <param name='collectible1'>
	/// The to compare.
	/// </param>
	/// <param name='collectible2'>
	/// The other to compare it to.
	/// </param>
	public static int CompareDestroysByReelDistance(S_DestroyCollectible collectible1, S_DestroyCollectible collectible2)
	{
		// Nulls sort to bottom.
		if(collectible1 == null)
		{
			// If both destroys do not exist, they're equal, otherwise 1 is smaller.
			if(collectible2 == null)
				return 0;
			else
				return -1;
		}
		
		if(collectible2 == null)
		    return 1;
		
		// compare with destroy2 as we want to put collectibles with the reel at low distances to the reel, so negative equals lower,
		// and we want collectibles with the cheese at low distances to cheese, so positive must be higher.
		int result = collectible1.p_distanceFromReelAndCheese.CompareTo(collectible2.p_distanceFromReelAndCheese);
	    
		// Both branches return the float comparison's result unchanged.
		if (result != 0)
	        return result;
	
		return 0;
	}
	
	public void CalculateDistanceFromReel()
	{
		// Reel distance minus cheese distance, so negative values lie nearer the reel. Example:
		// reel (0,0), cheese (4,0), index (1,0) gives 1 - 3 = -2.
		p_distanceFromReelAndCheese = Vector2.Distance(S_Reel.instance().GetArrayIndex(), 
			arrayIndex) - Vector2.Distance(S_Cheese.instance().GetArrayIndex(), arrayIndex);
	}
	
	public Vector2 GetArrayIndex()
	{
		return arrayIndex;
	}
	
	public void DeleteObject()
	{
		// Only an icon handed over through SetIcon is removed; Unity's object test is also false
		// once that icon is destroyed.
		if(p_destroyMiniMapIcon)
			S_MiniMap.instance().DeleteDestroyIcon(p_destroyMiniMapIcon);
		
		Destroy(gameObject);
	}
}
