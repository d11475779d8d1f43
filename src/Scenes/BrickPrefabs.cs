// The brick prefabs (Unity kept them as prefab assets): for each kind of brick (S_Brick.BrickType) and each of the 7
// shapes, the brick of 4 tiles that the player drops (S_Brick_Manager.p_brickPrefabs) and its button on the rail
// (S_BrickHolder.p_brickPrefabs), both at index shape + 7 * type, with the ghost of the shape and the debris of a tile.
// Each kind has its own scripts and parts: the jelly's bounce clips, the crumbling cracks, the bomb's counter and danger
// outline, the voltage plate and sparks, the moving brick's plate.
using UnityEngine;

namespace Scenes
{
	public static class BrickPrefabs
	{
		public const int ShapeCount = 7, TypeCount = 7;

		// The shapes A..G (I, O, T, L, J, S, Z): the tiles at rotation 0, the main tile (offset 0,0) first, and how many
		// rotations of -90 degrees each one has.
		static readonly Vector2[][] Shapes = {
			new[] { new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(2, 0) },
			new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
			new[] { new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1) },
			new[] { new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(1, 1) },
			new[] { new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(-1, 1) },
			new[] { new Vector2(0, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(1, 1) },
			new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 1) },
		};
		static readonly int[] Rotations = { 2, 1, 4, 4, 4, 2, 2 };
		public static readonly string[] ShapeNames = { "I", "O", "T", "L", "J", "S", "Z" };

		// The kinds, with the colour of their tiles.
		static readonly S_Brick.BrickType[] Kinds = {
			S_Brick.BrickType.NORMAL, S_Brick.BrickType.RUBBER, S_Brick.BrickType.CRUMBLING, S_Brick.BrickType.EXPLODING,
			S_Brick.BrickType.VOLTAGE, S_Brick.BrickType.MOVING, S_Brick.BrickType.INDESTRUCTIBLE,
		};
		static readonly Color[] KindColors = {
			new Color(0.85f, 0.6f, 0.2f), new Color(0.3f, 0.8f, 0.3f), new Color(0.6f, 0.5f, 0.4f), new Color(0.9f, 0.2f, 0.2f),
			new Color(0.3f, 0.5f, 0.95f), new Color(0.7f, 0.4f, 0.9f), new Color(0.4f, 0.4f, 0.45f),
		};

		/// <summary>The bricks (49, shape + 7 * type).</summary>
		public static GameObject[] Bricks;
		/// <summary>The rail buttons (49, like the bricks).</summary>
		public static GameObject[] Buttons;
		public static GameObject HookDebris;
		// What the kinds share: the crumbling cracks, the bomb's counter steps and danger outlines (by open sides), sparks.
		static Material[] s_crumbleMaterials, s_counterMaterials;
		static GameObject[] s_dangerAreas;
		static GameObject s_sparks;

		public static string Name(int shape, S_Brick.BrickType type) { return ShapeNames[shape] + "_" + type; }

		public static void Build()
		{
			using (Kit.Prefabs())
			{
				Bricks = new GameObject[ShapeCount * TypeCount];
				Buttons = new GameObject[ShapeCount * TypeCount];
				GameObject debris = Debris("BrickDebris", 4, 0.5f);
				HookDebris = Debris("HookDebris", 2, 0.4f);
				GameObject destroyParticle = LevelPrefabs.Particle("BrickDestroyParticle");
				GameObject explodeParticle = LevelPrefabs.Particle("BrickExplodeParticle");
				GameObject impactParticle = LevelPrefabs.Particle("BrickImpactParticle");
				Material focus = Kit.Material(new Color(1f, 1f, 1f, 0f));
				s_crumbleMaterials = new Material[3];
				for (int i = 0; i < 3; i++) s_crumbleMaterials[i] = Kit.Material(KindColors[(int)S_Brick.BrickType.CRUMBLING] * (1f - 0.25f * i));
				s_counterMaterials = new Material[4];
				for (int i = 0; i < 4; i++) s_counterMaterials[i] = Kit.Material(new Color(1f, 1f - i / 3f, 1f - i / 3f));
				s_dangerAreas = new GameObject[5];
				for (int i = 0; i < 5; i++)
				{
					s_dangerAreas[i] = Kit.Make("DangerArea" + i);
					Kit.Quad(s_dangerAreas[i], 1f, 1f).sharedMaterial = Kit.Material(new Color(1f, 0f, 0f, 0.3f));
				}
				s_sparks = LevelPrefabs.Particle("VoltageTouchParticle");
				for (int shape = 0; shape < ShapeCount; shape++)
				{
					GameObject ghost = Ghost(shape);
					foreach (S_Brick.BrickType type in Kinds)
					{
						int index = shape + (int)type * ShapeCount;
						S_Brick brick = Brick(shape, type, ghost, debris);
						Kit.Set(brick, "p_focusMaterial", focus);
						Kit.Set(brick, "p_brickDestroyParticle", destroyParticle);
						Kit.Set(brick, "p_brickExplodeParticle", explodeParticle);
						brick.impactParticle = impactParticle;
						Bricks[index] = brick.gameObject;
						Buttons[index] = Button(shape, type);
					}
				}
			}
		}

		// The tile offsets after some rotations of -90 degrees: (x, y) turns to (y, -x).
		static Vector2 Rotate(Vector2 offset, int rotations)
		{
			for (int i = 0; i < rotations; i++) offset = new Vector2(offset.y, -offset.x);
			return offset;
		}

		#region BRICK
		static S_Brick Brick(int shape, S_Brick.BrickType type, GameObject ghost, GameObject debris)
		{
			GameObject root = Kit.Layer(Kit.Make("Brick" + Name(shape, type)), "Layer_0");
			S_Brick brick = AddBrick(root, type);
			Kit.Set(brick, "p_thisTransform", root.transform);
			Kit.Set(brick, "p_ghostPrefab", ghost);
			Kit.Set(brick, "p_normalColor", KindColors[(int)type]);
			int[] rotationEnums = new int[Rotations[shape]];
			for (int r = 0; r < rotationEnums.Length; r++) rotationEnums[r] = -90 * r;
			Kit.Set(brick, "p_rotationEnums", rotationEnums);
			brick.p_type = type;
			for (int i = 0; i < 4; i++)
			{
				GameObject tileObject = Kit.Make("Tile" + i, root.transform, Shapes[shape][i]);
				Kit.Quad(tileObject, 1f, 1f).sharedMaterial = Kit.Material(KindColors[(int)type]);
				tileObject.AddComponent<BoxCollider>();
				S_BrickTile tile = AddTile(tileObject, type);
				Kit.Set(tile, "p_thisTransform", tileObject.transform);
				Kit.Set(tile, "p_Brick", brick);
				Kit.Set(tile, "p_brickDestroyObject", debris);
				Vector2[] offsets = new Vector2[4];
				for (int r = 0; r < 4; r++) offsets[r] = Rotate(Shapes[shape][i], r % rotationEnums.Length);
				Kit.Set(tile, "p_TileOffsetArray", offsets);
				brick.p_brickTileArray[i] = tile;
			}
			Parts(brick, shape);
			return brick;
		}

		// The script of each kind of brick and of its tiles.
		static S_Brick AddBrick(GameObject go, S_Brick.BrickType type)
		{
			switch (type)
			{
				case S_Brick.BrickType.RUBBER: return go.AddComponent<S_RubberBrick>();
				case S_Brick.BrickType.CRUMBLING: return go.AddComponent<S_CrumblingBrick>();
				case S_Brick.BrickType.EXPLODING: return go.AddComponent<S_ExplodingBrick>();
				case S_Brick.BrickType.VOLTAGE: return go.AddComponent<S_VoltageBrick>();
				case S_Brick.BrickType.MOVING: return go.AddComponent<S_MovingBrick>();
				case S_Brick.BrickType.INDESTRUCTIBLE: return go.AddComponent<S_IndestructibleBrick>();
				default: return go.AddComponent<S_Brick>();
			}
		}

		static S_BrickTile AddTile(GameObject go, S_Brick.BrickType type)
		{
			switch (type)
			{
				case S_Brick.BrickType.RUBBER: return go.AddComponent<S_RubberBrickTile>();
				case S_Brick.BrickType.CRUMBLING: return go.AddComponent<S_CrumblingBrickTile>();
				case S_Brick.BrickType.EXPLODING: return go.AddComponent<S_ExplodingBrickTile>();
				case S_Brick.BrickType.VOLTAGE: return go.AddComponent<S_VoltageBrickTile>();
				case S_Brick.BrickType.MOVING: return go.AddComponent<S_MovingBrickTile>();
				case S_Brick.BrickType.INDESTRUCTIBLE: return go.AddComponent<S_IndestructibleBrickTile>();
				default: return go.AddComponent<S_BrickTile>();
			}
		}

		// The parts of each kind, wired to the brick and its tiles; the counter and the plates ride on the main tile.
		static void Parts(S_Brick brick, int shape)
		{
			Transform root = brick.transform, main = brick.p_brickTileArray[0].transform;
			switch (brick.p_type)
			{
				case S_Brick.BrickType.RUBBER:
					// The jelly wobbles when a mouse bounces on it, a clip for each way it can be turned
					Animation wobble = Kit.Animation(brick.gameObject);
					for (int r = 0; r < Rotations[shape]; r++)
					{
						wobble.AddClip(Kit.Clip("A_RubberBrickBounce" + -r, 0.6f), "A_RubberBrickBounce" + -r);
						wobble.AddClip(Kit.Clip("A_RubberBrickBounceMini" + -r, 0.4f), "A_RubberBrickBounceMini" + -r);
					}
					Renderer[] renderers = new Renderer[4];
					for (int i = 0; i < 4; i++) renderers[i] = brick.p_brickTileArray[i].renderer;
					Kit.Set(brick, "p_brickTileRenderers", renderers);
					foreach (S_BrickTile tile in brick.p_brickTileArray) Kit.Set(tile, "p_animation", wobble);
					break;
				case S_Brick.BrickType.CRUMBLING:
					Kit.Set(brick, "p_crumblingMaterials", s_crumbleMaterials);
					foreach (S_BrickTile tile in brick.p_brickTileArray) Kit.Set(tile, "p_crumblingBrickScript", brick);
					break;
				case S_Brick.BrickType.EXPLODING:
					GameObject counter = Kit.Make("Counter", main, 0f, 0f, -0.1f);
					Kit.Set(brick, "p_counterRenderer", Kit.Quad(counter, 0.6f, 0.6f));
					Kit.Set(brick, "p_counterTransform", counter.transform);
					Kit.Set(brick, "p_counterMaterials", s_counterMaterials);
					S_ExplodingBrickArea area = brick.gameObject.AddComponent<S_ExplodingBrickArea>();
					area.explodingBrickScript = (S_ExplodingBrick)brick;
					Kit.Set(area, "explodingAreaPrefabs", s_dangerAreas);
					Kit.Set(brick, "p_explodingAreaScript", area);
					foreach (S_BrickTile tile in brick.p_brickTileArray) Kit.Set(tile, "p_explodingBrickScript", brick);
					Kit.Set(brick.p_brickTileArray[0], "p_linkedToCounter", true);
					break;
				case S_Brick.BrickType.VOLTAGE:
					GameObject plate = Kit.Make("Plate", main, 0f, 0f, -0.1f);
					Kit.Quad(plate, 0.6f, 0.6f).sharedMaterial = Kit.Material(Color.yellow);
					Kit.Set(brick, "p_plateTransform", plate.transform);
					Kit.Set(brick, "p_touchParticle", s_sparks);
					foreach (S_BrickTile tile in brick.p_brickTileArray)
					{
						Kit.Set(tile, "p_voltageBrickScript", brick);
						GameObject loop = Kit.Make("VoltageLoop", tile.transform, 0f, 0f, -0.2f);
						loop.AddComponent<ParticleSystem>();
						Kit.Set(tile, "p_voltageParticleLoop", loop);
					}
					Kit.Set(brick.p_brickTileArray[0], "p_linkedToPlate", true);
					break;
				case S_Brick.BrickType.MOVING:
					GameObject handle = Kit.Make("Plate", main, 0f, 0f, -0.1f);
					Kit.Quad(handle, 0.6f, 0.6f).sharedMaterial = Kit.Material(new Color(1f, 1f, 1f, 0.706f));
					Kit.Set(brick, "p_plateTransform", handle.transform);
					Kit.Set(brick, "p_plateGameObject", handle);
					foreach (S_BrickTile tile in brick.p_brickTileArray) Kit.Set(tile, "p_movingBrickScript", brick);
					break;
			}
		}

		// Where the brick will land: the outline of the shape, turned with the brick.
		static GameObject Ghost(int shape)
		{
			GameObject root = Kit.Layer(Kit.Make("Ghost" + ShapeNames[shape]), "Layer_0");
			Kit.Set(root.AddComponent<S_Brick_Ghost>(), "p_thisTransform", root.transform);
			foreach (Vector2 offset in Shapes[shape])
				Kit.Quad(Kit.Make("GhostTile", root.transform, offset), 1f, 1f).sharedMaterial = Kit.Material(new Color(1f, 1f, 1f, 0.3f));
			return root;
		}

		// A broken tile or hook: pieces that fly apart (S_BrickTileDestroy) or are blown away (the hook of an empty button).
		static GameObject Debris(string name, int pieces, float size)
		{
			GameObject root = Kit.Make(name);
			S_BrickTileDestroy destroy = root.AddComponent<S_BrickTileDestroy>();
			destroy.rigidbodies = new Rigidbody[pieces];
			destroy.renderers = new Renderer[pieces];
			destroy.transforms = new Transform[pieces];
			for (int i = 0; i < pieces; i++)
			{
				GameObject piece = Kit.Make("Piece" + i, root.transform, (i % 2 - 0.5f) * size, (i / 2 - 0.5f) * size, 0f);
				destroy.renderers[i] = Kit.Quad(piece, size, size);
				destroy.rigidbodies[i] = piece.AddComponent<Rigidbody>();
				destroy.rigidbodies[i].isKinematic = true;
				destroy.transforms[i] = piece.transform;
			}
			return root;
		}
		#endregion

		#region RAIL BUTTON
		// A hook on the rail: the brick hangs from it with its quantity under it; the screw turns while it moves.
		static GameObject Button(int shape, S_Brick.BrickType type)
		{
			GameObject root = Kit.Layer(Kit.Make("BrickButton" + Name(shape, type)), "Layer_0");
			S_BrickButton button = root.AddComponent<S_BrickButton>();
			button.brickShape = shape;
			button.brickType = type;
			root.AddComponent<BoxCollider>().size = new Vector3(3.2f, 3f, 1f);
			Kit.Set(button, "p_Animation", Kit.Animation(root, Kit.Clip("reached", 0.5f), Kit.Clip("hide", 1f), Kit.Clip("moveLeft", 0.33f),
				Kit.Clip("moveRight", 0.33f), Kit.Clip("takeMore", 0.5f)));

			button.railTransform = Kit.Make("Rail", root.transform, 0f, 1.4f, 0f).transform;
			Kit.Quad(button.railTransform.gameObject, 4f, 0.15f);
			button.hookTransform = Kit.Make("Hook", root.transform, 0f, 1f, 0f).transform;
			Kit.Quad(button.hookTransform.gameObject, 0.15f, 0.8f);
			button.screwTransform = Kit.Make("Screw", root.transform, 0f, 1.4f, -0.1f).transform;
			button.mainTransform = Kit.Make("Main", root.transform).transform;
			button.brickObject = Kit.Make("BrickIcon", button.mainTransform, 0f, 0f, 0f);
			Kit.Quad(button.brickObject, 2f, 1f).sharedMaterial = Kit.Material(KindColors[(int)type]);
			button.brickGhostObject = Kit.Make("BrickGhostIcon", button.mainTransform, 0f, 0f, 0.05f);
			Kit.Quad(button.brickGhostObject, 2f, 1f).sharedMaterial = Kit.Material(new Color(1f, 1f, 1f, 0.3f));
			button.additionalHighlightMaterial = Kit.Material(new Color(1f, 1f, 1f, 0f));
			Kit.Set(button, "p_brickQuantityLabel", Kit.Text("Quantity", root.transform, 0f, -1.2f, "", 0.15f));
			return root;
		}
		#endregion
	}
}
