using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/*
 * The list of the custom levels (the "editor list" of the main menu): one S_LevelItem for each
 * level_<name>.mcl of the level editor directory, side by side in the scroll list, the selected one
 * in the middle, big (snapped), the others small (unsnapped).
 * Pressing a level selects it; pressing the selected level plays it. The Play and Edit buttons
 * load the selected level to play or into the level editor.
 */
public class S_CustomLevelsMenu : MonoBehaviour
{
	#region VARIABLES
	// the list item, with an S_LevelItem (its button invokes S_LevelItem.LevelButtonPressed)
	public GameObject levelItemPrefab;
	// holds the items; its viewable area (scaled by S_GUI_ScrollList) says which of them are seen
	public UIScrollList levelsList;

	// widths of the items and the space between them, in the 2880 pixels of the design (see S_LevelItem)
	public float snappedItemWidth = 870f;
	public float unsnappedItemWidth = 300f;
	public float itemSpacing = 40f;

	private const string FILE_PREFIX = "level_";
	private const string FILE_PATTERN = "level_*.mcl";

	private List<S_LevelItem> p_levelItems = new List<S_LevelItem>();
	private List<int> p_labNumbers = new List<int>();
	private List<bool> p_playable = new List<bool>();
	private int p_selectedIndex = -1;
	private string p_selectedName = string.Empty;

	private bool p_started = false;
	private bool p_loadingLevel = false;
	#endregion

	#region INITIALIZATION
	void Start()
	{
		p_started = true;
		RefreshLevelsList();
	}

	void OnEnable()
	{
		// the panel shown again: levels may have been added to the folder meanwhile
		if (p_started)
		{
			RefreshLevelsList();
		}
	}
	#endregion

	#region UPDATE
	void Update()
	{
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel > 0f)
		{
			SelectPreviousLevel();
		}
		else if (wheel < 0f)
		{
			SelectNextLevel();
		}
	}
	#endregion

	#region LEVELS
	/// <summary>
	/// The names of the custom levels in the level editor directory (level_<name>.mcl), sorted;
	/// they become S_LevelLoader.currentCustomLevelsNames (the editor warns before overwriting one of them).
	/// </summary>
	public static string[] FindCustomLevelNames()
	{
		List<string> names = new List<string>();
		string directory = S_Settings.Instance.GetLevelEditorPath();

		if (Directory.Exists(directory))
		{
			foreach (string file in Directory.GetFiles(directory, FILE_PATTERN))
			{
				string fileName = Path.GetFileNameWithoutExtension(file);
				if (fileName.Length > FILE_PREFIX.Length && Path.GetExtension(file) == ".mcl")
				{
					names.Add(fileName.Substring(FILE_PREFIX.Length));
				}
			}
		}

		names.Sort(System.StringComparer.OrdinalIgnoreCase);

		string[] namesArray = names.ToArray();
		if (S_LevelLoader.instance() != null)
		{
			S_LevelLoader.instance().currentCustomLevelsNames = namesArray;
		}
		return namesArray;
	}

	/// <summary>
	/// Builds the items again from the files, and hands the playable levels to the level loader
	/// (the "next level" of a custom level walks them).
	/// </summary>
	public void RefreshLevelsList()
	{
		if (levelItemPrefab == null || levelsList == null)
		{
			Debug.LogError("S_CustomLevelsMenu: the level item prefab or the levels list is missing!");
			return;
		}

		string[] names = FindCustomLevelNames();

		levelsList.ClearList(true);
		p_levelItems.Clear();
		p_labNumbers.Clear();
		p_playable.Clear();

		List<S_LevelItem> playableItems = new List<S_LevelItem>();
		List<int> playableLabNumbers = new List<int>();

		foreach (string levelName in names)
		{
			int labNumber;
			bool playable;
			if (!ReadLevelInfo(levelName, out labNumber, out playable))
			{
				continue;
			}

			S_LevelItem item = CreateLevelItem(levelName);
			if (item == null)
			{
				break;
			}

			p_levelItems.Add(item);
			p_labNumbers.Add(labNumber);
			p_playable.Add(playable);

			if (playable)
			{
				playableItems.Add(item);
				playableLabNumbers.Add(labNumber);
			}
		}

		S_LevelLoader levelLoader = S_LevelLoader.instance();
		if (levelLoader != null)
		{
			levelLoader.InitListOfPlayableLevels(playableItems);
			levelLoader.playableLabNumbers = playableLabNumbers;
		}

		// keep the selection; else the level played or edited last; else the first
		int selected = IndexOfLevel(p_selectedName);
		if (selected < 0 && levelLoader != null)
		{
			selected = IndexOfLevel(levelLoader.currentLevelName);
		}
		p_selectedIndex = -1;
		SelectLevel(Mathf.Max(selected, 0));
	}

	/** the lab of the level (1 when it says none) and whether it can be played (it has its cheese and its reel); false when it can't be read */
	private bool ReadLevelInfo(string levelName, out int labNumber, out bool playable)
	{
		labNumber = 1;
		playable = false;

		string xml = S_MclFileCreator.GetXmlTextFromLevelName(levelName);
		if (xml.Length == 0)
		{
			return false;
		}

		XmlDocument doc = new XmlDocument();
		try
		{
			doc.LoadXml(xml);
		}
		catch (XmlException e)
		{
			Debug.LogError("Custom level " + levelName + " is damaged: " + e.Message);
			return false;
		}

		XmlAttribute labAttribute = doc.DocumentElement.Attributes["labnumber"];
		if (labAttribute == null || !int.TryParse(labAttribute.Value, out labNumber) || labNumber < 1)
		{
			labNumber = 1;
		}

		playable = doc.GetElementsByTagName("cheese").Count > 0 && doc.GetElementsByTagName("reel").Count > 0;
		return true;
	}

	private S_LevelItem CreateLevelItem(string levelName)
	{
		GameObject itemObject = Instantiate(levelItemPrefab) as GameObject;
		itemObject.name = FILE_PREFIX + levelName;

		S_LevelItem item = itemObject.GetComponent<S_LevelItem>();
		if (item == null)
		{
			item = itemObject.GetComponentInChildren<S_LevelItem>();
		}
		if (item == null)
		{
			Debug.LogError("S_CustomLevelsMenu: the level item prefab has no S_LevelItem!");
			Destroy(itemObject);
			return null;
		}

		levelsList.AddItem(itemObject);
		S_Helper.MoveToLayerRecursively(itemObject.transform, levelsList.gameObject.layer);

		item.Init(levelName, this);
		item.ItemUnsnapped();
		return item;
	}

	private int IndexOfLevel(string levelName)
	{
		if (string.IsNullOrEmpty(levelName))
		{
			return -1;
		}

		for (int i = 0; i < p_levelItems.Count; i++)
		{
			if (p_levelItems[i].GetLevelName() == levelName)
			{
				return i;
			}
		}
		return -1;
	}
	#endregion

	#region SELECTION
	private void SelectLevel(int index)
	{
		if (p_levelItems.Count == 0)
		{
			p_selectedIndex = -1;
			return;
		}

		index = Mathf.Clamp(index, 0, p_levelItems.Count - 1);

		if (index != p_selectedIndex)
		{
			if (p_selectedIndex >= 0 && p_selectedIndex < p_levelItems.Count)
			{
				p_levelItems[p_selectedIndex].ItemUnsnapped();
			}

			p_selectedIndex = index;
			p_selectedName = p_levelItems[index].GetLevelName();
			p_levelItems[index].ItemSnapped();
		}

		PlaceItems();
	}

	/** the selected item in the middle of the list, the others beside it; the ones out of the viewable area hidden */
	private void PlaceItems()
	{
		float ratio = S_GUIManager.instance().widthRatio;
		float halfViewWidth = levelsList.viewableArea.x * 0.5f;

		for (int i = 0; i < p_levelItems.Count; i++)
		{
			int distance = i - p_selectedIndex;
			float x = 0f;

			if (distance != 0)
			{
				x = (snappedItemWidth * 0.5f + itemSpacing + unsnappedItemWidth * 0.5f
					+ (Mathf.Abs(distance) - 1) * (unsnappedItemWidth + itemSpacing)) * ratio;
				if (distance < 0)
				{
					x = -x;
				}
			}

			Transform itemTransform = p_levelItems[i].transform;
			itemTransform.localPosition = new Vector3(x, 0f, itemTransform.localPosition.z);

			bool visible = halfViewWidth <= 0f || Mathf.Abs(x) <= halfViewWidth;
			if (p_levelItems[i].gameObject.activeSelf != visible)
			{
				p_levelItems[i].gameObject.SetActive(visible);
			}
		}
	}

	private void SelectPreviousLevel()
	{
		if (p_selectedIndex > 0)
		{
			SelectLevel(p_selectedIndex - 1);
		}
	}

	private void SelectNextLevel()
	{
		if (p_selectedIndex >= 0 && p_selectedIndex < p_levelItems.Count - 1)
		{
			SelectLevel(p_selectedIndex + 1);
		}
	}
	#endregion

	#region BUTTONS
	/// <summary>
	/// A level of the list was pressed: select it, or play it when it is the selected one.
	/// </summary>
	public void LevelButtonPressed(S_LevelItem levelItem)
	{
		int index = p_levelItems.IndexOf(levelItem);
		if (index < 0)
		{
			return;
		}

		if (index != p_selectedIndex)
		{
			SelectLevel(index);
		}
		else
		{
			LoadLevel(index, S_LevelLoader.LoadType.PLAY);
		}
	}

	private void PlaySelectedLevel()
	{
		LoadLevel(p_selectedIndex, S_LevelLoader.LoadType.PLAY);
	}

	private void EditSelectedLevel()
	{
		LoadLevel(p_selectedIndex, S_LevelLoader.LoadType.EDIT);
	}

	/** shows the folder of the custom levels, with the selected level's file */
	private void ShowLevelsFolder()
	{
		string fileName = string.Empty;
		if (p_selectedIndex >= 0 && p_selectedIndex < p_levelItems.Count)
		{
			fileName = p_levelItems[p_selectedIndex].GetFileName() + ".mcl";
		}

		try
		{
			S_Settings.Instance.ShowCustomLevelsFolder(fileName);
		}
		catch (System.ComponentModel.Win32Exception)
		{
			// no Windows explorer here
			Debug.Log("Custom levels folder: " + S_Settings.Instance.GetLevelEditorPath());
		}
	}

	private void LoadLevel(int index, S_LevelLoader.LoadType loadType)
	{
		S_LevelLoader levelLoader = S_LevelLoader.instance();
		if (index < 0 || index >= p_levelItems.Count || p_loadingLevel || levelLoader == null || levelLoader.LoadingScene)
		{
			return;
		}

		// a level saved before it got its cheese and its reel can't be played yet: finish it in the editor
		if (loadType == S_LevelLoader.LoadType.PLAY && !p_playable[index])
		{
			Debug.Log("Custom level " + p_levelItems[index].GetLevelName() + " has no cheese or no reel: opening it in the editor");
			loadType = S_LevelLoader.LoadType.EDIT;
		}

		p_loadingLevel = true;
		levelLoader.LoadCustomLevel(p_levelItems[index].GetLevelName(), p_labNumbers[index], loadType);
	}
	#endregion
}
