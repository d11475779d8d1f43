/*
 * Loads a table of localized strings and a list of tips for every entry of languageKeys from a
 * single XML TextAsset, and answers lookups either by language key or by the current language
 * index. One instance survives scene loads and is reached through the static instance field.
 * Callers pick the active language with SetLanguageByKey or SetLanguageByIndex and then read
 * strings and tips for it. Font size multipliers are looked up by element key together with the
 * current language code.
 */
using UnityEngine;
using System.Xml; // XML gem
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Multiplier for one key in one language; GetFontModificator returns it when both the key and the
/// current code match.
/// </summary>
[System.Serializable]
public class FontModificator
{
    public string key = string.Empty;
    public string languageCode = string.Empty;
    public float modificator = 1.0f;

    public FontModificator(string _key, string _languageCode, float _modificator)
    {
        key = _key;
        languageCode = _languageCode;
        modificator = _modificator;
    }
}


[System.Serializable]
public class S_Locals : S_Mono
{
    public static S_Locals instance;

    public TextAsset localsFile;

    /// <summary>
    /// Index shared by languageKeys, languageNames and langaugeFontModificator, so these arrays
    /// must line up.
    /// </summary>
    public int currentLanguage;
    public string[] languageKeys;
    public string[] languageNames;

    public float[] langaugeFontModificator;
    public float[] langaugeTutorialScreenModificator;

    [SerializeField]
    [HideInInspector]
    public List<FontModificator> fontAdjustments;

    /// <summary>
    /// Maps each language key to a Hashtable of string key to text; p_tips maps the same key to a
    /// List&lt;string&gt;.
    /// </summary>
    public Hashtable p_languages = new Hashtable();
    public Hashtable p_tips = new Hashtable();

    // Use this for initialization
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        // The duplicate object is destroyed, so only the first instance loads the XML.
        if (instance)
            Destroy(this.gameObject);
        else
        {
            instance = this;
            LoadLanguagesFromXml();
        }
    }

    void ShowTips() {
        List<string> polishTips = p_tips["pl"] as List<string>;
        foreach (string str in polishTips)
            print(str);
        List<string> engTips = p_tips["eng"] as List<string>;
        foreach (string str in engTips)
            print(str);
    }

    void LoadLanguagesFromXml() {
        foreach (string key in languageKeys) {
            p_languages.Add(key, LoadLanguageFromXml(key));
            p_tips.Add(key, LoadTipsFromXml(key));
        }
    }

    /// <summary>
    /// Parses the whole file again for each language. A lang element matches on its first
    /// attribute; each of its children with no children of its own and with attributes adds key =
    /// first attribute and text = second. A key repeated within one language makes Hashtable.Add
    /// throw.
    /// </summary>
    Hashtable LoadLanguageFromXml(string languageKey) {

        Hashtable tempHash = new Hashtable();

        XmlDocument xml = new XmlDocument();
        // With no resolver, external references in the XML are not fetched.
        xml.XmlResolver = null;
        xml.LoadXml(localsFile.text);

        XmlNodeList list = xml.GetElementsByTagName("lang");

        foreach (XmlNode elem in list) {
            if (elem.Attributes[0].Value.Equals(languageKey)) { // if language is correct
                foreach (XmlNode node in elem.ChildNodes) {
                    if (!node.HasChildNodes) {
                        if (node.Attributes != null) {
                            tempHash.Add(node.Attributes[0].Value, node.Attributes[1].Value);
                        }
                    }
                }
            }
        }

        return tempHash;
    }

    List<string> LoadTipsFromXml(string languageKey) {

        List<string> tempList = new List<string>();

        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.LoadXml(localsFile.text);

        XmlNodeList list = xml.GetElementsByTagName("tip");

        foreach (XmlNode elem in list) {
            // A tip belongs to the language whose element sits two levels above it; the tip text
            // is its first attribute.
            if (elem.ParentNode.ParentNode.Attributes[0].Value.Equals(languageKey)) { // if language is correct
                tempList.Add(elem.Attributes[0].Value);
            }
        }

        return tempList;
    }

    void ShowHashTable(Hashtable hash) {
        foreach (string key in hash.Keys)
            print(string.Format("{0}: {1}", key, hash[key]));
    }

    void ShowLanguagesTable() {
        
        foreach (string key in p_languages.Keys) {
            print(key.ToUpper());
            Hashtable temp = p_languages[key] as Hashtable;
            foreach (string tempKey in temp.Keys) {
                print(string.Format("{0}: {1}", tempKey, temp[tempKey]));
            }
        }
    }

    /// <summary>
    /// The Hashtable indexer gives null for a missing key, which is turned into the fixed fallback
    /// text.
    /// </summary>
    public string GetLocalString(string languageKey, string stringKey) {

        Hashtable tempHash = p_languages[languageKey] as Hashtable;

        if (tempHash[stringKey] != null)
            return tempHash[stringKey].ToString();

        // no string in table -> debug
        return "I am error!";
    }

    public bool IsStringAvailableInCurrentLanguage(string stringKey)
    {
        return IsStringAvailable(languageKeys[currentLanguage], stringKey);
    }

    public bool IsStringAvailable(string languageKey, string stringKey)
    {
        Hashtable tempHash = p_languages[languageKey] as Hashtable;

        if (tempHash[stringKey] != null)
            return true;

        // no string in table -> debug
        return false;
    }

    public string GetLocalTip(string languageKey) {
        List<string> tempList = p_tips[languageKey] as List<string>;
        // The integer Random.Range excludes its maximum, so the index stays within the list; the
        // language needs at least one tip.
        return tempList[Random.Range(0, tempList.Count)];
    }

    public void SetLanguageByIndex(int languageIndex) {
        currentLanguage = languageIndex;
    }

    /// <summary>
    /// An unknown key leaves currentLanguage unchanged.
    /// </summary>
    public void SetLanguageByKey(string languageKey) {
        for (int i = 0; i < languageKeys.Length; i++) {
            if (languageKey == languageKeys[i]) {
                SetLanguageByIndex(i);
            }
        }
    }

    public string GetCurrentLanguageString(string key) {
        return GetLocalString(languageKeys[currentLanguage], key);
    }

    public string GetCurrentLanguageTip() {
        return GetLocalTip(languageKeys[currentLanguage]);
    }

    public string GetCurrentLanguageCode() {
        return languageKeys[currentLanguage];
    }

    public string GetKeyByIndex(int index) {
        return languageKeys[index];
    }

    /// <summary>
    /// Returns 0, the first language, when the key is not found.
    /// </summary>
    public int GetIndexByKey(string key) {       

        for (int i = 0; i < languageKeys.Length; i++)
        {
            if (languageKeys[i] == key)
            {
                return i;
            }
        }
        return 0;
    }

    public bool IsThereLanguageOfKey(string keyToCheck)
    {
        foreach (string key in languageKeys)
        {
            if (key == keyToCheck)
            {
                return true;
            }
        }

        return false;
    }

    public float GetCurrentLanguageFontModificator()
    {
        return langaugeFontModificator[currentLanguage];
    }

    /// <summary>
    /// Compares the key joined to the current language code; 1.0, meaning no adjustment, is
    /// returned when nothing matches.
    /// </summary>
    public float GetFontModificator(string key)
    {
        foreach (FontModificator mod in fontAdjustments)
        {
            if ((key + GetCurrentLanguageCode()).Equals((mod.key + mod.languageCode))) {
                return mod.modificator;
            }
        }
        return 1.0f;
    }
}
