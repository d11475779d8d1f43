/*
 * Base for every cell stored in the brick manager's grid at arrayIndex. It gives transform
 * helpers, empty hooks for mesh setup and mouse proximity, a default reaction to a mouse touch,
 * and removal that clears the grid slot before the object is destroyed.
 */
using UnityEngine;


public abstract class S_ArrayElement : S_Mono{
	public enum Type{
        BRICK_TILE,
		STATIC_ELEMENT,
        WATER_ELEMENT,
        ACID_ELEMENT
	}

	public enum MouseTouch{
		TOUCH_SIDE,
		TOUCH_LEFT,
		TOUCH_RIGHT,
		TOUCH_UP,
		NEAR_UP,
		NEAR_LEFT,
		NEAR_RIGHT
	}

	public Vector2 arrayIndex;
	public Type elementType;

	[SerializeField]
	protected Transform p_thisTransform;

	public void Unparent(){
		p_thisTransform.parent = null;
	}
    public void SetParent( Transform parentTransform )
    {
        // Skips the assignment when asked to parent the element to its own transform.
        if (! parentTransform.Equals (p_thisTransform))
            p_thisTransform.parent = parentTransform;
    }

	public virtual void SetMesh( bool hideRenderer = true ){

	}

	public virtual void OnMouseNear( MouseTouch nearType, S_Mouse mouseScript )
	{

	}
    /// <summary>
    /// Landing on top gives LAND_DOWN while the mouse is falling (fall count above zero), LAND_UP
    /// if it was jumping up, otherwise EMPTY; any other touch type makes the mouse TURN.
    /// </summary>
    public virtual S_Mouse.MouseState OnMouseTouch( MouseTouch touchType, S_Mouse mouseScript)
    {
        switch (touchType)
        {
            case MouseTouch.TOUCH_UP:
                if( mouseScript.GetFallCount() > 0)
                {
                    return S_Mouse.MouseState.LAND_DOWN;
                }
                if( mouseScript.GetCurrentState() == S_Mouse.MouseState.JUMP_UP)
                {
                    return S_Mouse.MouseState.LAND_UP;
                }

                return S_Mouse.MouseState.EMPTY;
            default:
                return S_Mouse.MouseState.TURN;
        }
    }

	public Vector3 GetWorldPosition(){
		return p_thisTransform.position;
	}

	public virtual void RemoveFromArray()
	{
		S_Brick_Manager.instance().SetArrayElement( arrayIndex, null);
	}

	public virtual void DestroyObject()
	{
		// Clears the grid slot first so the manager holds no reference to the destroyed object.
		RemoveFromArray();
	
		Destroy (gameObject);
	}

	public Transform GetTransform()
	{
		return p_thisTransform;
	}
}
