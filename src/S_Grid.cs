/*
 * Sizes and styles the play-field grid to match the brick manager's array and exposes the field
 * bounds. A single instance is kept in a static field; Init stores the brick manager on the first
 * call and sizes the transform, collider and material tiling from the array width and height,
 * while later calls go to Reset, which repeats that sizing. Outside the editor the collider is
 * destroyed after its bounds are cached, so GetBounds falls back to the cached value. Other
 * methods swap the alpha mask between stripe and circle textures and set the stripe animation
 * speed, shader and mask offset.
 */
using UnityEngine;

public class S_Grid : MonoBehaviour {

	[SerializeField]
	private Transform p_thisTransform;
	[SerializeField]
	private BoxCollider p_activeFieldCollider;
	public Bounds p_activeFieldBounds;
	[SerializeField]
	private Renderer p_activeFieldRenderer;
	private Material p_activeFieldMaterial;

	[SerializeField]
	private Animation p_stripeMaskAnimation;

	[SerializeField]
	private Texture2D p_stripeMask, p_circleMask;

	private static S_Grid Instance;

	S_Brick_Manager brickManagerScript;

	private int arrayWidth, arrayHeight;


	/// <summary>
	/// A later grid destroys its own game object at the end of the frame, after it has still
	/// fetched its material.
	/// </summary>
	private void Awake() {
		if(Instance==null) {
			Instance = this;
		}
		else {
			Destroy(gameObject);
		}
		p_activeFieldMaterial = p_activeFieldRenderer.material;
	}

	public void Init(S_Brick_Manager brickManager) {
		
		if(brickManagerScript!=null) {
			Reset();
			return;
		}
		
		brickManagerScript = brickManager;

		if(p_activeFieldCollider==null) {
			p_activeFieldCollider = gameObject.AddComponent<BoxCollider>();
		}
		
		arrayWidth = brickManagerScript.GetArrayWidth();
		arrayHeight = brickManagerScript.GetArrayHeight();
		
		p_thisTransform.localScale = new Vector3(arrayWidth, p_thisTransform.localScale.y, 0.01f);
		p_activeFieldCollider.size = new Vector3 ( p_activeFieldCollider.size.x, p_activeFieldCollider.size.y, 600);
		
		p_activeFieldMaterial.mainTextureScale = new Vector2(arrayWidth, p_activeFieldMaterial.mainTextureScale.y);
		// The alpha map tiles once per ten cells; e.g. a 20 by 30 array gives a tiling of (2, 3).
		p_activeFieldMaterial.SetTextureScale("_AlphaMap", new Vector2(arrayWidth/10f,arrayHeight/10f));
		
		p_activeFieldBounds = p_activeFieldCollider.bounds;	
		
		if (!brickManagerScript.isEditor) {
			Destroy(p_activeFieldCollider);
		}
	}

	public void Reset() {
		
		if (p_activeFieldCollider==null) {
			p_activeFieldCollider = gameObject.AddComponent<BoxCollider>();
		}
		
		arrayWidth = brickManagerScript.GetArrayWidth();
		arrayHeight = brickManagerScript.GetArrayHeight();
		
		p_thisTransform.localScale = new Vector3(arrayWidth, p_thisTransform.localScale.y, 0.01f);
		p_activeFieldCollider.size = new Vector3 ( p_activeFieldCollider.size.x, p_activeFieldCollider.size.y, 600);
		
		p_activeFieldMaterial.mainTextureScale = new Vector2(arrayWidth, p_activeFieldMaterial.mainTextureScale.y);
		p_activeFieldMaterial.SetTextureScale("_AlphaMap", new Vector2(arrayWidth/10f,arrayHeight/10f));
		
		p_activeFieldBounds = p_activeFieldCollider.bounds;	
		
		if (!brickManagerScript.isEditor) {
			Destroy(p_activeFieldCollider);
		}
	}

	public void SetGridAnimationSpeed(bool isActivePauseEnabled = false) {
		// Speed 0 freezes the stripe animation; otherwise 1/timeScale offsets game time scaling,
		// e.g. timeScale 0.5 gives speed 2.
		if(isActivePauseEnabled) {
			foreach(AnimationState animationStates in p_stripeMaskAnimation) {
				animationStates.speed = 0;
			}
		}else {
			foreach(AnimationState animationStates in p_stripeMaskAnimation) {
				animationStates.speed = 1f/Time.timeScale;
			}
		}
	}

	public void SetBrickCircleMask() {

		// Stops the stripe animation and tiles the circle mask once across and array height over
		// ten down.
		p_stripeMaskAnimation.Stop();
		renderer.material.SetTexture("_AlphaMap", p_circleMask);
		p_activeFieldMaterial.SetTextureScale("_AlphaMap", new Vector2(1f,arrayHeight/10f));
	}

	public void SetBrickStripeMask() {
		
		renderer.material.SetTexture("_AlphaMap", p_stripeMask);
		p_activeFieldMaterial.SetTextureScale("_AlphaMap", new Vector2(1f,1f));
		p_stripeMaskAnimation.Play();
	}

	public void SetGridVisible(bool ifVisible) {
		if(ifVisible) {
			renderer.material.shader = Shader.Find("Transparent/Diffuse");
		}else {
			renderer.material.shader = Shader.Find("Transparent/Diffuse + Extra Alpha");
		}
	}

	public void SetTextureOffset(Vector2 offset) {
		renderer.material.SetTextureOffset("_AlphaMap", offset);
	}

	public Transform GetTransform() {
		return p_thisTransform;
	}

	public Bounds GetBounds() {
		if(p_activeFieldCollider == null) {
			return p_activeFieldBounds;
		}
		
		return p_activeFieldCollider.bounds;
	}

	public static S_Grid instance() {
		return Instance;
	}

}
