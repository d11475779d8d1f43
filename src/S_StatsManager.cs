using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * Persistent (profile) stats. Lives with S_SaveManager across scenes; the values are kept in
 * statsDictionary and written to the <stats> part of the save through S_SaveManager.
 *
 * Loading: S_SaveManager.Start calls LoadStats -> S_SaveManager.LoadStatsFromDisc -> StatsLoaded.
 * Until the stats are loaded the Set/Increase coroutines wait, so a change made before the load is
 * not overwritten by the values on disc.
 *
 * The two bools of SetStat/IncreaseStat:
 *  saveToDisc      - write the new value to the save file (otherwise it stays in memory until the next full save)
 *  saveImmediately - write it right now (S_SaveManager.SaveStat); otherwise it is written together with
 *                    the other stats changed in the same frame (one S_SaveManager.SaveMultipleStats at the end of the frame)
 */
public class S_StatsManager : S_Mono
{
	#region ENUMS
	// The names are the element names of the stats in the save file: don't rename them.
	public enum StatTypes
	{
		LEVELS_COMPLETED,
		ANIMA_SHARDS,
		GOLDEN_COGS,
		FEATURES_UNLOCKED,

		BRICKS_BUILDED,
		BRICKS_CRUMBLING_BUILDED,
		BRICKS_ELECTRIC_BUILDED,
		BRICKS_EXPLODING_BUILDED,
		BRICKS_INDESTRUCTIBLE_BUILDED,
		BRICKS_JELLY_BUILDED,
		BRICKS_MOVING_BUILDED,
		BRICKS_ROTATED,
		BRICKS_DESTROYED,

		MICE_TRAVELED_TILES,
		MICE_KILLED,
		MICE_KILLED_ACID,
		MICE_KILLED_BRICK,
		MICE_KILLED_ELECTRIC,
		MICE_KILLED_TNT,
		MICE_KILLED_HEIGHT,
		MICE_KILLED_PLAYER,
		MICE_KILLED_RAT,
		MICE_KILLED_WATER,

		RATS_KILLED,
		RATS_KILLED_ACID,
		RATS_KILLED_BRICK,
		RATS_KILLED_ELECTRIC,
		RATS_KILLED_TNT,
		RATS_KILLED_HEIGHT,
		RATS_KILLED_WATER,

		SECONDS_UNDER_WATER,
		UNDO_USED,
	}
	#endregion

	#region VARIABLES
	private static S_StatsManager Instance;

	// every stat type has its entry from the start: loading from disc only overwrites existing keys
	private Dictionary<StatTypes, int> p_statsDictionary = CreateEmptyStats();

	private bool p_statsLoaded = false;

	// stats waiting to be written at the end of the frame
	private List<StatTypes> p_statsToSave = new List<StatTypes>();
	private bool p_saveQueued = false;
	#endregion

	#region PROPERTIES
	public Dictionary<StatTypes, int> statsDictionary
	{
		get { return p_statsDictionary; }
	}
	#endregion

	#region INITIALIZATION
	public static S_StatsManager instance()
	{
		if (Instance == null)
		{
			Instance = FindObjectOfType<S_StatsManager>();

			// no stats manager in the scenes: make one, stats must be counted anyway
			if (Instance == null)
			{
				GameObject statsManagerObject = new GameObject("StatsManager");
				Instance = statsManagerObject.AddComponent<S_StatsManager>();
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
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// nobody will load the stats from disc, they live only in memory
		if (S_SaveManager.instance == null && !p_statsLoaded)
		{
			StatsLoaded();
		}
	}

	private static Dictionary<StatTypes, int> CreateEmptyStats()
	{
		Dictionary<StatTypes, int> stats = new Dictionary<StatTypes, int>();
		foreach (StatTypes type in System.Enum.GetValues(typeof(StatTypes)))
		{
			stats[type] = 0;
		}
		return stats;
	}
	#endregion

	#region LOADING
	/** reads the stats from the save file, S_SaveManager calls StatsLoaded when it is done */
	public void LoadStats()
	{
		p_statsLoaded = false;
		p_statsDictionary = CreateEmptyStats();

		S_SaveManager saveManager = S_SaveManager.instance;
		if (saveManager == null)
		{
			StatsLoaded();
			return;
		}

		try
		{
			saveManager.LoadStatsFromDisc();
		}
		catch (System.Exception e)
		{
			// a save without <stats> (or with a broken one) keeps the stats it could read, the rest stay at 0
			Debug.LogWarning("S_StatsManager: stats could not be read from the save file (" + e.Message + ")");
			StatsLoaded();
		}
	}

	public void StatsLoaded()
	{
		p_statsLoaded = true;
	}
	#endregion

	#region GET AND SET
	public int GetStat(StatTypes type)
	{
		int value;
		if (p_statsDictionary.TryGetValue(type, out value))
		{
			return value;
		}
		return 0;
	}

	public IEnumerator SetStat(StatTypes type, int value, bool saveToDisc, bool saveImmediately)
	{
		while (!p_statsLoaded)
		{
			yield return null;
		}

		p_statsDictionary[type] = value;

		SaveChangedStat(type, saveToDisc, saveImmediately);
	}

	public IEnumerator IncreaseStat(StatTypes type, int value, bool saveToDisc, bool saveImmediately)
	{
		while (!p_statsLoaded)
		{
			yield return null;
		}

		p_statsDictionary[type] = GetStat(type) + value;

		SaveChangedStat(type, saveToDisc, saveImmediately);
	}

	/** runs IncreaseStat on the stats manager, so it goes on when the caller is destroyed (a dying mouse) */
	public void StartIncreaseStatCoroutine(StatTypes type, int value, bool saveToDisc)
	{
		StartCoroutine(IncreaseStat(type, value, saveToDisc, false));
	}

	/** sets all the given stats and writes them to disc at once */
	public IEnumerator SetMultipleStats(StatTypes[] types, int[] values)
	{
		while (!p_statsLoaded)
		{
			yield return null;
		}

		int count = Mathf.Min(types.Length, values.Length);
		if (types.Length != values.Length)
		{
			Debug.LogError("SetMultipleStats: Array lengths do not match");
		}

		StatTypes[] typesToSave = new StatTypes[count];
		int[] valuesToSave = new int[count];
		for (int i = 0; i < count; i++)
		{
			p_statsDictionary[types[i]] = values[i];
			typesToSave[i] = types[i];
			valuesToSave[i] = values[i];
		}

		S_SaveManager saveManager = S_SaveManager.instance;
		if (saveManager != null && count > 0)
		{
			saveManager.SaveMultipleStats(typesToSave, valuesToSave);
		}
	}
	#endregion

	#region SAVING
	private void SaveChangedStat(StatTypes type, bool saveToDisc, bool saveImmediately)
	{
		if (!saveToDisc)
		{
			return;
		}

		if (saveImmediately)
		{
			S_SaveManager saveManager = S_SaveManager.instance;
			if (saveManager != null)
			{
				saveManager.SaveStat(type, p_statsDictionary[type]);
			}
			return;
		}

		if (!p_statsToSave.Contains(type))
		{
			p_statsToSave.Add(type);
		}

		if (!p_saveQueued)
		{
			p_saveQueued = true;
			StartCoroutine(SaveQueuedStatsAtFrameEnd());
		}
	}

	// not pause aware: the save has to be written even when the game is paused
	private IEnumerator SaveQueuedStatsAtFrameEnd()
	{
		yield return new WaitForEndOfFrame();
		SaveQueuedStats();
	}

	private void SaveQueuedStats()
	{
		p_saveQueued = false;
		if (p_statsToSave.Count == 0)
		{
			return;
		}

		StatTypes[] types = p_statsToSave.ToArray();
		int[] values = new int[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			values[i] = p_statsDictionary[types[i]];
		}
		p_statsToSave.Clear();

		S_SaveManager saveManager = S_SaveManager.instance;
		if (saveManager != null)
		{
			saveManager.SaveMultipleStats(types, values);
		}
	}

	void OnApplicationQuit()
	{
		// the frame may not end any more: write what is waiting
		SaveQueuedStats();
	}
	#endregion
}
