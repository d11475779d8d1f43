// The AudioController object (ClockStone's audio toolkit kept it in a scene): every audio id the game plays, in the
// categories SFX and Music, with placeholder clips of plausible lengths. Kept across scenes.
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Builds the audio controller in code. Two static tables of (id, length, loop) tuples become
	/// audio items with generated clips, grouped into an SFX category and a Music category. Build
	/// creates the object and assigns both categories, and Category turns one table into one
	/// category.
	/// </summary>
	public static class AudioTable
	{
		/// <summary>
		/// Length is the clip length handed to AudioClip.Create, and loop sets the item's Loop
		/// flag; here only PistonLoop and DestructionModeLoop loop.
		/// </summary>
		static readonly (string id, float length, bool loop)[] Sfx = {
			("MiriZa", 3f, false), ("ToggleOn", 0.2f, false), ("ToggleOff", 0.2f, false), ("ReelSpin", 0.6f, false),
			("ButtonClick", 0.2f, false), ("PistonLoop", 1f, true), ("BrickPutted", 0.3f, false),
			("BluePrint", 0.5f, false), ("MouseTouchesVoltageBrick", 0.5f, false), ("DestructionModeLoop", 1f, true),
			("DestroyPointsIncrease", 0.2f, false), ("BrickBounce", 0.3f, false),
			("AnimaStoneCollect", 0.5f, false), ("Undo", 0.3f, false), ("RatFight", 1f, false), ("RailMovement", 0.5f, false),
			("NewFeature", 1f, false), ("MouseTouchesWater", 0.5f, false), ("MouseTouchesAcid", 0.5f, false),
			("MouseEat", 0.5f, false), ("DestructionModeEnter", 0.3f, false), ("BrickTake", 0.2f, false),
			("BrickRotate", 0.2f, false), ("BrickReturn", 0.2f, false), ("BrickReached", 0.3f, false),
			("BrickIntoActiveArray", 0.2f, false), ("BrickExplodingTick", 0.3f, false), ("BrickExplodingArm", 0.3f, false),
			("BrickCrumble", 0.4f, false), ("ActivePauseOn", 0.3f, false), ("ActivePauseOff", 0.3f, false),
			("BrickDestroy", 0.4f, false), ("BrickDestroyAcid", 0.4f, false), ("BrickExplode", 0.8f, false),
			("MouseDeath", 0.6f, false), ("RatDestroy", 0.6f, false),
		};
		/// <summary>
		/// The themes loop, while LabComplete, LevelArcadeEnd, LevelWon and LevelLost play once.
		/// </summary>
		static readonly (string id, float length, bool loop)[] Music = {
			("MainTheme", 120f, true), ("CheezyLovePuzzle", 90f, true), ("LabComplete", 8f, false), ("LevelPuzzle", 90f, true), ("LevelPuzzleCheeseOut", 90f, true),
			("LevelArcade", 90f, true), ("LevelArcadeEnd", 4f, false), ("LevelWon", 4f, false), ("LevelLost", 4f, false),
		};

		public static void Build()
		{
			AudioController controller = new GameObject("AudioController").AddComponent<AudioController>();
			// SFX comes first and Music second, so SFX sits at index 0 of AudioCategories.
			controller.AudioCategories = new AudioCategory[] { Category("SFX", Sfx), Category("Music", Music) };
		}

		static AudioCategory Category(string name, (string id, float length, bool loop)[] table)
		{
			// The items array is sized to the table, so items[i] matches table[i]; an empty table
			// gives an empty category.
			AudioItem[] items = new AudioItem[table.Length];
			// Each id names both the item and its clip, so ("PistonLoop", 1f, true) yields item
			// "PistonLoop" with a clip of length 1 and Loop set to true.
			for (int i = 0; i < table.Length; i++)
				items[i] = new AudioItem(table[i].id, AudioClip.Create(table[i].id, table[i].length)) { Loop = table[i].loop };
			return new AudioCategory(name, items);
		}
	}
}
