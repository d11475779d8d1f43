using UnityEngine;
using System.Collections;
using System;

public class S_Star : MonoBehaviour {

	[SerializeField] private GameObject p_collectParticle;
	[SerializeField] private Renderer p_renderer;
	[SerializeField] private Transform p_thisTransform;

	private Vector2 arrayIndex;
	private S_GUI_SpriteElement p_animaIcon;

	public Color animaColor;

	public float p_distanceFromReelAndCheese;
	float minTimeToShowParticle = 4.0f;
	float maxTimeToShowParticle = 8.0f;
	private float currentTimeBetweenParticleInstantiation;

	private void Awake() {
		animaColor = new Color( 0.5f, 0.5f, 0.5f, 0.8f );
		// Starts at zero scale, hidden until Show or ShowWithoutEffects. The particle coroutine
		// runs from here even while the star is hidden.
		p_thisTransform.localScale = Vector3.zero;

		StartCoroutine(InstantiateCollectParticleOverTime());
	}

	public void Show() {
		InstantiateParticle(false);

		AudioController.Play("AnimaStoneCollect");
		Holoville.HOTween.HOTween.To(p_thisTransform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1, 1, 1) ).OnComplete(StartIdleAnimation));

		S_MiniMap.instance().AddAnimaIcon( this.gameObject );
	}

	public void ShowWithoutEffects() {
		p_thisTransform.localScale = new Vector3(1, 1, 1);

		S_MiniMap.instance().AddAnimaIcon( this.gameObject );
		StartIdleAnimation();
	}

	/// <summary>
	/// Calculates the anima stone's distance to the reel minus its distance to the cheese.
	/// </summary>
	public void CalculateDistanceFromReel() {
		// Distance to the reel minus distance to the cheese, negative when the star is nearer the
		// reel. For example, reel (0,0), cheese (3,4) and star (0,4) give 4 − 3 = 1.
		p_distanceFromReelAndCheese = Vector2.Distance( S_Reel.instance().GetArrayIndex(), arrayIndex ) - Vector2.Distance( S_Cheese.instance().GetArrayIndex(), arrayIndex );
	}

	/// <summary>
	/// Starts animation for anima.
	/// </summary>
	private void StartIdleAnimation () {
		Holoville.HOTween.HOTween.To(p_thisTransform, 4.0f, new Holoville.HOTween.TweenParms().Prop("position", Vector3.up * 0.15f, true).Loops(-1, Holoville.HOTween.LoopType.Yoyo));
		Holoville.HOTween.HOTween.To(p_thisTransform, 4.0f, new Holoville.HOTween.TweenParms().Prop("rotation", Quaternion.Euler( 0.0f, 180.0f, 0.0f ) ).Loops(-1, Holoville.HOTween.LoopType.Incremental).Ease(Holoville.HOTween.EaseType.Linear) );
		Holoville.HOTween.HOTween.To(this, 2.0f, new Holoville.HOTween.TweenParms().Prop("animaColor", new Color( 0.0f, 0.0f, 0.0f, 0.8f ) ).Loops(-1, Holoville.HOTween.LoopType.Incremental).OnUpdate(ColorUpdate));
	}

	/// <summary>
	/// Updates the color of the anima.
	/// </summary>
	private void ColorUpdate() {
		// Renderer.material gives this renderer its own material copy, so the color change affects
		// only this star.
		p_renderer.material.SetColor("_Color", animaColor );
	}

	/// <summary>
	/// What to do when a star is collected.
	/// </summary>
	public void StarCollected() {
		AudioController.Play("AnimaStoneCollect");
		S_Brick_Manager.instance().RemoveStarFromList(this);
		// Spawned unparented so it outlives the star, which is destroyed just after.
		Instantiate(p_collectParticle, p_thisTransform.position, Quaternion.identity);
		S_Brick_Manager.instance().IncreaseStarCollected();
		DeleteObject();
	}

	/// <summary>
	/// Endless loop spawning one parented particle every 4 to 8 seconds; it stops when the object
	/// is destroyed.
	/// </summary>
	IEnumerator InstantiateCollectParticleOverTime () {
		while ( true ) {
			currentTimeBetweenParticleInstantiation = UnityEngine.Random.Range(minTimeToShowParticle, maxTimeToShowParticle);
			yield return new WaitForSeconds(currentTimeBetweenParticleInstantiation);
			InstantiateParticle();
			
		}
	}

	void InstantiateParticle (bool parentToStone = true) {
		// If it should be parented to the anima stone, instantiate
		// it with a parent and set its local position to zero.
		if ( parentToStone ) {
			GameObject particle = Instantiate(p_collectParticle, p_thisTransform.position, Quaternion.identity) as GameObject;
			particle.transform.parent = p_thisTransform;
		}
		else {
			Instantiate(p_collectParticle, p_thisTransform.position, Quaternion.identity);
		}
	}

	/// <summary>
	/// Gets the index of the star.
	/// </summary>
	public Vector2 GetArrayIndex() {
		return arrayIndex;
	}

	/// <summary>
	/// Sets the index of the star.
	/// </summary>
	public void SetArrayIndex( Vector2 index ) {
		arrayIndex = index;
		CalculateDistanceFromReel();
	}

	public void OnTriggerEnter( Collider other ) {
		if ( other.tag.Equals( "mouse" ) ) {
			StarCollected();
		}
	}

	public void SetIcon( S_GUI_SpriteElement animaIcon ) {
		p_animaIcon = animaIcon;
		S_MiniMap.instance().SetIcon( arrayIndex.x, p_animaIcon );
	}

	/// <summary>
	/// Compares the stars by reel distance.
	/// </summary>
	/// <returns>The stars by reel distance.</returns>
	/// <param name="star1">Star1.</param>
	/// <param name="star2">Star2.</param>
	public static int CompareStarsByReelDistance( S_Star star1, S_Star star2 ) {
		// Null stars sort first, then stars sort ascending by that difference, so stars nearer the
		// reel than the cheese come first.
		if( star1 == null ) {
            if( star2 == null ) {
                return 0; // both are null, so they are equal
            }

            return -1; // star1 is null, star2 is not, so star2 is greater
        }
        if( star2 == null ) {
            return 1; // star2 is null, so star1 is greater.
        }
		int compare = star1.p_distanceFromReelAndCheese.CompareTo( star2.p_distanceFromReelAndCheese );
        if( compare != 0 ) {
            return compare;
        }

        return 0; // they are equal
	}

	public Renderer GetRenderer() {
		return p_renderer;
	}

	/// <summary>
	/// Deletes the object.
	/// </summary>
	public void DeleteObject( ) {
		// The minimap icon exists only after SetIcon has been called.
		if ( p_animaIcon ) {
			S_MiniMap.instance().DeleteAnimaIcon( p_animaIcon );
		}
		Destroy( gameObject );
	}

}
