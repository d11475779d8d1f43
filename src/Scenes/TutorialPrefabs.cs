// The tutorial screens (S_Brick_Manager.p_screenPrefabs; a level's <screens> names them 1-based): for each S_Tutorial*
// class, the flying projector (S_TutorialProjector) that its script drives, with its propeller, its glass and its strip
// of frames, each frame a localized text. The path is in the level's world (the brick camera's, the grid 16 away): the
// first place is where it shows up, the last where it flies off; each place shows its own frames. The frames lie
// FrameWidth apart, so that only the one on the screen is in view (the game masked the strip); the undo frame lies one
// screen width left of frame 0, which stays blank (S_TutorialProjector.ShowUndoFrame moves the strip 4 to show it).
using UnityEngine;

namespace Scenes
{
	public static class TutorialPrefabs
	{
		const float FrameWidth = 40f, ScreenWidth = 4f, ScreenHeight = 3f, Z = 14f;

		// A place of the path and the keys of the frames shown there.
		struct Step
		{
			public Vector3 position;
			public float yRotation;
			public string[] frames;
		}

		// The usual places: left, middle and right of the view, below the rail; a button's place, which the tutorial sets.
		static readonly Vector3 Left = new Vector3(-4.5f, 1.8f, Z), Middle = new Vector3(0f, 1.8f, Z), Right = new Vector3(4.5f, 1.8f, Z);
		static readonly Vector3 Button = new Vector3(5f, -3f, Z);

		public static GameObject[] Screens;

		public static void Build()
		{
			using (Kit.Prefabs())
			{
				// In the order of the ids; Start's last place is over the dip of lab 1, level 1 (cells 8 and 9)
				Screens = new GameObject[] {
					Screen<S_TutorialStart>("Start",
						S(Middle, 0f, "tutStart1", "tutStart2"), S(Right, -15f, "tutStart3"), S(Right, -15f, "tutStart4"),
						S(Button, 0f, "tutStart5"), S(Middle, 0f, "tutStart6"), S(Left, 15f, "tutStart7"), S(new Vector3(1.5f, 1.2f, Z), 0f, "tutStart8")),
					Screen<S_TutorialGameStart>("GameStart", S(Left, 15f, "tutGameStart1")),
					Screen<S_TutorialPoint>("Point", S(Left, 15f, "tutPoint1"), S(Left, 15f, "tutPoint2")),
					Screen<S_TutorialRotate>("Rotate", S(Left, 15f, "tutRotate1")),
					Screen<S_TutorialBrick>("Brick", S(Middle, 0f, "tutBrick1"), S(Right, -15f, "tutBrick2"), S(Button, 0f, "tutBrick3")),
					Screen<S_TutorialMiniMap>("MiniMap", S(Middle, 0f, "tutMiniMap1")),
					Screen<S_TutorialRailDrag>("RailDrag", S(Middle, 0f, "tutRailDrag1")),
					Screen<S_TutorialActivePause>("ActivePause", S(Left, 15f, "tutActivePause1"), S(Middle, 0f, "tutActivePause2"), S(Button, 0f, "tutActivePause3")),
					Screen<S_TutorialWater>("Water", S(Left, 15f, "tutWater1"), S(Right, -15f, "tutWater2")),
					WaterShock(Screen<S_TutorialWaterShock>("WaterShock", S(Left, 15f, "tutWaterShock1"), S(Left, 15f, "tutWaterShock2"))),
					Screen<S_TutorialDestroy>("Destroy", S(Right, -15f, "tutDestroy1"), S(Button, 0f, "tutDestroy2"), S(Right, -15f, "tutDestroy3"),
						S(Right, -15f, "tutDestroy4"), S(Right, -15f, "tutDestroy5")),
					Screen<S_TutorialCrumbling>("Crumbling", S(Left, 15f, "tutCrumbling1"), S(Left, 15f, "tutCrumbling2")),
					ReachPoint(Screen<S_TutorialReachPoint>("ReachPoint", S(Right, -15f, "tutReachPoint1"))),
					Screen<S_TutorialVoltage>("Voltage", S(Right, -15f, "tutVoltage1")),
					Screen<S_TutorialExploding>("Exploding", S(Left, 15f, "tutExploding1"), S(Left, 15f, "tutExploding2"), S(Middle, 0f, "tutExploding3"),
						S(Middle, 0f, "tutExploding4"), S(Middle, 0f, "tutExploding5"), S(Middle, 0f, "tutExploding6"), S(Middle, 0f, "tutExploding7")),
					Screen<S_TutorialAcid>("Acid", S(Right, -15f, "tutAcid1")),
					Screen<S_TutorialMoving>("Moving", S(Right, -15f, "tutMoving1"), S(Right, -15f, "tutMoving2"), S(Right, -15f, "tutMoving3")),
				};
			}
		}

		static Step S(Vector3 position, float yRotation, params string[] frames)
		{
			return new Step { position = position, yRotation = yRotation, frames = frames };
		}

		// The rubber level (lab 2, level 11): it goes once a mouse has bounced past the foot of the ledge.
		static GameObject ReachPoint(GameObject screen)
		{
			screen.GetComponent<S_TutorialReachPoint>().xPositionToReach = 6;
			return screen;
		}

		// A voltage brick in a pool in the middle of the way: the second frame when a mouse nears it, gone once one is past.
		static GameObject WaterShock(GameObject screen)
		{
			S_TutorialWaterShock shock = screen.GetComponent<S_TutorialWaterShock>();
			shock.x1PositionToReach = 4;
			shock.x2PositionToReach = 10;
			return screen;
		}

		// The projector of a tutorial: it flies through the steps' places, then off the top of the view.
		static GameObject Screen<T>(string name, params Step[] steps) where T : S_Tutorial
		{
			GameObject root = Kit.Make("Tutorial" + name);
			T tutorial = root.AddComponent<T>();
			S_TutorialProjector projector = root.AddComponent<S_TutorialProjector>();
			tutorial.screenScript = projector;
			// the right click that dismisses it (S_Tutorial.OnMouseOver)
			root.AddComponent<BoxCollider>().size = new Vector3(ScreenWidth + 0.4f, ScreenHeight + 0.4f, 0.2f);
			projector.thisTransform = root.transform;
			Kit.Quad(Kit.Make("Body", root.transform, 0f, 0f, 0.1f), ScreenWidth + 0.4f, ScreenHeight + 0.4f).sharedMaterial = Kit.Material(new Color(0.3f, 0.3f, 0.35f));
			GameObject propeller = Kit.Make("Propeller", root.transform, 0f, ScreenHeight / 2f + 0.5f, 0f);
			Kit.Quad(propeller, 2.4f, 0.2f);
			projector.propellerTransform = propeller.transform;
			GameObject glass = Kit.Make("Glass", root.transform, 0f, 0f, -1.6f);
			Kit.Quad(glass, ScreenWidth, ScreenHeight).sharedMaterial = Kit.Material(new Color(1f, 1f, 1f, 0.15f));
			projector.transparencyPlanes = new GameObject[] { glass };

			// The strip: frame 0 blank, the steps' frames from 1 in their order, the undo frame left of frame 0
			GameObject frames = Kit.Make("Frames", root.transform, -FrameWidth, 0f, -1.5f);
			projector.framesParent = frames.transform;
			Frame(frames.transform, "UndoFrame", -ScreenWidth, "tutUndo");
			int[] first = new int[steps.Length + 1], last = new int[steps.Length + 1];
			Vector3[] positions = new Vector3[steps.Length + 1];
			float[] rotations = new float[steps.Length + 1];
			int index = 1;
			for (int i = 0; i < steps.Length; i++)
			{
				positions[i] = steps[i].position;
				rotations[i] = steps[i].yRotation;
				first[i] = index;
				foreach (string key in steps[i].frames) Frame(frames.transform, "Frame" + index, index++ * FrameWidth, key);
				last[i] = index - 1;
			}
			Step end = steps[steps.Length - 1];
			positions[steps.Length] = new Vector3(end.position.x, 12f, Z);
			first[steps.Length] = last[steps.Length] = last[steps.Length - 1];
			Kit.Set(projector, "frameWidth", FrameWidth);
			Kit.Set(projector, "waitTimeMax", 3f);
			Kit.Set(projector, "pathPositions", positions);
			Kit.Set(projector, "pathPositionYRotations", rotations);
			Kit.Set(projector, "firstFramesIndexes", first);
			Kit.Set(projector, "lastFramesIndexes", last);
			return root;
		}

		// A frame of the strip: its picture and its text (S_TutorialProjector.Awake has it localized).
		static void Frame(Transform strip, string name, float x, string key)
		{
			GameObject frame = Kit.Make(name, strip, x, 0f, 0f);
			Kit.Quad(frame, ScreenWidth, ScreenHeight).sharedMaterial = Kit.Material(new Color(0.9f, 0.95f, 1f));
			Kit.Label(name + "Text", frame.transform, 0f, 0f, -0.05f, key, 0.12f, 0f).scaleType = S_GUI_Element.GUIScaleType.NOT_SCALE;
		}
	}
}
