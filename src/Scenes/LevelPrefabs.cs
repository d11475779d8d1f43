// The prefabs a level instantiates (Unity kept them as prefab assets): the mouse and the rat, the cheese with its
// machine, the reel, the anima stone and the destroy token, the water and acid cells, the invisible walls, the particles
// and the summary screens; and those of a lab's S_WorldAssets: the static
// element, the machine parts and the side cages. Blank placeholders with the clips the code plays.
using UnityEngine;

namespace Scenes
{
	public static class LevelPrefabs
	{
		public static GameObject Mouse, Rat, Cheese, Reel, InvisibleWallLeft, InvisibleWallRight, PointOfInterestParticle;
		public static GameObject Star, DestroyToken, Water, Acid;
		public static GameObject SummaryScreen, SummaryScreenNoAnima;

		// The lengths of the mouse clips, one for each S_Mouse.MouseState but EMPTY, in its order (the last, FALLING,
		// takes S_GlobalVariables.mouseFallTime instead).
		static readonly float[] MouseClipLengths = {
			0.5f, 0.5f, 1f, 1f, 0.5f, 0.6f, 0.7f, 1.2f, 0.25f, 0.5f, 0.8f, 0.6f, 0.3f, 0.2f, 0.3f,
			0.4f, 1.5f, 0.4f, 0.3f, 0.2f, 0.2f, 0.5f, 0.8f, 0.5f, 0.5f, 0.5f, 0.1f,
		};

		public static void Build()
		{
			using (Kit.Prefabs())
			{
				Mouse = MakeMouse("Mouse", false);
				Rat = MakeMouse("Rat", true);
				Star = Collectible<S_Star>("AnimaStone", new Color(0.4f, 0.9f, 1f));
				DestroyToken = Collectible<S_DestroyCollectible>("DestroyToken", new Color(1f, 0.4f, 0.1f));
				Water = Liquid<S_WaterElement>("WaterElement", S_ArrayElement.Type.WATER_ELEMENT);
				Acid = Liquid<S_AcidElement>("AcidElement", S_ArrayElement.Type.ACID_ELEMENT);
				Cheese = MakeCheese();
				Reel = MakeReel();
				InvisibleWallLeft = Prop("InvisibleWallLeft", 0.2f, 1f);
				InvisibleWallRight = Prop("InvisibleWallRight", 0.2f, 1f);
				PointOfInterestParticle = Particle("PointOfInterestParticle");
				SummaryScreen = MakeSummaryScreen("SummaryScreen", false);
				SummaryScreenNoAnima = MakeSummaryScreen("SummaryScreenNoAnima", true);
			}
		}

		#region SMALL PIECES
		/// <summary>A particle effect (inside Kit.Prefabs).</summary>
		public static GameObject Particle(string name)
		{
			GameObject go = Kit.Make(name);
			go.AddComponent<ParticleSystem>();
			return go;
		}

		static GameObject Prop(string name, float width, float height, Color? color = null)
		{
			GameObject go = Kit.Make(name);
			Kit.Quad(go, width, height).sharedMaterial = Kit.Material(color ?? Color.white);
			return go;
		}

		static AnimationCurve Curve(params float[] timeValues)
		{
			Keyframe[] keys = new Keyframe[timeValues.Length / 2];
			for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(timeValues[2 * i], timeValues[2 * i + 1]);
			return new AnimationCurve(keys);
		}
		#endregion

		#region MOUSE, RAT
		// The rat walks like a mouse, with the same clips; it is no "mouse" (stones and tokens are for the mice) and
		// it fights the mice it meets.
		static GameObject MakeMouse(string name, bool rat)
		{
			GameObject root = Kit.Make(name);
			S_Mouse mouse;
			if (rat)
				((S_Rat)(mouse = root.AddComponent<S_Rat>())).fightParticle = Particle("RatFightParticle");
			else
			{
				root.tag = "mouse";
				mouse = root.AddComponent<S_Mouse>();
			}
			BoxCollider box = root.AddComponent<BoxCollider>();
			box.size = new Vector3(0.5f, 0.5f, 0.5f);
			box.isTrigger = true;
			root.AddComponent<Rigidbody>().isKinematic = true;

			AnimationClip[] clips = new AnimationClip[MouseClipLengths.Length];
			for (int i = 0; i < clips.Length; i++) clips[i] = Kit.Clip("mouse_" + ((S_Mouse.MouseState)i).ToString().ToLower(), MouseClipLengths[i]);
			mouse.p_mouseAnimation = Kit.Animation(root, clips);
			AnimationClip eat = Kit.Clip("eat", 1f);
			eat.wrapMode = WrapMode.Loop;
			mouse.p_mouseAnimation.AddClip(eat, "eat");
			Kit.Set(mouse, "animationClips", clips);
			if (!rat) Kit.Set(mouse, "currentState", S_Mouse.MouseState.ON_REEL);

			mouse.p_mouseTransform = root.transform;
			GameObject body = Kit.Make("Body", root.transform);
			mouse.p_mouseRenderer = Kit.Quad(body, 0.8f, 0.5f);
			if (rat) mouse.p_mouseRenderer.sharedMaterial = Kit.Material(Color.gray);
			mouse.p_animationRootTransform = body.transform;
			Kit.Set(mouse, "p_mouseMaterial", Kit.Material(Color.white));
			Kit.Set(mouse, "p_mouseMaterialLow", Kit.Material(Color.white));
			Kit.Set(mouse, "p_mouseVoltageMaterial", Kit.Material(Color.yellow));

			// What shows over the mouse: the time left under water, and the mark of a danger
			mouse.p_labelsTransform = Kit.Make("Labels", root.transform, 0f, 0.8f, -0.1f).transform;
			GameObject timer = Kit.Make("UnderWaterTimer", mouse.p_labelsTransform);
			timer.AddComponent<MeshRenderer>().enabled = false;
			PackedSprite timerSprite = timer.AddComponent<PackedSprite>();
			timerSprite.animations = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
			Kit.Set(mouse, "underWaterTimer", timerSprite);
			GameObject label = Kit.Make("UnderWaterLabel", mouse.p_labelsTransform, 0f, 0f, -0.05f);
			label.AddComponent<MeshRenderer>().enabled = false;
			Kit.Set(mouse, "underWaterSpriteLabel", label.AddComponent<SpriteText>());
			GameObject mark = Kit.Make("DangerMark", mouse.p_labelsTransform, 0f, 0.4f, 0f);
			Kit.Quad(mark, 0.2f, 0.5f).enabled = false;
			Kit.Set(mouse, "p_exclamationMarkRenderer", mark.renderer);

			mouse.mouseDeathParticle = Particle("MouseDeathParticle");
			mouse.universalLinearCurve = Curve(0f, 0f, 1f, 1f);
			mouse.universalEscapeZCurve = Curve(0f, 0f, 1f, 1f);
			mouse.jumpOffReelYCurve = Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
			mouse.walkStartCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			mouse.jumpDownXCurve = Curve(0f, 0f, 1f, 1f);
			mouse.jumpDownYCurve = Curve(0f, 0f, 0.4f, -0.4f, 1f, 1f);
			mouse.jumpUpXCurve = Curve(0f, 0f, 0.5f, 0.2f, 1f, 1f);
			mouse.jumpUpYCurve = Curve(0f, 0f, 0.6f, 1.3f, 1f, 1f);
			mouse.moveToCheeseYCurve = Curve(0f, 0f, 0.5f, 1.5f, 1f, 1f);
			return root;
		}
		#endregion

		#region STONE, TOKEN, LIQUIDS
		// An anima stone or a destroy token: picked up by a mouse that walks into it.
		static GameObject Collectible<T>(string name, Color color) where T : MonoBehaviour
		{
			GameObject root = Kit.Make(name);
			T script = root.AddComponent<T>();
			BoxCollider box = root.AddComponent<BoxCollider>();
			box.size = new Vector3(0.6f, 0.6f, 1f);
			box.isTrigger = true;
			GameObject body = Kit.Make("Body", root.transform);
			Renderer r = Kit.Quad(body, 0.5f, 0.5f);
			r.sharedMaterial = Kit.Material(color);
			if (script is S_Star star)
			{
				Kit.Set(star, "p_thisTransform", root.transform);
				Kit.Set(star, "p_renderer", r);
				Kit.Set(star, "p_collectParticle", Particle("AnimaParticle"));
			}
			else ((S_DestroyCollectible)(object)script).collectParticlePrefab = Particle("DestroyTokenParticle");
			return root;
		}

		// A cell of water or acid: its frame (merged with the others) and its surface, each picking its mesh by the
		// cells around; a splash when a mouse falls in, and sparks on electrified water.
		static GameObject Liquid<T>(string name, S_ArrayElement.Type type) where T : S_LiquidElement
		{
			GameObject root = Kit.Make(name);
			T liquid = root.AddComponent<T>();
			liquid.elementType = type;
			Kit.Set(liquid, "p_thisTransform", root.transform);
			GameObject frame = Kit.Make("Frame", root.transform, 0f, 0f, 0.4f);
			Kit.Set(liquid, "p_frameTransform", frame.transform);
			Kit.Set(liquid, "p_frameMesh", frame.AddComponent<MeshFilter>());
			Kit.Set(liquid, "p_frameRenderer", frame.AddComponent<MeshRenderer>());
			GameObject surface = Kit.Make("Liquid", root.transform);
			Kit.Set(liquid, "p_liquidTransform", surface.transform);
			Kit.Set(liquid, "p_liquidMesh", surface.AddComponent<MeshFilter>());
			MeshRenderer r = surface.AddComponent<MeshRenderer>();
			r.sharedMaterial = Kit.Material(type == S_ArrayElement.Type.WATER_ELEMENT ? new Color(0.2f, 0.4f, 1f, 0.6f) : new Color(0.4f, 1f, 0.2f, 0.6f));
			Kit.Set(liquid, "p_liquidRenderer", r);
			Kit.Set(liquid, "p_liquidParticle", Particle(name + "Splash"));
			if (liquid is S_WaterElement) Kit.Set(liquid, "p_electricParticlePrefab", Particle("ElectricWaterParticle"));
			return root;
		}
		#endregion

		#region CHEESE, REEL
		// The cheese on its machine: three places to eat, each with a button to press and a bulb it lights.
		static GameObject MakeCheese()
		{
			GameObject root = Kit.Make("Cheese");
			S_Cheese cheese = root.AddComponent<S_Cheese>();
			Kit.Set(cheese, "p_thisTransform", root.transform);
			Kit.Set(cheese, "p_cheeseAnimation", Kit.Animation(root, Kit.Clip("cheeseOut", 1f)));
			Kit.Quad(Kit.Make("Body", root.transform), 1.2f, 0.8f).sharedMaterial = Kit.Material(Color.yellow);
			float[] places = { -0.8f, 0.8f, 0f };
			cheese.mousePositions = new Transform[3];
			cheese.buttonAnimations = new Animation[3];
			cheese.bulbs = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				cheese.mousePositions[i] = Kit.Make("EatPlace" + i, root.transform, places[i], 0f, i == 2 ? 0.6f : 0f).transform;
				GameObject button = Kit.Make("Button" + i, root.transform, places[i], -0.45f, 0.2f);
				Kit.Quad(button, 0.3f, 0.1f);
				cheese.buttonAnimations[i] = Kit.Animation(button, Kit.Clip("press", 0.3f));
				cheese.bulbs[i] = Kit.Make("Bulb" + i, root.transform, -0.4f + 0.4f * i, 1f, 0.3f);
				Kit.Quad(cheese.bulbs[i], 0.25f, 0.25f).sharedMaterial = Kit.Material(Color.green);
			}
			return root;
		}

		static GameObject MakeReel()
		{
			GameObject root = Kit.Make("Reel");
			S_Reel reel = root.AddComponent<S_Reel>();
			Kit.Set(reel, "p_thisTransform", root.transform);
			GameObject wheel = Kit.Make("Wheel", root.transform);
			Kit.Quad(wheel, 1.4f, 1.4f);
			Kit.Set(reel, "p_wheelTransform", wheel.transform);
			return root;
		}
		#endregion

		#region SUMMARY
		// The projector that flies in beside the cheese after a win: the mice made (of 3), the anima collected, the mark.
		static GameObject MakeSummaryScreen(string name, bool noAnima)
		{
			GameObject root = Kit.Make(name);
			S_SummaryScreen summary = root.AddComponent<S_SummaryScreen>();
			summary.noAnima = noAnima;
			summary.thisTransform = root.transform;
			summary.propellerTransform = Kit.Make("Propeller", root.transform, 0f, 2.2f, 0f).transform;
			Kit.Quad(summary.propellerTransform.gameObject, 2f, 0.2f);
			summary.framesParent = Kit.Make("Frames", root.transform, 2f, 0f, -1.5f).transform;
			Kit.Quad(Kit.Make("Frame", summary.framesParent), 4f, 3f);
			summary.p_statsLabel = Kit.Text("Stats", summary.framesParent, -2f, 0.3f, "", 0.2f);
			summary.p_levelMarkLabel = Kit.Text("LevelMark", summary.framesParent, 2f, 0f, "", 0.25f);
			return root;
		}
		#endregion

		#region LAB ASSETS
		/// <summary>A lab's static element (the walls, merged into one mesh), in the lab's colour.</summary>
		public static GameObject StaticElement(Color color)
		{
			using (Kit.Prefabs())
			{
				GameObject root = Kit.Make("StaticElement");
				S_StaticElement element = root.AddComponent<S_StaticElement>();
				Kit.Quad(root, 1f, 1f).sharedMaterial = Kit.Material(color);
				Kit.Set(element, "p_meshFilter", root.GetComponent<MeshFilter>());
				Kit.Set(element, "p_thisTransform", root.transform);
				return root;
			}
		}

		/// <summary>The machine standing at each end of the floor: the frame turns slowly (a background animation), the
		/// piston runs faster with every bulb the mice light.</summary>
		public static GameObject Machine(string name, Color color)
		{
			using (Kit.Prefabs())
			{
				GameObject root = Kit.Make(name);
				Kit.Quad(root, 1f, 2f).sharedMaterial = Kit.Material(color);
				Kit.Animation(root, Kit.Clip("machineIdle", 4f)).clip.wrapMode = WrapMode.Loop;
				GameObject piston = Kit.Make("Piston", root.transform, 0f, 1.2f, -0.2f);
				Kit.Quad(piston, 0.4f, 0.6f);
				Kit.Animation(piston, Kit.Clip("piston", 1f)).clip.wrapMode = WrapMode.Loop;
				return root;
			}
		}

		/// <summary>A cage beside the level (wide levels, and the way to the next level).</summary>
		public static GameObject Cage(string name, Color color)
		{
			using (Kit.Prefabs()) return Prop(name, 15f, 10f, color);
		}
		#endregion
	}
}
