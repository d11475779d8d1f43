// The feature presenters (S_Brick_Manager.p_featurePrefabs, one per S_BrickPresenter.FeatureType in its order; a
// level's <feature> names the type): after the win of the level where the feature first shows, the new brick drops
// beside the cheese with its glare; a click flies it to the middle of the view and shows its blueprint, the feature's
// title and text, with the OK button that closes it. The brick is drawn by the level's presenter camera (layer
// Presenter); the blueprint is a GUI element that S_BrickPresenter centres on the screen and lifts 1000 up, where the
// level's blueprint camera looks. Blank placeholders in the feature's colour.
using UnityEngine;

namespace Scenes
{
	public static class PresenterPrefabs
	{
		// For each FeatureType: the order it is unlocked in (the FEATURES_UNLOCKED stat), the locals key of its title
		// (+"Desc" for its text) and the colour of its model.
		static readonly (int number, string key, Color color)[] Features = {
			(2, "wikiAnima", new Color(0.4f, 0.9f, 1f)), (3, "wikiDestroy", new Color(1f, 0.4f, 0.1f)),
			(5, "wikiRubber", new Color(0.3f, 0.8f, 0.3f)), (4, "wikiCrumbling", new Color(0.6f, 0.5f, 0.4f)),
			(8, "wikiExploding", new Color(0.9f, 0.2f, 0.2f)), (6, "wikiVoltage", new Color(0.3f, 0.5f, 0.95f)),
			(11, "wikiIndestructible", new Color(0.4f, 0.4f, 0.45f)), (1, "wikiWater", new Color(0.2f, 0.4f, 1f)),
			(9, "wikiAcid", new Color(0.4f, 1f, 0.2f)), (10, "wikiMoving", new Color(0.7f, 0.4f, 0.9f)), (7, "wikiRat", Color.gray),
		};

		/// <summary>The presenters, built for the screen size of the level scene (the blueprint is laid out in pixels).</summary>
		public static GameObject[] Build()
		{
			float unit = Screen.height / 1080f;
			GameObject[] presenters = new GameObject[Features.Length];
			using (Kit.Prefabs())
			{
				GameObject impact = LevelPrefabs.Particle("FeatureImpactParticle");
				for (int i = 0; i < presenters.Length; i++) presenters[i] = Presenter((S_BrickPresenter.FeatureType)i, Features[i].number, Features[i].key, Features[i].color, impact, unit);
			}
			return presenters;
		}

		static GameObject Presenter(S_BrickPresenter.FeatureType type, int number, string key, Color color, GameObject impact, float unit)
		{
			GameObject root = Kit.Make("Presenter" + type);
			S_BrickPresenter presenter = root.AddComponent<S_BrickPresenter>();
			presenter.thisType = type;
			presenter.featureNumber = number;
			presenter.thisTransform = root.transform;
			presenter.impactParticle = impact;
			// the click that picks it up (OnMouseDown)
			root.AddComponent<BoxCollider>().size = new Vector3(2.4f, 2.4f, 1f);
			presenter.brickRenderer = Kit.Quad(Kit.Make("Brick", root.transform), 2f, 2f);
			presenter.brickRenderer.sharedMaterial = Kit.Material(color);
			GameObject glare = Kit.Make("Glare", root.transform, 0f, 0f, 0.5f);
			presenter.glareRenderer = Kit.Quad(glare, 5f, 5f);
			presenter.glareRenderer.sharedMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
			presenter.glareTransform = glare.transform;

			#region BLUEPRINT
			// Sized and placed by its element (2880x1800 design pixels), invisible (alpha 0) until the pick-up fades it in
			float width = 1600f * Screen.width / 2880f, height = 1000f * Screen.height / 1800f;
			GameObject box = Kit.Make("BluePrint", root.transform);
			box.AddComponent<MeshRenderer>().sharedMaterial = Kit.Material(new Color(0.2f, 0.35f, 0.8f));
			S_GUI_SpriteElement element = box.AddComponent<S_GUI_SpriteElement>();
			element.elementTransform = box.transform;
			element.sprite = box.AddComponent<SimpleSprite>();
			element.basicWidth = 1600f;
			element.basicHeight = 1000f;
			element.scaleType = S_GUI_Element.GUIScaleType.SCALE_BY_BOTH;
			presenter.dialogueBoxSpriteScript = element;
			TextMesh title = Label("BluePrintTitle", box.transform, 0f, 0.35f * height, key, 60f, unit);
			TextMesh text = Label("BluePrintText", box.transform, 0f, -0.25f * height, key + "Desc", 36f, unit);
			UIButton ok = Kit.Button("BluePrintOK", box.transform, 0.42f * width, 0.38f * height, 240f * unit, 160f * unit, presenter, "StartHideCoroutine");
			ok.transform.localPosition = new Vector3(ok.transform.localPosition.x, ok.transform.localPosition.y, -1f);
			ok.transform.localScale = Vector3.zero;
			TextMesh okLabel = Label("BluePrintOKLabel", ok.transform, 0f, 0f, "presenterOk", 80f, unit);
			presenter.okButtonTransform = ok.transform;
			presenter.dismissButton = ok;
			presenter.labelRenderers = new Renderer[] { title.renderer, text.renderer, okLabel.renderer };
			foreach (Renderer r in presenter.labelRenderers) r.enabled = false;
			#endregion

			// Select (keys, pad) picks the brick up, then presses OK
			presenter.presenterMapping = Mapping(root, S_ButtonMapping.MappingType.BRICK_PRESENTER, root.transform);
			presenter.bluePrintMapping = Mapping(root, S_ButtonMapping.MappingType.BLUE_PRINT, ok.transform);
			return Kit.Layer(root, "Presenter");
		}

		// A text of the blueprint, localized and sized by its element when the blueprint is set up.
		static TextMesh Label(string name, Transform parent, float x, float y, string key, float size, float unit)
		{
			return Kit.Label(name, parent, x, y, -0.5f, key, size * unit, size).textMesh;
		}

		static S_ButtonMapping Mapping(GameObject host, S_ButtonMapping.MappingType type, Transform element)
		{
			S_ButtonMapping mapping = Kit.Make(type + "Mapping", host.transform).AddComponent<S_ButtonMapping>();
			mapping.thisMapping = type;
			mapping.uiElements = new Transform[] { element };
			mapping.isSlider = new bool[1];
			mapping.uiElementsNeighbours = new Transform[4];
			mapping.secondaryUIElementsNeighbours = new Transform[4];
			mapping.thirdlyUIElementsNeighbours = new Transform[4];
			return mapping;
		}
	}
}
