using UnityEngine;
using System.Collections.Generic;

/*
 * Stats counted while a level is played (bricks built, mice killed, tiles traveled...).
 * They are kept apart from the profile stats so that undo can take them back (S_LevelState keeps
 * a copy of statsDictionaryInLevel and the undo puts it back); SaveStats adds them to the
 * S_StatsManager stats when the level ends, restarts or is left, and starts counting again from 0.
 */
public class S_StatsInLevel : MonoBehaviour
{
	#region VARIABLES
	private static S_StatsInLevel Instance;

	private Dictionary<S_StatsManager.StatTypes, int> p_statsDictionaryInLevel = CreateEmptyStats();
	#endregion

	#region PROPERTIES
	public Dictionary<S_StatsManager.StatTypes, int> statsDictionaryInLevel
	{
		get { return p_statsDictionaryInLevel; }
		set
		{
			// an undo puts back the counts of its level state
			p_statsDictionaryInLevel = value != null ? value : CreateEmptyStats();
		}
	}
	#endregion

	#region INITIALIZATION
	public static S_StatsInLevel instance()
	{
		if (Instance == null)
		{
			Instance = FindObjectOfType<S_StatsInLevel>();

			// the level did not bring one: the counter needs no setup, make it
			if (Instance == null)
			{
				GameObject statsObject = new GameObject("StatsInLevel");
				Instance = statsObject.AddComponent<S_StatsInLevel>();
			}
		}
		return Instance;
	}

	void Awake()
	{
		if (Instance && Instance != this)
		{
			Destroy(this);
			return;
		}

		Instance = this;
	}

	private static Dictionary<S_StatsManager.StatTypes, int> CreateEmptyStats()
	{
		Dictionary<S_StatsManager.StatTypes, int> stats = new Dictionary<S_StatsManager.StatTypes, int>();
		foreach (S_StatsManager.StatTypes type in System.Enum.GetValues(typeof(S_StatsManager.StatTypes)))
		{
			stats[type] = 0;
		}
		return stats;
	}
	#endregion

	#region STATS
	public void IncreaseStat(S_StatsManager.StatTypes type, int value)
	{
		int currentValue;
		p_statsDictionaryInLevel.TryGetValue(type, out currentValue);
		p_statsDictionaryInLevel[type] = currentValue + value;
	}

	/** adds what was counted in this level to the profile stats (saved together at the end of the frame) and starts again from 0 */
	public void SaveStats()
	{
		S_StatsManager statsManager = S_StatsManager.instance();

		foreach (KeyValuePair<S_StatsManager.StatTypes, int> stat in p_statsDictionaryInLevel)
		{
			if (stat.Value != 0)
			{
				statsManager.StartIncreaseStatCoroutine(stat.Key, stat.Value, true);
			}
		}

		p_statsDictionaryInLevel = CreateEmptyStats();
	}
	#endregion
}
