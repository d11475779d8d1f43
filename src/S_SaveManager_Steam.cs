/*
 * Save manager variant that writes version 3 files without a stats element and leaves old arcade
 * elements in place. Its SaveGameToXml follows the base sequence: empty or create the file,
 * reload, rebuild puzzle data from levelInfoList and isWorldCompleted, then save encrypted. Stats
 * still reach the file through the inherited SaveStat and SaveMultipleStats, which create the
 * stats element when it is missing.
 */
using UnityEngine;
using System.Xml;

public class S_SaveManager_Steam : S_SaveManager 
{
    /// <summary>
    /// Same steps as the base rewrite, except that no stats element is rebuilt from the stats
    /// manager.
    /// </summary>
    public override void SaveGameToXml()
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

            SaveFile();
        }//first file existance check

        // Reloads because SaveFile left ciphertext in xmlDoc.
        LoadFile();
        XmlElement xmlSave = xmlDoc.DocumentElement;
        XmlElement xmlVersionElement = xmlDoc.CreateElement("version");
        XmlAttribute xmlVersionAttribute = xmlDoc.CreateAttribute("versionNumber");
        // Files written by this variant carry version 3; the base writes 4.
        xmlVersionAttribute.Value = "3";
        xmlVersionElement.SetAttributeNode(xmlVersionAttribute);

        XmlElement xmlPuzzleElement = xmlDoc.CreateElement("puzzle");
        XmlElement levelInfo; XmlAttribute attributeWorldNumber, attributeLevelNumber, attributeAnimaCollected, attributeMice, attributeMaximumAmountOfAnima;
        // Attributes are added in the order LevelInfo(XmlNode) reads them by index.
        foreach (LevelInfo currentLevelInfo in levelInfoList)
        {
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
        for (int i = 0; i < isWorldCompleted.Length; i++)
            if (isWorldCompleted[i] == true)
            {
                XmlElement worldInfo = xmlDoc.CreateElement("world");
                XmlAttribute attributeNumber = xmlDoc.CreateAttribute("number");
                attributeNumber.Value = i.ToString();
                worldInfo.SetAttributeNode(attributeNumber);
                xmlPuzzleElement.AppendChild(worldInfo);
            }

        xmlSave.AppendChild(xmlPuzzleElement);
        xmlSave.AppendChild(xmlVersionElement);
        SaveFile();
    }
    // We do not want to reset stats
    // as they persist with each new patch
    // just player progress is deleted
    protected override bool ClearOldSaveFiles()
    {
        // Returning false keeps arcade elements in the file and makes Start skip its second load.
        return false;
    }
}
