/*
 * Holds the level being built in the editor in one scene-persistent singleton and turns it into
 * XML text. Insert and Remove methods edit two coordinate-keyed lists. One holds grid objects such
 * as bricks, stars, rats, reel and cheese; the other holds acid and water. A set of arcade brick
 * types and a list of puzzle brick quantities keyed by shape and type sit alongside them, and
 * setters hold the mode, lab number, width, mouse count and destroy count. GetXmlString walks all
 * of this state into one level document, which the Save methods write to disk, while the Load
 * methods only return a file's raw text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class S_MouseCraftEditor : S_Mono
{
    /// <summary>
    /// Shared instance set by the first Awake; it is the single holder of the editor's level state.
    /// </summary>
    public static S_MouseCraftEditor instance;
    private S_Brick_Manager.GameMode levelGameMode;
    private int miceNumber;
    private int destroyCount;
    private int width = 15;
    private int labNumber = 1;
    /// <summary>
    /// Grid objects matched by exact x and y; a cell can end up with more than one entry, as the
    /// Insert methods show.
    /// </summary>
    private List<LevelElementBase> levelElements = new List<LevelElementBase>();
    /// <summary>
    /// Liquids are kept apart so a cell can hold a liquid and a grid object at the same time.
    /// </summary>
    private List<LevelElementBase> liquidElements = new List<LevelElementBase>();
    /// <summary>
    /// Used as a set; AddArcadeBrickType skips duplicates.
    /// </summary>
    private List<int> arcadeBrickTypes = new List<int>();
    /// <summary>
    /// SetPuzzleBrick keeps at most one entry per shape and type pair.
    /// </summary>
    private List<PuzzleBrick> puzzleBricks = new List<PuzzleBrick>();

    private void Awake()
    {
        // The object survives scene loads. A copy that later scenes bring in finds instance
        // already set and destroys itself, so the level state built earlier stays in one place.
        DontDestroyOnLoad(base.gameObject);
        if (instance)
        {
            Destroy(base.gameObject);
        }
        else
        {
            instance = this;
            // Only the surviving instance starts from the default values.
            this.ClearAll();
        }
    }

    public void AddArcadeBrickType(int type)
    {
        if (!this.arcadeBrickTypes.Contains(type))
        {
            this.arcadeBrickTypes.Add(type);
        }
    }

    /// <summary>
    /// Resets every setting and all four lists to defaults (width 15, 3 mice, lab 0, no destroys).
    /// levelGameMode is not touched, so the mode outlives a clear.
    /// </summary>
    public void ClearAll()
    {
        this.labNumber = 0;
        this.width = 15;
        this.miceNumber = 3;
        this.destroyCount = 0;
        this.levelElements.Clear();
        this.liquidElements.Clear();
        this.arcadeBrickTypes.Clear();
        this.puzzleBricks.Clear();
    }

    /// <summary>
    /// Clears only the placed grid objects and liquids, keeping the settings, arcade types and
    /// puzzle bricks.
    /// </summary>
    public void ClearAllInEditor()
    {
        this.levelElements.Clear();
        this.liquidElements.Clear();
    }

    public void ClearLevelElements()
    {
        this.levelElements.Clear();
    }

    /// <summary>
    /// Runs the edit API in sequence. The two SetPuzzleBrick(2, 0, …) calls leave one entry with
    /// quantity 15. RemoveElementFromList(1, 0) drops the solid at (1, 0), while the solid at (0,
    /// 0) stays next to the acid in the liquid list.
    /// </summary>
    private void FillLevelElements()
    {
        this.InsertReelAtPosition(1, 1);
        this.InsertCheeseAtPosition(10, 10);
        this.InsertStarAtPosition(5, 5);
        this.InsertStarAtPosition(15, 15);
        this.InsertStarAtPosition(20, 20);
        this.InsertSolidElementAtPosition(0, 0);
        this.InsertSolidElementAtPosition(1, 0);
        this.InsertAcidElementAtPosition(0, 0);
        this.RemoveElementFromList(1, 0);
        this.AddArcadeBrickType(1);
        this.AddArcadeBrickType(2);
        this.AddArcadeBrickType(3);
        this.RemoveArcadeBrickType(2);
        this.SetPuzzleBrick(2, 0, 0x29a);
        this.SetPuzzleBrick(1, 1, 0xde);
        this.SetPuzzleBrick(2, 0, 15);
        this.RemovePuzzleBrick(1, 1);
    }

    /// <summary>
    /// Linear scan that returns the first match in insertion order, or null. When a cell has
    /// several entries, the later ones are never found by lookups or removals that go through here.
    /// </summary>
    private LevelElementBase GetElementAtPosition(int x, int y)
    {
        LevelElementBase result = null;
        foreach (LevelElementBase element in this.levelElements)
        {
            if ((element.x == x) && (element.y == y))
            {
                result = element;
                break;
            }
        }
        return result;
    }

    private LevelElementBase GetLiquidElementAtPosition(int x, int y)
    {
        LevelElementBase result = null;
        foreach (LevelElementBase element in this.liquidElements)
        {
            if ((element.x == x) && (element.y == y))
            {
                result = element;
                break;
            }
        }
        return result;
    }

    public int GetNumberOfArcadeBrickTypes()
    {
        return this.arcadeBrickTypes.Count;
    }

    public int GetNumberOfMice()
    {
        return this.miceNumber;
    }

    /// <summary>
    /// Argument order is shape then type, the same as the PuzzleBrick constructor.
    /// </summary>
    private PuzzleBrick GetPuzzleBrick(int shape, int type)
    {
        PuzzleBrick result = null;
        foreach (PuzzleBrick candidate in this.puzzleBricks)
        {
            if ((candidate.type == type) && (candidate.shape == shape))
            {
                result = candidate;
                break;
            }
        }
        return result;
    }

    private string GetWidthXml()
    {
        return ("<width value=\"" + this.width + "\" />\n");
    }

    public int GetDestroyTimes()
    {
        return this.destroyCount;
    }

    /// <summary>
    /// The document is built by string concatenation. Grid objects are bucketed into per-kind
    /// sections by exact runtime type. Reel and cheese are assigned rather than appended, so only
    /// the last one in the list is written. The arcade and puzzle sections are both always emitted;
    /// the mode appears only as the level tag's attribute.
    /// </summary>
    public string GetXmlString()
    {
        string levelXml = string.Empty;
        if (this.levelGameMode == S_Brick_Manager.GameMode.Arcade)
        {
            levelXml = levelXml + "<level mode=\"arcade\" labnumber=\"" + this.labNumber.ToString() + "\">\n";
        }
        else if (this.levelGameMode == S_Brick_Manager.GameMode.Puzzle)
        {
            levelXml = levelXml + "<level mode=\"puzzle\" labnumber=\"" + this.labNumber.ToString() + "\">\n";
        }
        string elementsXml = "<levelElements>\n";
        string widthXml = this.GetWidthXml();
        string reelXml = string.Empty;
        string cheeseXml = string.Empty;
        string miceXml = this.GetMiceNumberXml();
        string destroyCountXml = this.GetDestroyCountXml();
        string solidXml = "<solidElements>\n";
        string acidXml = "<acidElements>\n";
        string waterXml = "<waterElements>\n";
        string bricksXml = "<bricks>\n";
        string starsXml = "<stars>\n";
        string destroysXml = "<destroys>\n";
        string ratsXml = "<rats>\n";
        string arcadeXml = "\t<arcade>\n";
        string brickTypesXml = "\t\t<brickTypes>\n";
        string puzzleXml = "\t<puzzle>\n";
        string puzzleBricksXml = "\t\t<puzzleBricks>\n";
        // The destroy count is written inside the puzzle section, not with the level elements.
        puzzleXml = puzzleXml + "\t\t" + destroyCountXml;
        foreach (LevelElementBase element in this.levelElements)
        {
            // GetType().Equals matches the exact class only, so a subclass of any of these kinds
            // would not be written to any section.
            if (element.GetType().Equals(typeof(SolidElement)))
            {
                solidXml = solidXml + "\t\t\t" + element.GetXml();
                solidXml = solidXml + "\n";
            }
            else if (element.GetType().Equals(typeof(Cheese)))
            {
                cheeseXml = element.GetXml();
                cheeseXml = cheeseXml + "\n";
            }
            else if (element.GetType().Equals(typeof(Reel)))
            {
                reelXml = element.GetXml();
                reelXml = reelXml + "\n";
            }
            else if (element.GetType().Equals(typeof(Star)))
            {
                starsXml = starsXml + "\t\t\t" + element.GetXml();
                starsXml = starsXml + "\n";
            }
            else if (element.GetType().Equals(typeof(DestroyCollectible)))
            {
                destroysXml = destroysXml + "\t\t\t" + element.GetXml();
                destroysXml = destroysXml + "\n";
            }
            else if (element.GetType().Equals(typeof(Rat)))
            {
                ratsXml = ratsXml + "\t\t\t" + element.GetXml();
                ratsXml = ratsXml + "\n";
            }
            else if (element.GetType().Equals(typeof(Brick)))
            {
                bricksXml = bricksXml + "\t\t\t" + element.GetXml();
                bricksXml = bricksXml + "\n";
            }
        }
        // For example, acid at (0, 0) becomes <acidElement x="0" y="0"/> inside acidElements.
        foreach (LevelElementBase liquidElement in this.liquidElements)
        {
            if (liquidElement.GetType().Equals(typeof(AcidElement)))
            {
                acidXml = acidXml + "\t\t\t" + liquidElement.GetXml();
                acidXml = acidXml + "\n";
            }
            else if (liquidElement.GetType().Equals(typeof(WaterElement)))
            {
                waterXml = waterXml + "\t\t\t" + liquidElement.GetXml();
                waterXml = waterXml + "\n";
            }
        }
        solidXml = solidXml + "\t\t</solidElements>\n";
        acidXml = acidXml + "\t\t</acidElements>\n";
        waterXml = waterXml + "\t\t</waterElements>\n";
        bricksXml = bricksXml + "\t\t</bricks>\n";
        starsXml = starsXml + "\t\t</stars>\n";
        destroysXml = destroysXml + "\t\t</destroys>\n";
        ratsXml = ratsXml + "\t\t</rats>\n";
        // The order of sections is fixed here and does not follow list order. When no reel or
        // cheese was placed, its line holds only the leading tabs.
        elementsXml = elementsXml + "\t\t" + widthXml;
        elementsXml = elementsXml + "\t\t" + reelXml;
        elementsXml = elementsXml + "\t\t" + cheeseXml;
        elementsXml = elementsXml + "\t\t" + miceXml;
        elementsXml = elementsXml + "\t\t" + starsXml;
        elementsXml = elementsXml + "\t\t" + destroysXml;
        elementsXml = elementsXml + "\t\t" + ratsXml;
        elementsXml = elementsXml + "\t\t" + solidXml;
        elementsXml = elementsXml + "\t\t" + acidXml;
        elementsXml = elementsXml + "\t\t" + waterXml;
        elementsXml = elementsXml + "\t\t" + bricksXml;
        elementsXml = elementsXml + "\t</levelElements>\n";
        levelXml = levelXml + "\t\t" + elementsXml;
        // Brick types are written in insertion order; for example, types 1 and 3 give two
        // brickType lines.
        foreach (int brickType in this.arcadeBrickTypes)
        {
            brickTypesXml = brickTypesXml + "\t\t\t" + this.GetBrickTypeXml(brickType);
            brickTypesXml = brickTypesXml + "\n";
        }
        foreach (PuzzleBrick puzzleBrick in this.puzzleBricks)
        {
            puzzleBricksXml = puzzleBricksXml + "\t\t\t" + puzzleBrick.GetXml();
            puzzleBricksXml = puzzleBricksXml + "\n";
        }
        brickTypesXml = brickTypesXml + "\t\t</brickTypes>\n";
        arcadeXml = arcadeXml + brickTypesXml;
        arcadeXml = arcadeXml + "\t</arcade>\n";
        puzzleBricksXml = puzzleBricksXml + "\t\t</puzzleBricks>\n";
        puzzleXml = puzzleXml + puzzleBricksXml;
        puzzleXml = puzzleXml + "\t</puzzle>\n";
        levelXml = levelXml + arcadeXml;
        levelXml = levelXml + puzzleXml;
        return (levelXml + "</level>");
    }

    private string GetMiceNumberXml()
    {
        return ("<mice number=\"" + this.miceNumber + "\"/>\n");
    }

    private string GetBrickTypeXml(int brickType)
    {
        return ("<brickType value=\"" + brickType + "\"/>");
    }

    private string GetDestroyCountXml()
    {
        return ("<destroyTimes value=\"" + this.destroyCount + "\"/>\n");
    }

    /// <summary>
    /// Replaces any liquid already at the cell, so acid and water never share one; levelElements is
    /// not touched.
    /// </summary>
    public void InsertAcidElementAtPosition(int x, int y)
    {
        LevelElementBase liquidElementAtPosition = this.GetLiquidElementAtPosition(x, y);
        if (liquidElementAtPosition != null)
        {
            this.RemoveLiquidElementFromList(x, y);
        }
        this.liquidElements.Add(new AcidElement(x, y));
    }

    /// <summary>
    /// Removes the first grid object at the cell before adding the brick. RemoveElementFromList
    /// refuses reel and cheese, so over those the brick is added alongside them.
    /// </summary>
    public void InsertBrickElementAtPosition(int x, int y, int shape, int type, int rotation)
    {
        LevelElementBase elementAtPosition = this.GetElementAtPosition(x, y);
        if (elementAtPosition != null)
        {
            this.RemoveElementFromList(x, y);
        }
        this.levelElements.Add(new Brick(x, y, shape, type, rotation));
    }

    /// <summary>
    /// Adds without removing anything at the cell. Placing cheese twice leaves two entries, and
    /// GetXmlString writes only the later one.
    /// </summary>
    public void InsertCheeseAtPosition(int x, int y)
    {
        this.GetElementAtPosition(x, y);
        this.levelElements.Add(new Cheese(x, y));
    }

    /// <summary>
    /// An existing entry is replaced only if it is not a brick or solid. Over a brick or solid, the
    /// collectible is added next to it, so that cell then holds two entries.
    /// </summary>
    public void InsertDestroyAtPosition(int x, int y)
    {
        LevelElementBase elementAtPosition = this.GetElementAtPosition(x, y);
        if (((elementAtPosition != null) && !elementAtPosition.GetType().Equals(typeof(Brick))) && (!elementAtPosition.GetType().Equals(typeof(AcidElement)) && !elementAtPosition.GetType().Equals(typeof(WaterElement))) && !elementAtPosition.GetType().Equals(typeof(SolidElement)))
        {
            this.RemoveElementFromList(x, y);
        }
        this.levelElements.Add(new DestroyCollectible(x, y));
    }

    /// <summary>
    /// Same replace rule as InsertBrickElementAtPosition.
    /// </summary>
    public void InsertRatAtPosition(int x, int y)
    {
        LevelElementBase elementAtPosition = this.GetElementAtPosition(x, y);
        if (elementAtPosition != null)
        {
            this.RemoveElementFromList(x, y);
        }
        this.levelElements.Add(new Rat(x, y));
    }

    /// <summary>
    /// Like InsertCheeseAtPosition, this adds without removing; only the last reel in the list is
    /// written out.
    /// </summary>
    public void InsertReelAtPosition(int x, int y)
    {
        this.GetElementAtPosition(x, y);
        this.levelElements.Add(new Reel(x, y));
    }

    public void InsertSolidElementAtPosition(int x, int y)
    {
        LevelElementBase elementAtPosition = this.GetElementAtPosition(x, y);
        if (elementAtPosition != null)
        {
            this.RemoveElementFromList(x, y);
        }
        this.levelElements.Add(new SolidElement(x, y));
    }

    /// <summary>
    /// Same rule as InsertDestroyAtPosition: a star placed on a brick or solid cell leaves both
    /// entries in the list.
    /// </summary>
    public void InsertStarAtPosition(int x, int y)
    {
        LevelElementBase elementAtPosition = this.GetElementAtPosition(x, y);
        if (((elementAtPosition != null) && !elementAtPosition.GetType().Equals(typeof(Brick))) && (!elementAtPosition.GetType().Equals(typeof(AcidElement)) && !elementAtPosition.GetType().Equals(typeof(WaterElement))) && !elementAtPosition.GetType().Equals(typeof(SolidElement)))
        {
            this.RemoveElementFromList(x, y);
        }
        this.levelElements.Add(new Star(x, y));
    }

    public void InsertWaterElementAtPosition(int x, int y)
    {
        LevelElementBase liquidElementAtPosition = this.GetLiquidElementAtPosition(x, y);
        if (liquidElementAtPosition != null)
        {
            this.RemoveLiquidElementFromList(x, y);
        }
        this.liquidElements.Add(new WaterElement(x, y));
    }

    /// <summary>
    /// Reads "level_&lt;name&gt;.mcl" from the editor folder and returns its whole text. A missing
    /// file logs an error and returns an empty string.
    /// </summary>
    public string LoadLevel(string levelName)
    {
        string content = string.Empty;
        string path = S_Settings.Instance.GetLevelEditorPath();
        path = Path.Combine(path, "level_" + levelName + ".mcl");
        if (File.Exists(path))
        {
            using (StreamReader reader = File.OpenText(path))
            {
                content = reader.ReadToEnd();
                reader.Close();
            }
            return content;
        }
        Debug.LogError("Level with this name doesn't exist! : " + levelName);
        return content;
    }

    /// <summary>
    /// A missing file returns an empty string without logging, so the caller sees the same result
    /// as for an empty file.
    /// </summary>
    public string LoadLevelFromPath(string path)
    {
        string content = string.Empty;
        if (File.Exists(path))
        {
            using (StreamReader reader = File.OpenText(path))
            {
                content = reader.ReadToEnd();
                reader.Close();
            }
        }
        return content;
    }

    public void RemoveArcadeBrickType(int type)
    {
        if (this.arcadeBrickTypes.Contains(type))
        {
            this.arcadeBrickTypes.Remove(type);
        }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift the entries still to be visited.
    /// </summary>
    public void RemoveBricks()
    {
        for (int i = this.levelElements.Count - 1; i >= 0; i--)
        {
            LevelElementBase element = this.levelElements[i];
            if (element.GetType().Equals(typeof(Brick)))
            {
                this.levelElements.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Only the first entry at the cell is considered, and only from levelElements; reel and cheese
    /// are left in place.
    /// </summary>
    public void RemoveElementFromList(int x, int y)
    {
        LevelElementBase elementAtPosition = this.GetElementAtPosition(x, y);
        if (elementAtPosition != null)
        {
            if (elementAtPosition.GetType().Equals(typeof(Reel)) || elementAtPosition.GetType().Equals(typeof(Cheese)))
            {
                return;
            }
            this.levelElements.Remove(elementAtPosition);
        }
    }

    public void RemoveLiquidElementFromList(int x, int y)
    {
        LevelElementBase liquidElementAtPosition = this.GetLiquidElementAtPosition(x, y);
        if (liquidElementAtPosition != null)
        {
            this.liquidElements.Remove(liquidElementAtPosition);
        }
    }

    /// <summary>
    /// Does nothing when no entry matches the shape and type.
    /// </summary>
    public void RemovePuzzleBrick(int shape, int type)
    {
        PuzzleBrick puzzleBrick = this.GetPuzzleBrick(shape, type);
        if (puzzleBrick != null)
        {
            this.puzzleBricks.Remove(puzzleBrick);
        }
    }

    /// <summary>
    /// Writes under persistentDataPath, the folder ShowAllLevels lists. Any existing file is
    /// deleted and recreated with the current GetXmlString output.
    /// </summary>
    public void SaveLevel(string levelName)
    {
        string path = Application.persistentDataPath + "/level_" + levelName + ".xml";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        using (StreamWriter writer = File.CreateText(path))
        {
            writer.Write(this.GetXmlString());
            writer.Close();
        }
    }

    /// <summary>
    /// Same as SaveLevel, but writes .xml into the editor folder, the same folder where LoadLevel
    /// looks for .mcl files.
    /// </summary>
    public void SaveLevelToMyDocuments(string levelName)
    {
        string path = Path.Combine(S_Settings.Instance.GetLevelEditorPath(), "level_" + levelName + ".xml");
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        using (StreamWriter writer = File.CreateText(path))
        {
            writer.Write(this.GetXmlString());
            writer.Close();
        }
    }

    /// <summary>
    /// Hands the XML and the image to S_MclFileCreator.SaveLevelData. Before that, a plain .xml of
    /// the same name is deleted, except when running inside the Unity editor.
    /// </summary>
    public void SaveLevelToMyDocuments(string levelName, Texture2D levelImage)
    {
        string path = Path.Combine(S_Settings.Instance.GetLevelEditorPath(), "level_" + levelName + ".xml");
        if (File.Exists(path) && !Application.isEditor)
        {
            File.Delete(path);
        }
        S_MclFileCreator.SaveLevelData(this.GetXmlString(), levelImage, levelName);
    }

    /// <summary>
    /// Uses immediate-mode GUILayout, so it only works during OnGUI. The "level_" check runs on the
    /// full path, not just the file name.
    /// </summary>
    private void ShowAllLevels()
    {
        GUILayout.BeginHorizontal(new GUILayoutOption[0]);
        GUILayout.BeginVertical(new GUILayoutOption[0]);
        string[] files = Directory.GetFiles(Application.persistentDataPath, "*.xml");
        foreach (string file in files)
        {
            if (file.Contains("level_"))
            {
                GUILayout.Button(file, new GUILayoutOption[0]);
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }

    public void SetDestroyTimes(int destroyTimes)
    {
        this.destroyCount = destroyTimes;
    }

    public void SetGameMode(S_Brick_Manager.GameMode gameMode)
    {
        this.levelGameMode = gameMode;
    }

    public void SetLabNumber(int newLabNumber)
    {
        this.labNumber = newLabNumber;
    }

    public void SetLevelWidth(int width)
    {
        this.width = width;
    }

    public void SetNumberOfMice(int miceNumber)
    {
        this.miceNumber = miceNumber;
    }

    /// <summary>
    /// Upsert keyed by shape and type: (2, 0, …) followed by (2, 0, 15) leaves a single entry with
    /// quantity 15.
    /// </summary>
    public void SetPuzzleBrick(int shape, int type, int quantity)
    {
        PuzzleBrick puzzleBrick = this.GetPuzzleBrick(shape, type);
        if (puzzleBrick == null)
        {
            this.puzzleBricks.Add(new PuzzleBrick(shape, type, quantity));
        }
        else
        {
            puzzleBrick.quantity = quantity;
        }
    }

    /// <summary>
    /// The position-only kinds differ only in the tag name their GetXml writes.
    /// </summary>
    public class Reel : S_MouseCraftEditor.LevelElementBase
    {
        public Reel(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<reel";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    public class Cheese : LevelElementBase
    {
        public Cheese(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<cheese";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    public class Star : LevelElementBase
    {
        public Star(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<star";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    public class DestroyCollectible : LevelElementBase
    {
        public DestroyCollectible(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<destroy";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    public class Rat : LevelElementBase
    {
        public Rat(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<rat";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    /// <summary>
    /// The only grid element with extra data; Brick(2, 3, 1, 0, 90) gives &lt;brick x="2" y="3"
    /// shape="1" type="0" rotation="90"/&gt;.
    /// </summary>
    public class Brick : S_MouseCraftEditor.LevelElementBase
    {
        public int shape;
        public int type;
        public int rotation;

        public Brick(int x, int y, int shape, int type, int rotation)
        {
            this.x = x;
            this.y = y;
            this.shape = shape;
            this.type = type;
            this.rotation = rotation;
        }

        public override string GetXml()
        {
            string xml = "<brick";
            xml = xml + " x=\"" + this.x + "\"";
            xml = xml + " y=\"" + this.y + "\"";
            xml = xml + " shape=\"" + this.shape + "\"";
            xml = xml + " type=\"" + this.type + "\"";
            xml = xml + " rotation=\"" + this.rotation + "\"/>";
            return xml;
        }
    }

    public class SolidElement : LevelElementBase
    {
        public SolidElement(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<solidElement";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    public class AcidElement : LevelElementBase
    {
        public AcidElement(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<acidElement";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    public class WaterElement : LevelElementBase
    {
        public WaterElement(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string GetXml()
        {
            string xml = "<waterElement";
            xml = xml + " x=\"" + this.x + "\"";
            return (xml + " y=\"" + this.y + "\"/>");
        }
    }

    /// <summary>
    /// Has no position and lives in its own list; for example, it serializes as &lt;puzzleBrick
    /// shape="2" type="0" quantity="15" /&gt;.
    /// </summary>
    public class PuzzleBrick
    {
        public int shape;
        public int type;
        public int quantity;

        public PuzzleBrick(int shape, int type, int quantity)
        {
            this.shape = shape;
            this.type = type;
            this.quantity = quantity;
        }

        public string GetXml()
        {
            return ("<puzzleBrick shape=\"" + this.shape + "\" type=\"" + this.type + "\" quantity=\"" + this.quantity + "\" />");
        }
    }

    private enum LevelElementType
    {
        EMPTY,
        STATIC,
        BRICK,
        BOMB,
        ANIMA,
        RAT
    }

    /// <summary>
    /// Base for every grid and liquid element. Subclasses override GetXml with their own tag, and
    /// ToString returns that same XML.
    /// </summary>
    public class LevelElementBase
    {
        public int x;
        public int y;

        public virtual string GetXml()
        {
            return "I am error";
        }

        public override string ToString()
        {
            return this.GetXml();
        }
    }
}
