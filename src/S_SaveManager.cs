/*
 * Keeps puzzle progress, completed worlds and player stats in an XML file whose root contents are
 * stored Rijndael-encrypted and Base64-encoded. One instance survives scene loads; Start reads the
 * file into levelInfoList and isWorldCompleted. Later calls either rebuild the whole file from
 * that memory state through SaveGameToXml or patch one part of it. Every write goes through
 * SaveFile, which leaves ciphertext in xmlDoc, so each method calls LoadFile first to get readable
 * nodes back before it edits. LevelInfo holds one level's result and can be built from the brick
 * manager or from a saved level node.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Text;

public class S_SaveManager : S_Mono
{
    public static S_SaveManager instance;
    public List<LevelInfo> levelInfoList;
    public string mainDirectory;
    public string gameDirectory;
    public string filePath;
    protected XmlDocument xmlDoc;
    /// <summary>
    /// Completion flags for worlds 0 to 3, indexed directly by world number, so any other number
    /// throws.
    /// </summary>
    protected bool[] isWorldCompleted = new bool[4];

    void Awake()
    {
        // A second copy destroys itself, so instance keeps pointing at the first one, which is
        // kept across scene loads.
        if (instance)
            Destroy(gameObject);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            isWorldCompleted = new bool[4];
            for(int i=0;i<4;i++)
                isWorldCompleted[i] = false;

            levelInfoList = new List<LevelInfo>();
        }
    }

    void Start()
    {
        mainDirectory = S_Settings.Instance.mainDirectory;
        gameDirectory = S_Settings.Instance.gameDirectory;

        filePath = S_Settings.Instance.GetSaveGamePath();
        if (System.IO.File.Exists(filePath) )
        {
            xmlDoc = new XmlDocument();
            LoadFile();
            // ClearOldSaveFiles ends in SaveFile, which leaves ciphertext in xmlDoc, so the file
            // is loaded again before its nodes are read.
            if( ClearOldSaveFiles() )
            {
                LoadFile(); // cause save files are modified by it
            }

            // read levels data
            XmlNodeList xmlLevelInfoList = xmlDoc.GetElementsByTagName("level");
            foreach( XmlNode xmlNode in xmlLevelInfoList)
            {
                // Rebuilds levelInfoList from the level nodes; world nodes in the same puzzle
                // element are read separately below.
                LevelInfo levelInfo = new LevelInfo(xmlNode);
                levelInfoList.Add(levelInfo);
            }

            // read completed worlds data
            XmlNodeList xmlCompletedWorldsList = xmlDoc.GetElementsByTagName("world");
            for (int i = 0; i < xmlCompletedWorldsList.Count; i++)
                isWorldCompleted[int.Parse(xmlCompletedWorldsList[i].Attributes["number"].Value)] = true;
        }
        else
        {
            // With no file yet, the file is created from the current empty memory state.
            SaveGameToXml();
        }
        // read stats
        S_StatsManager.instance().LoadStats();
    }
    
    // We dont want now any canabalism at savefiles
    // we are gonna remove tag <arcade> and read other data
    protected virtual bool ClearOldSaveFiles()
    {
        // Returns true only when it removed arcade elements and rewrote the file, which tells
        // Start to reload.
        XmlNodeList canabalisedNodes = xmlDoc.GetElementsByTagName("arcade");
        if( canabalisedNodes.Count != 0)
        {
            // GetElementsByTagName gives a live list, so removing element 0 shrinks it and the
            // loop runs until the list is empty.
            while( canabalisedNodes.Count != 0)
                canabalisedNodes[0].ParentNode.RemoveChild(canabalisedNodes[0]);
            SaveFile();
            return true;
        }
        return false;
    }

    public bool AddLevelInfoToList( LevelInfo levelInfo )
    {
        // Keeps one entry per world and level pair, and an existing entry changes only for a
        // better result. Example: saved 2 mice with 4 anima and new 3 mice with 1 anima gives 3
        // and 1; saved 3 and 2 with new 3 and 4 gives 3 and 4; anything else returns false and
        // changes nothing.
        LevelInfo alreadySavedLevelInfo = GetLevelInfo(levelInfo.worldNumber, levelInfo.levelNumber);
        if( alreadySavedLevelInfo != null)
        {
            // Save data if in the new info there is more mice saved
            if( alreadySavedLevelInfo.miceSurvived < levelInfo.miceSurvived)
            {
                alreadySavedLevelInfo.miceSurvived = levelInfo.miceSurvived;
                alreadySavedLevelInfo.animaCollected = levelInfo.animaCollected;
                return true;
            }
            // Save data if the same mice saved but more anima collected
            if( alreadySavedLevelInfo.miceSurvived == levelInfo.miceSurvived)
            {
                if( alreadySavedLevelInfo.animaCollected < levelInfo.animaCollected )
                {
                    alreadySavedLevelInfo.animaCollected = levelInfo.animaCollected;
                    return true;
                }
            }
            return false;
        }
        // A level not seen before is appended as is; the true result tells SavePuzzleLevel there
        // is something to write.
        levelInfoList.Add(levelInfo);
        return true;
    }

    /// <summary>
    /// Rebuilds the file from memory. It first empties the existing root, or creates a new file
    /// with a save root. It then builds puzzle, stats and version elements from levelInfoList,
    /// isWorldCompleted and the stats manager's dictionary.
    /// </summary>
    public virtual void SaveGameToXml()
    {
        if (System.IO.File.Exists(filePath) == true)
        {
            LoadFile();
            XmlElement root = xmlDoc.DocumentElement;
            // Clears every child so the rebuild below does not duplicate elements.
            root.RemoveAll();
            SaveFile();
        }
        else
        {
            if (System.IO.Directory.Exists(mainDirectory) == false)
                System.IO.Directory.CreateDirectory(mainDirectory);

            if (System.IO.Directory.Exists(gameDirectory) == false)
                System.IO.Directory.CreateDirectory(gameDirectory);

            xmlDoc = new XmlDocument();
            XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", null, null);
            xmlDoc.AppendChild(xmlDeclaration);

            XmlElement xmlSaveRoot = xmlDoc.CreateElement("save");
            xmlDoc.AppendChild(xmlSaveRoot);

            // The empty root is saved encrypted as well, so the LoadFile below finds the format it
            // expects.
            SaveFile();
        }//first file existance check

        // Reloads because SaveFile left ciphertext in xmlDoc.
        LoadFile();
        XmlElement xmlSave = xmlDoc.DocumentElement;
        XmlElement xmlVersionElement = xmlDoc.CreateElement("version");  
        XmlAttribute xmlVersionAttribute = xmlDoc.CreateAttribute("versionNumber");
        xmlVersionAttribute.Value = "4";
        xmlVersionElement.SetAttributeNode(xmlVersionAttribute);

        XmlElement xmlPuzzleElement = xmlDoc.CreateElement("puzzle");
        XmlElement levelInfo; XmlAttribute attributeWorldNumber, attributeLevelNumber, attributeAnimaCollected, attributeMice, attributeMaximumAmountOfAnima;
        foreach( LevelInfo currentLevelInfo in levelInfoList )
        {
            // Attribute order is relied on elsewhere: LevelInfo(XmlNode) and SavePuzzleLevel read
            // them by index as world, level, anima, mice, maximum.
            levelInfo = xmlDoc.CreateElement("level");
            attributeWorldNumber = xmlDoc.CreateAttribute("worldNumber");
            attributeWorldNumber.Value = currentLevelInfo.worldNumber.ToString();
            attributeLevelNumber = xmlDoc.CreateAttribute("levelNumber");
            attributeLevelNumber.Value = currentLevelInfo.levelNumber.ToString();
            attributeAnimaCollected = xmlDoc.CreateAttribute("animaCollected");
            attributeAnimaCollected.Value = currentLevelInfo.animaCollected.ToString();
            attributeMice = xmlDoc.CreateAttribute("miceNumber");
            attributeMice.Value = currentLevelInfo.miceSurvived.ToString();
            attributeMaximumAmountOfAnima = xmlDoc.CreateAttribute("maximumAnima");
            attributeMaximumAmountOfAnima.Value = currentLevelInfo.maximumAmountOfAnima.ToString();

            levelInfo.SetAttributeNode(attributeWorldNumber);
            levelInfo.SetAttributeNode(attributeLevelNumber);
            levelInfo.SetAttributeNode(attributeAnimaCollected);
            levelInfo.SetAttributeNode(attributeMice);
            levelInfo.SetAttributeNode(attributeMaximumAmountOfAnima);
            xmlPuzzleElement.AppendChild(levelInfo);
        }
        // Only completed worlds get a world node, carrying the world index as number.
        for( int i=0;i<isWorldCompleted.Length;i++)
            if( isWorldCompleted[i] == true)
            {
                XmlElement worldInfo = xmlDoc.CreateElement("world");
                XmlAttribute attributeNumber = xmlDoc.CreateAttribute("number");
                attributeNumber.Value = i.ToString();
                worldInfo.SetAttributeNode(attributeNumber);
                xmlPuzzleElement.AppendChild(worldInfo);
            }

        xmlSave.AppendChild(xmlPuzzleElement);

        /*								Stats								*/

        XmlElement xmlStatsElement = xmlDoc.CreateElement("stats");

        S_StatsManager statsManager = S_StatsManager.instance();
        foreach (KeyValuePair<S_StatsManager.StatTypes, int> kvp in statsManager.statsDictionary)
        {
            // Each stat becomes a child element named after its enum value, holding a count
            // attribute.
            xmlStatsElement = UpdateStatsXmlElement( xmlDoc, xmlStatsElement, kvp.Key, kvp.Value);
        }

        xmlSave.AppendChild(xmlStatsElement);

        xmlSave.AppendChild(xmlVersionElement);
        SaveFile();
    }

    public void SaveMultipleStats( S_StatsManager.StatTypes [] type, int [] currentStatCount)
    {
        // Both arrays are walked by the same index, pairing type[i] with currentStatCount[i].
        if( type.Length != currentStatCount.Length)
        {
            Debug.LogError("SaveMultipleStats: Array lengths do not match");
        }
        // With no file, the full rewrite takes the values from the stats manager's dictionary
        // rather than from the arrays passed in.
        if (System.IO.File.Exists(filePath) == false)
        {
            SaveGameToXml();
        }
        else
        {
            if (System.IO.Directory.Exists(mainDirectory) == false)
                System.IO.Directory.CreateDirectory(mainDirectory);

            if (System.IO.Directory.Exists(gameDirectory) == false)
                System.IO.Directory.CreateDirectory(gameDirectory);

            LoadFile();
            XmlElement xmlSave = xmlDoc.DocumentElement;
            // A missing stats element is created below, so the given values are written either
            // way.
            XmlElement xmlStatsElement = xmlSave["stats"];
            bool justCreatedStatsElement = false;
            if (xmlStatsElement == null)
            {
                xmlStatsElement = xmlDoc.CreateElement("stats");
                xmlSave.AppendChild(xmlStatsElement);
                // A freshly created stats element has no children, so the removal step is skipped
                // for it.
                justCreatedStatsElement = true;
            }
            string statType = string.Empty;
            for (int i = 0; i < type.Length; ++i)
            {
                statType = type[i].ToString();

                if (!justCreatedStatsElement)
                {
                    if (xmlStatsElement != null)
                    {
                        XmlElement stat = xmlStatsElement[statType];
                        if (stat != null)
                        {
                            xmlStatsElement.RemoveChild(stat);
                        }
                    }
                }
                // Replaces or adds the element for this stat; the same stats element comes back.
                xmlStatsElement = UpdateStatsXmlElement(xmlDoc, xmlStatsElement, type[i], currentStatCount[i]);
            }

            SaveFile();
        }
    }

    //  ***************    SAVE SELECTED STATS

    public void SaveStat(S_StatsManager.StatTypes type, int currentStatCount)
    {
        if (System.IO.File.Exists(filePath) == false)//there is no save file at all
        {
            SaveGameToXml();
        }
        else
        {
            if (System.IO.Directory.Exists(mainDirectory) == false)
                System.IO.Directory.CreateDirectory(mainDirectory);

            if (System.IO.Directory.Exists(gameDirectory) == false)
                System.IO.Directory.CreateDirectory(gameDirectory);

            LoadFile();
            
            XmlElement xmlSave = xmlDoc.DocumentElement;
            // Creates the stats element when it is missing, so the stat is not dropped.
            XmlElement xmlStatsElement = xmlSave["stats"];
            if (xmlStatsElement == null)
            {
                xmlStatsElement = xmlDoc.CreateElement("stats");
                xmlSave.AppendChild(xmlStatsElement);
            }

            // Only this one stat element is replaced; other stats and the level data stay as
            // loaded.
            xmlStatsElement = UpdateStatsXmlElement( xmlDoc, xmlStatsElement, type, currentStatCount);

            SaveFile();
        }
    }

    //  Adds/updates stat in xmlStatElement     

    private XmlElement UpdateStatsXmlElement( XmlDocument xmlDoc, XmlElement stats, S_StatsManager.StatTypes type, int currentStatCount)
    {
        //  Removes current stat tag if exist
        XmlElement stat = stats[type.ToString()];
        // Removing an existing element of this name first keeps at most one element per stat type.
        if (stat != null)
        {
            stats.RemoveChild(stat);
        }

        stat = xmlDoc.CreateElement(type.ToString());
        XmlAttribute attribute = xmlDoc.CreateAttribute("count"); // create attribute
        attribute.Value = currentStatCount.ToString(); //save value as 'attribute.Value ='

        stat.SetAttributeNode(attribute); //save attribute it as child

        stats.AppendChild(stat);

        // Returns the element it was given, now holding the new stat.
        return stats;
    }

    public void LoadStatsFromDisc()
    {
        S_StatsManager statsManager = S_StatsManager.instance();
        if (System.IO.File.Exists(filePath) == true)
        {
            LoadFile();
            XmlElement xmlSave = xmlDoc.DocumentElement;
            XmlElement xmlStatsElement = xmlSave["stats"];

            if (xmlStatsElement != null)
                foreach( XmlNode xmlStat in xmlStatsElement.ChildNodes)
                {
                    // Element names are parsed back to the enum, so a name that is not a StatTypes
                    // member throws; names missing from the dictionary are skipped.
                    S_StatsManager.StatTypes stat = (S_StatsManager.StatTypes)System.Enum.Parse(typeof(S_StatsManager.StatTypes), xmlStat.Name);
                    if( statsManager.statsDictionary.ContainsKey( stat))
                    {
                        // Reads the first attribute, which is count as written by
                        // UpdateStatsXmlElement.
                        statsManager.statsDictionary[stat] = int.Parse(xmlStat.Attributes[0].Value);
                    }
                }
        }
        // Runs even when no file exists, so the stats manager is told loading finished in that
        // case too.
        statsManager.StatsLoaded();
    }

    public void DeleteSavedStatsData()
    {
        if (System.IO.File.Exists(filePath) == false)
        {
            return;
        }

        LoadFile();
        XmlElement xmlSave = xmlDoc.DocumentElement;
        XmlElement xmlStatsElement = xmlSave["stats"];
        // Removes only the stats element; level and world data stay.
        if (xmlStatsElement != null)
            xmlSave.RemoveChild(xmlStatsElement);

        SaveFile();
    }


    public void SavePuzzleLevel( S_Brick_Manager managerScript )
    {
        LevelInfo completedLevelInfo = new LevelInfo(managerScript);

        // Stops when the result is not better than the saved one, so a weaker replay writes
        // nothing.
        if (!AddLevelInfoToList(completedLevelInfo))
            return;

        if (System.IO.File.Exists(filePath) == false)
            SaveGameToXml();
        else
        {
            LoadFile();
            XmlElement xmlSave = xmlDoc.DocumentElement;
            XmlElement puzzleSave = xmlSave["puzzle"];

            XmlElement xmlLevel = xmlDoc.CreateElement("level");
            XmlAttribute worldNumberAttribute = xmlDoc.CreateAttribute("worldNumber");
            worldNumberAttribute.Value = completedLevelInfo.worldNumber.ToString();
            XmlAttribute levelNumberAttribute = xmlDoc.CreateAttribute("levelNumber");
            levelNumberAttribute.Value = completedLevelInfo.levelNumber.ToString();
            XmlAttribute animaCollectedAttribute = xmlDoc.CreateAttribute("animaCollected");
            animaCollectedAttribute.Value = completedLevelInfo.animaCollected.ToString();
            XmlAttribute miceNumberAttribute = xmlDoc.CreateAttribute("miceNumber");
            miceNumberAttribute.Value = completedLevelInfo.miceSurvived.ToString();
            XmlAttribute maximumAnimaAttribute = xmlDoc.CreateAttribute("maximumAnima");
            maximumAnimaAttribute.Value = completedLevelInfo.maximumAmountOfAnima.ToString();
            
            xmlLevel.SetAttributeNode(worldNumberAttribute);
            xmlLevel.SetAttributeNode(levelNumberAttribute);
            xmlLevel.SetAttributeNode(animaCollectedAttribute);
            xmlLevel.SetAttributeNode(miceNumberAttribute);
            xmlLevel.SetAttributeNode(maximumAnimaAttribute);

            if (puzzleSave == null)
            {
                puzzleSave = xmlDoc.CreateElement("puzzle");
                xmlSave.AppendChild(puzzleSave);
            }
            else
            {
                // Finds the old node for this world and level and drops it. World nodes carry only
                // a number attribute and are skipped before index 1 is read.
                foreach ( XmlNode xmlLevelInfo in puzzleSave.ChildNodes)
                {
                    if (xmlLevelInfo.Name == "world")
                        continue;
                    if( int.Parse( xmlLevelInfo.Attributes[0].Value) == completedLevelInfo.worldNumber
                        && int.Parse(xmlLevelInfo.Attributes[1].Value) == completedLevelInfo.levelNumber)
                    {
                        XmlNode parentNode = xmlLevelInfo.ParentNode;
                        parentNode.RemoveChild(xmlLevelInfo);
                        // Stops right after the removal, since the child list being enumerated has
                        // just changed.
                        break;
                    }
                }
            }

            // The new node goes at the end, so level order in the file follows save order.
            puzzleSave.AppendChild(xmlLevel);

            SaveFile();


            // Update stats

            int levelsPlayed = 0, goldenCogsCount = 0, animaShardsCount = 0;

            // Stats are recomputed from the whole merged list. Example: one level with 5 of 5
            // anima and 3 mice and another with 4 of 5 anima and 3 mice give 2 levels, 9 anima and
            // 1 golden cog.
            foreach ( LevelInfo levelInfo in levelInfoList)
            {
                levelsPlayed++;
                animaShardsCount += levelInfo.animaCollected;
                // A golden cog needs all anima collected and exactly 3 surviving mice.
                if( levelInfo.animaCollected == levelInfo.maximumAmountOfAnima && levelInfo.miceSurvived == 3)
                {
                    goldenCogsCount++;
                }
            }
            S_StatsManager.StatTypes[] statTypes = new S_StatsManager.StatTypes[3] { S_StatsManager.StatTypes.LEVELS_COMPLETED,
                                                                                S_StatsManager.StatTypes.ANIMA_SHARDS,
                                                                                S_StatsManager.StatTypes.GOLDEN_COGS };
            int[] statsValue = new int[3] { levelsPlayed, animaShardsCount, goldenCogsCount };


            // Hands the three totals to the stats manager as a coroutine run on this object.
            StartCoroutine(S_StatsManager.instance().SetMultipleStats(statTypes, statsValue));
        }

    }
    public void SaveWorldCompleted(int worldNumber)
    {
        // Sets the memory flag before touching the file; world numbers outside 0 to 3 throw here.
        isWorldCompleted[worldNumber] = true;
        LoadFile();
        XmlElement xmlSave = xmlDoc.DocumentElement;
        XmlElement puzzleSave = xmlSave["puzzle"];
        if (puzzleSave == null)
            puzzleSave = (XmlElement)xmlSave.AppendChild(xmlDoc.CreateElement("puzzle"));
        foreach ( XmlNode xmlWorldInfo in puzzleSave.ChildNodes)
        {
            // The world is already recorded, so the method returns without saving.
            if (xmlWorldInfo.Name == "world" && int.Parse(xmlWorldInfo.Attributes[0].Value) == worldNumber)
                return;
        }
        XmlElement worldInfo = xmlDoc.CreateElement("world");
        XmlAttribute attributeNumber = xmlDoc.CreateAttribute("number");
        attributeNumber.Value = worldNumber.ToString();
        worldInfo.SetAttributeNode(attributeNumber);
        puzzleSave.AppendChild(worldInfo);
        SaveFile();
    }

    public void DeleteSavedLevelData()
    {
        if (System.IO.File.Exists(filePath) == false)
        {
            return;
        }
        LoadFile();
        XmlElement xmlSave = xmlDoc.DocumentElement;
        XmlElement puzzleSave = xmlSave["puzzle"];
        // Removes level entries and world flags together, since both live in the puzzle element.
        if (puzzleSave != null)
            xmlSave.RemoveChild(puzzleSave);
        SaveFile();
        // Resets the memory state to match the file.
        levelInfoList.Clear();
        isWorldCompleted = new bool[4];

    }

    public bool GetIfWorldCompletedInfo( int worldNumber )
    {
        return isWorldCompleted[worldNumber];
    }

    private int GetNumberOfLevelsOfType(S_Brick_Manager.GameMode gameMode)
    {
        int levelsNumber = 0;
        // Counts every entry in levelInfoList, so the result equals its Count.
        for(int i=0;i<levelInfoList.Count;++i)
        {
            ++levelsNumber;
        }
        return levelsNumber;
    }

    public LevelInfo [] GetLevelsOfType(S_Brick_Manager.GameMode gameMode)
    {
        int numberOfLevels = GetNumberOfLevelsOfType(gameMode);

        LevelInfo[] levelsNumberArray = new LevelInfo[numberOfLevels];

        int index = 0;
        // The array is new but holds the same LevelInfo objects as the list.
        for(int i=0;i<levelInfoList.Count;i++)
        {
            levelsNumberArray[index] = levelInfoList[i];
            index++;
        }

        return levelsNumberArray;
    }
    
    

    //returns list of unlocked levels
    public List<int> GetUnlockedLevelsInWorld(int worldNumber, S_Brick_Manager.GameMode gameMode)
    {
        LevelInfo[] levelsArray = GetLevelsOfType(gameMode);
        List<int> levelList = new List<int>();
        for( int i=0;i<levelsArray.Length;++i)
        {
            // Collects the level numbers of saved entries in this world, in list order.
            if (levelsArray[i].worldNumber == worldNumber)
            {
                levelList.Add(levelsArray[i].levelNumber);
            }
        }
        return levelList;
    }

    public int GetFinishedLevelsInWorldNumber( int worldNumber, S_Brick_Manager.GameMode gameMode)
    {
        LevelInfo[] levelsArray = GetLevelsOfType(gameMode);
        int finishedLevels = 0;
        for (int i = 0; i < levelsArray.Length; ++i)
        {
            if (levelsArray[i].worldNumber == worldNumber)
            {
                finishedLevels++;
            }
        }
        return finishedLevels;
    }

    public bool IsLevelFinished(int worldNumber, int levelNumber, S_Brick_Manager.GameMode gameMode)
    {
        bool isUnlocked = false;
        // first level is always unlocked
        if( levelNumber == 0 && worldNumber == 0)
        {
            isUnlocked = true;
            return true;
        }

        List<int> levelList = new List<int>(GetUnlockedLevelsInWorld(worldNumber, gameMode));

        // Otherwise true only when a saved entry exists for this world and level.
        return levelList.Contains(levelNumber);
    }

    public LevelInfo GetLevelInfo(int worldNumber, int levelNumber)
    {
        LevelInfo[] puzzleLevelInfoList = GetLevelsOfType(S_Brick_Manager.GameMode.Puzzle);
        LevelInfo levelInfo = null;
        // Returns the first matching entry, or null when none matches; AddLevelInfoToList relies
        // on that null.
        foreach ( LevelInfo info in puzzleLevelInfoList)
        {
            if( info.levelNumber == levelNumber && info.worldNumber == worldNumber)
            {
                levelInfo = info;
                break;
            }
        }
        return levelInfo;
    }

    public int GetAnimaCollected()
    {
        int sumOfCollectedAnima = 0;
        foreach( LevelInfo info in GetLevelsOfType(S_Brick_Manager.GameMode.Puzzle))
        {
            // Total anima over all saved levels, using each level's best recorded count.
            sumOfCollectedAnima += info.animaCollected;
        }
        return sumOfCollectedAnima;
    }

    /*   SAVING AND LOADING   */

    protected void SaveFile()
    {
        // Encrypts only the root's inner XML and stores the Base64 result as the root's text, so
        // the file keeps a plain declaration and save element around the ciphertext. After this
        // call xmlDoc holds text, not child nodes.
        byte [] key = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
        byte [] inputData = Encoding.UTF8.GetBytes(xmlDoc.DocumentElement.InnerXml);

        RijndaelManaged rijn = new RijndaelManaged();
        rijn.Key = key;
        // ECB mode uses no IV, so the same key alone decrypts in LoadFile; PKCS7 padding lets
        // input of any length, including empty, be encrypted.
        rijn.Mode = CipherMode.ECB;
        rijn.Padding = PaddingMode.PKCS7;
        ICryptoTransform encryptor = rijn.CreateEncryptor();
        
        byte []encryptedBytes = encryptor.TransformFinalBlock(inputData, 0, inputData.Length);
        xmlDoc.DocumentElement.InnerText = System.Convert.ToBase64String(encryptedBytes, 0, encryptedBytes.Length);
        xmlDoc.Save(filePath);
    }

    protected void LoadFile()
    {
        // Disables external resolution before the file is parsed.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(filePath);
        XmlElement root = xmlDoc.DocumentElement;
        // More than one child node means the root still holds readable XML, so it is used as
        // loaded without decryption.
        if (root.ChildNodes.Count > 1)
        {
            Debug.Log("Stary Save, normalny load");
            return;
        }
        byte [] key = Encoding.UTF8.GetBytes("12345678901234567890123456789012");
        // Otherwise the root text is the Base64 ciphertext from SaveFile; it is decrypted with the
        // same key and settings.
        byte [] encryptedData = System.Convert.FromBase64String(root.InnerText);
        RijndaelManaged rijn = new RijndaelManaged();
        rijn.Key = key;
        rijn.Mode = CipherMode.ECB;
        rijn.Padding = PaddingMode.PKCS7;
        ICryptoTransform decryptor = rijn.CreateDecryptor();

        byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
        // Parses the decrypted text back into child nodes that the other methods then read and
        // edit.
        root.InnerXml = Encoding.UTF8.GetString(decryptedBytes);
    }
}

/// <summary>
/// One level's best result; its fields map to the attributes of a level element.
/// </summary>
public class LevelInfo
{
    public int worldNumber;
    public int levelNumber;
    public int animaCollected;
    public int maximumAmountOfAnima; // Needed for percentage progress
    public int miceSurvived;

    public LevelInfo()
    {
        levelNumber = 666;
        worldNumber = 666;
        animaCollected = 666;
        miceSurvived = 666;
        maximumAmountOfAnima = 666;
    }

    public LevelInfo(S_Brick_Manager managerScript)
    {
        // Takes the result from the brick manager at save time; miceSurvived is the number of mice
        // left in its list.
        worldNumber = managerScript.GetWorldNumber();
        levelNumber = managerScript.GetLevelNumber();
        animaCollected = managerScript.GetNumberOfCollectedAnima();
        miceSurvived = managerScript.GetMouseList().Count;
        maximumAmountOfAnima = managerScript.GetNumberOfAnimaAtStart();
    }

    public LevelInfo( XmlNode levelXmlNode)
    {
        // Reads attributes by position, so it depends on the write order world, level, anima,
        // mice, maximum used by SaveGameToXml and SavePuzzleLevel.
        worldNumber = int.Parse(levelXmlNode.Attributes[0].Value);
        levelNumber = int.Parse(levelXmlNode.Attributes[1].Value);
        animaCollected = int.Parse(levelXmlNode.Attributes[2].Value);
        miceSurvived = int.Parse(levelXmlNode.Attributes[3].Value);
        maximumAmountOfAnima = int.Parse(levelXmlNode.Attributes[4].Value);
    }
}
