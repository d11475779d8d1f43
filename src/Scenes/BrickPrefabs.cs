// The brick prefabs (Unity kept them as prefab assets): for each kind of brick (S_Brick.BrickType) and each of the 7
// shapes, the brick of 4 tiles that the player drops (S_Brick_Manager.p_brickPrefabs) and its button on the rail
// (S_BrickHolder.p_brickPrefabs), both at index shape + 7 * type, with the ghost of the shape and the debris of a tile.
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

		// The kinds built so far, with the colour of their tiles.
		static readonly S_Brick.BrickType[] Kinds = { S_Brick.BrickType.NORMAL };
		static readonly Color[] KindColors = {
			new Color(0.85f, 0.6f, 0.2f), new Color(0.3f, 0.8f, 0.3f), new Color(0.6f, 0.5f, 0.4f), new Color(0.9f, 0.2f, 0.2f),
			new Color(0.3f, 0.5f, 0.95f), new Color(0.7f, 0.4f, 0.9f), new Color(0.4f, 0.4f, 0.45f),
		};

		/// <summary>The bricks (49, shape + 7 * type; null for the kinds not built).</summary>
		public static GameObject[] Bricks;
		/// <summary>The rail buttons (49, like the bricks).</summary>
		public static GameObject[] Buttons;
		public static GameObject HookDebris;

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
			return brick;
		}

		// The script of each kind of brick and of its tiles.
		static S_Brick AddBrick(GameObject go, S_Brick.BrickType type)
		{
			switch (type)
			{
				default: return go.AddComponent<S_Brick>();
			}
		}

		static S_BrickTile AddTile(GameObject go, S_Brick.BrickType type)
		{
			switch (type)
			{
				default: return go.AddComponent<S_BrickTile>();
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
