/*
 * Drives a launcher options screen where the player steps left and right through language,
 * resolution, screen mode, quality level, vSync, anti-aliasing, texture limit and effects. Each
 * setting shows its value on a TextMesh beside a pair of arrow buttons, and the arrow that would
 * step past either end of the range is hidden. SetSettings or SetDefaultSettings must fill the
 * selected values before Init builds the labels, because every Init step reads those fields.
 * Quality level 3 is the level where vSync, anti-aliasing and texture limit come from this
 * component's fields, and changing any of them directly switches to it. Launch applies the choices
 * to Unity and S_Settings, saves them through settingsScript and loads the logo scene.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One instance is kept in the static Instance field; Awake destroys this component on any later
/// copy.
/// </summary>
public class S_Loader : MonoBehaviour {

    #region language data
    public TextMesh languageNameTextMesh;
    public TextMesh languageTitleTextMesh;
    public GameObject languageLeftButton;
    public GameObject languageRightButton;
    /// <summary>
    /// Key handed to S_Locals; set by SetSettings or SetDefaultSettings and must be set before
    /// InitLanguageList compares it.
    /// </summary>
    private string selectedLanguageKey;
    /// <summary>
    /// Position of selectedLanguageKey in S_Locals.languageKeys, used to decide which language
    /// arrows are shown.
    /// </summary>
    private int selectedLanguageIndex;
    #endregion

    /// <summary>
    /// Resolutions the player can step through, filled in Awake; the last entry serves as the
    /// default and as the result of GetHighestSupportedResolution.
    /// </summary>
    Resolution[] supportedResolutions;
    #region resolution data
    public TextMesh resolutionRatioTextMesh;
    public TextMesh resolutionTitleTextMesh;
    public GameObject resolutionLeftButton;
    public GameObject resolutionRightButton;
    /// <summary>
    /// Starts at -100 x -100 so SetSettings can tell afterwards whether any supported resolution
    /// matched.
    /// </summary>
    private Resolution selectedResolution;
    /// <summary>
    /// Index into supportedResolutions; the arrow buttons keep it inside 0 to Length - 1.
    /// </summary>
    private int resolutionIndex;
    #endregion

    #region screen data
    public TextMesh screenModeTextMesh;
    public TextMesh screenTitleTextMesh;
    public GameObject screenLeftButton;
    public GameObject screenRightButton;
    /// <summary>
    /// True means fullscreen, reached with the left arrow; false means windowed, reached with the
    /// right arrow.
    /// </summary>
    private bool fullscreen;
    /// <summary>
    /// The value label keys are stored so SetLabels can re-read each value text in a newly chosen
    /// language.
    /// </summary>
    private string screenModeKey;
    #endregion

    #region quality data
    public TextMesh qualityModeTextMesh;
    public TextMesh qualityTitleTextMesh;
    public GameObject qualityLeftButton;
    public GameObject qualityRightButton;
    /// <summary>
    /// Quality level index passed to QualitySettings; at 3 the vSync, anti-aliasing and texture
    /// values come from the fields below instead of from the level.
    /// </summary>
    private int qualitySetting;
    private string qualityModeKey;
    #endregion

    #region vSync data
    public TextMesh vSyncModeTextMesh;
    public TextMesh vSyncTitleTextMesh;
    public GameObject vSyncLeftButton;
    public GameObject vSyncRightButton;
    /// <summary>
    /// Stepped between 0 and 2 by the buttons.
    /// </summary>
    private int vSyncCount;
    private string vSyncModeKey;
    #endregion

    #region anti-aliasing data
    public TextMesh antiAliasingModeTextMesh;
    public TextMesh antiAliasingTitleTextMesh;
    public GameObject antiAliasingLeftButton;
    public GameObject antiAliasingRightButton;
    /// <summary>
    /// Multisample count stepped through 0, 2, 4 and 8.
    /// </summary>
    private int antiAliasing;
    private string antiAliasingModeKey;
    #endregion

    #region texture data
    public TextMesh textureResTextMesh;
    public TextMesh textureResTitleTextMesh;
    public GameObject texturesLeftButton;
    public GameObject texturesRightButton;
    /// <summary>
    /// Value for QualitySettings.masterTextureLimit, kept between 0 and 3 by the buttons.
    /// </summary>
    private int texturesLevel;
    private string texturesModeKey;
    #endregion

    #region effects data
    public TextMesh effectsTextMesh;
    public TextMesh effectsTitleTextMesh;
    public GameObject effectsLeftButton;
    public GameObject effectsRightButton;
    private string effectsModeKey;
    #endregion

    // singleton
    private static S_Loader Instance = null;

    [SerializeField]
    private S_Settings settingsScript;

    /// <summary>
    /// Set by the first Launch call so that later calls do nothing.
    /// </summary>
    private bool launching = false;
    
    #region Init & reset
    private void Awake()
    {
        // The first S_Loader to wake becomes Instance; later copies have this component destroyed.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        // Outside the editor the list comes from the display; in the editor a fixed list of five
        // is used instead, so 1920 x 1080, its last entry, becomes the default there.
        if (!Application.isEditor)
        {
            supportedResolutions = Screen.resolutions;
        }
        else
        {
            supportedResolutions = new Resolution[5];
            supportedResolutions[0] = new Resolution(); // 800 x 600
            supportedResolutions[0].width = 800;
            supportedResolutions[0].height = 600;
            supportedResolutions[1] = new Resolution(); // 1024 x 768
            supportedResolutions[1].width = 1024;
            supportedResolutions[1].height = 768;
            supportedResolutions[2] = new Resolution(); // 1280 x 720
            supportedResolutions[2].width = 1280;
            supportedResolutions[2].height = 720;
            supportedResolutions[3] = new Resolution(); // 1600 x 1200
            supportedResolutions[3].width = 1600;
            supportedResolutions[3].height = 1200;
            supportedResolutions[4] = new Resolution(); // 1920 x 1080
            supportedResolutions[4].width = 1920;
            supportedResolutions[4].height = 1080;
        }

        // The negative size matches no entry in the list and is tested with width < 0 in
        // SetSettings after its search.
        selectedResolution = new Resolution();
        selectedResolution.width = -100;
        selectedResolution.height = -100;
    }

    void Start()
    {
        // Sound effect volume is taken from the S_Settings reference assigned in the inspector.
        audio.volume = settingsScript.GetSfxVolume();
    }
    #endregion

    #region Launch logic
    /// <summary>
    /// Language, quality level and resolution are applied before S_GUIManager is initialised and
    /// S_Settings updated. At level 3 the save also stores anti-aliasing, vSync and texture limit
    /// read back from QualitySettings, which the level 3 handlers have already written there; other
    /// levels save only language, quality, screen mode and resolution.
    /// </summary>
    private void LaunchCoroutine()
    {
        S_Locals.instance.SetLanguageByKey(selectedLanguageKey);

        QualitySettings.SetQualityLevel(qualitySetting, true);
        Screen.SetResolution(selectedResolution.width, selectedResolution.height, fullscreen);
        S_GUIManager.instance().Init();
        S_Settings.Instance.SetResolution(new Vector2(selectedResolution.width, selectedResolution.height));
        S_Settings.Instance.SetFullScreen(fullscreen);

        // save settings to XML
        if (qualitySetting == 3)
            settingsScript.SaveCustomSettingsToXMLFile(selectedLanguageKey, qualitySetting.ToString(), fullscreen.ToString(), selectedResolution.width.ToString(), selectedResolution.height.ToString(), QualitySettings.antiAliasing.ToString(), QualitySettings.vSyncCount.ToString(), QualitySettings.masterTextureLimit.ToString());
        else
            settingsScript.SaveSettingsToXMLFile(selectedLanguageKey, qualitySetting.ToString(), fullscreen.ToString(), selectedResolution.width.ToString(), selectedResolution.height.ToString());

        // Hides every renderer under this object so the options screen is no longer drawn while
        // the logo scene loads.
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = false;
        }
        Application.LoadLevel("logo");
    }

    private void Launch()
    {
        // Guards against repeated clicks: launching is only ever set to true in this class, so
        // LaunchCoroutine runs at most once.
        if (!launching)
        {
            launching = true;
            LaunchCoroutine();
        }
    }
    #endregion

    #region Ping for aiv available
    /// <summary>
    /// Waits for the request to complete, then records in S_Settings whether it ended without an
    /// error; a null or empty error string counts as a connection.
    /// </summary>
    IEnumerator CheckIfInternetAvailable()
    {
        WWW pingWWW = new WWW("https://www.google.com/");
 
        // wait until the request has finished
        yield return pingWWW;
 
        if(string.IsNullOrEmpty(pingWWW.error))
        {
            S_Settings.Instance.internetConnectionAvailable = true;
        }
        else
        { 
            S_Settings.Instance.internetConnectionAvailable = false;
        }
    }
    #endregion

    #region Screen initiation
    /// <summary>
    /// Language comes first so the labels it refreshes are in the chosen language before each later
    /// step writes its value text. The final InitVSync, InitAA and InitTextures calls pass true, so
    /// those fields are reloaded from QualitySettings after InitQualityList has set the level.
    /// </summary>
    public void Init()
    {
        InitLanguageList();
        InitResolutionList();
        InitScreenModeList();
        InitQualityList();
        InitVSync(true);
        InitAA(true);
        InitTextures(true);
        InitEffectsList();
    }
    #endregion

    #region Language logic
    /// <summary>
    /// Calls SetLocalizedText(null) on every S_GUI_TextMeshElement in the scene, then, when asked,
    /// rewrites the value labels from their stored keys in the current language. InitLanguageList
    /// passes false because the other Init steps write those values right after it; the language
    /// arrows pass true. The resolution and language name labels are not keyed and are left as they
    /// are.
    /// </summary>
    public void SetLabels(bool setValueLabels)
    {
        S_Locals _local = S_Locals.instance;

        S_GUI_TextMeshElement[] tempArray = FindObjectsOfType<S_GUI_TextMeshElement>();
        foreach (S_GUI_TextMeshElement textElement in tempArray)
        {
            textElement.SetLocalizedText(null);
        }

        if (setValueLabels)
        {
            // set value strings
            screenModeTextMesh.text = _local.GetCurrentLanguageString(screenModeKey);
            qualityModeTextMesh.text = _local.GetCurrentLanguageString(qualityModeKey);
            antiAliasingModeTextMesh.text = _local.GetCurrentLanguageString(antiAliasingModeKey);
            textureResTextMesh.text = _local.GetCurrentLanguageString(texturesModeKey);
            effectsTextMesh.text = _local.GetCurrentLanguageString(effectsModeKey);

            vSyncModeTextMesh.text = _local.GetCurrentLanguageString(vSyncModeKey);
        }
    }
    #endregion

    #region Resolution logic
    /// <summary>
    /// Finds the list position of selectedResolution for the arrows; if no entry matches,
    /// resolutionIndex keeps its previous value while the label still shows the selected size.
    /// </summary>
    private void InitResolutionList()
    {
        // find current resolution index
        for (int i = 0; i < supportedResolutions.Length; i++)
        {
            if (supportedResolutions[i].width == selectedResolution.width &&
                supportedResolutions[i].height == selectedResolution.height)
            {
                resolutionIndex = i;
                break;
            }
        }

        // Set text
        resolutionRatioTextMesh.text = selectedResolution.width.ToString() + " x " + selectedResolution.height.ToString();

        // set buttons
        SetResolutionButtons();
    }

    /// <summary>
    /// Relies on the right button being hidden at the last index, which keeps the increment inside
    /// the array.
    /// </summary>
    private void GoRightResolutions()
    {
        resolutionIndex++;
        selectedResolution = supportedResolutions[resolutionIndex];

        // Set text
        resolutionRatioTextMesh.text = selectedResolution.width.ToString() + " x " + selectedResolution.height.ToString();

        // set buttons
        SetResolutionButtons();
    }

    /// <summary>
    /// Relies on the left button being hidden at index 0, which keeps the decrement inside the
    /// array.
    /// </summary>
    private void GoLeftResolutions()
    {
        resolutionIndex--;
        selectedResolution = supportedResolutions[resolutionIndex];

        // Set text
        resolutionRatioTextMesh.text = selectedResolution.width.ToString() + " x " + selectedResolution.height.ToString();

        // set buttons
        SetResolutionButtons();
    }

    /// <summary>
    /// With a single supported resolution both arrows end up hidden.
    /// </summary>
    private void SetResolutionButtons()
    {
        if (resolutionIndex == (supportedResolutions.Length - 1))
        {
            resolutionRightButton.SetActive(false);
        }
        else
        {
            resolutionRightButton.SetActive(true);
        }

        if (resolutionIndex == 0)
        {
            resolutionLeftButton.SetActive(false);
        }
        else
        {
            resolutionLeftButton.SetActive(true);
        }
    }
    #endregion

    #region Language logic
    /// <summary>
    /// If selectedLanguageKey is not among languageKeys, selectedLanguageIndex keeps its previous
    /// value. The language is also made active in S_Locals so that SetLabels refreshes the labels
    /// in it.
    /// </summary>
    private void InitLanguageList()
    {
        S_Locals _local = S_Locals.instance;

        // Find indexes
        for (int i = 0; i < _local.languageKeys.Length; i++)
        {
            if (selectedLanguageKey.Equals(_local.languageKeys[i]))
            {
                selectedLanguageIndex = i;
                break;
            }
        }

        // Set text
        languageNameTextMesh.text = _local.languageNames[selectedLanguageIndex];

        // Set buttons
        SetLanguageButtons(_local);

        _local.SetLanguageByKey(selectedLanguageKey);

        SetLabels(false);
    }

    /// <summary>
    /// Activates the new language at once and passes true to SetLabels so the value labels are
    /// translated as well as the titles.
    /// </summary>
    private void GoRightLanguages()
    {
        S_Locals _local = S_Locals.instance;

        selectedLanguageIndex++;
        selectedLanguageKey = _local.languageKeys[selectedLanguageIndex];

        // Set text
        languageNameTextMesh.text = _local.languageNames[selectedLanguageIndex];

        // Set buttons
        SetLanguageButtons(_local);

        _local.SetLanguageByKey(selectedLanguageKey);

        SetLabels(true);
    }

    /// <summary>
    /// Mirror of GoRightLanguages, kept in range by the left button being hidden at index 0.
    /// </summary>
    private void GoLeftLanguages()
    {
        S_Locals _local = S_Locals.instance;

        selectedLanguageIndex--;
        selectedLanguageKey = _local.languageKeys[selectedLanguageIndex];

        // Set text
        languageNameTextMesh.text = _local.languageNames[selectedLanguageIndex];

        // Set buttons
        SetLanguageButtons(_local);

        _local.SetLanguageByKey(selectedLanguageKey);

        SetLabels(true);
    }

    /// <summary>
    /// Same end-of-range rule as SetResolutionButtons, applied over languageKeys.
    /// </summary>
    private void SetLanguageButtons(S_Locals localsScript)
    {
        if (selectedLanguageIndex == localsScript.languageKeys.Length - 1)
        {
            languageRightButton.SetActive(false);
        }
        else
        {
            languageRightButton.SetActive(true);
        }

        if (selectedLanguageIndex == 0)
        {
            languageLeftButton.SetActive(false);
        }
        else
        {
            languageLeftButton.SetActive(true);
        }
    }
    #endregion

    #region Screen mode logic
    /// <summary>
    /// The left arrow leads to fullscreen and the right to windowed, so only the arrow toward the
    /// other mode is shown.
    /// </summary>
    private void InitScreenModeList()
    {

        if (fullscreen)
        {
            screenModeKey = "loaderFullscreen";
            screenModeTextMesh.text = S_Locals.instance.GetCurrentLanguageString(screenModeKey);
            
            screenLeftButton.SetActive(false);
            screenRightButton.SetActive(true);
        }
        else
        {
            screenModeKey = "loaderWindowed";
            screenModeTextMesh.text = S_Locals.instance.GetCurrentLanguageString(screenModeKey);

            screenLeftButton.SetActive(true);
            screenRightButton.SetActive(false);
        }
    }

    private void GoLeftScreen()
    {
        fullscreen = true;
        screenModeKey = "loaderFullscreen";
        screenModeTextMesh.text = S_Locals.instance.GetCurrentLanguageString(screenModeKey);

        screenLeftButton.SetActive(false);
        screenRightButton.SetActive(true);
    }

    private void GoRightScreen()
    {
        fullscreen = false;
        screenModeKey = "loaderWindowed";
        screenModeTextMesh.text = S_Locals.instance.GetCurrentLanguageString(screenModeKey);

        screenLeftButton.SetActive(true);
        screenRightButton.SetActive(false);
    }
    #endregion

    #region Quality logic
    private void InitQualityList()
    {
        SetQualityButtons();
    }

    /// <summary>
    /// Applies the level as well as the buttons. It builds the label key from the level number,
    /// switches graphic effects off at level 0 and on at middle levels, and leaves them unchanged
    /// at the top level, then sets the Unity level. Example with four levels: level 1 gives key
    /// loaderQuality1, shows both arrows and turns effects on.
    /// </summary>
    private void SetQualityButtons()
    {
        qualityModeKey = "loaderQuality" + qualitySetting.ToString();
        qualityModeTextMesh.text = S_Locals.instance.GetCurrentLanguageString(qualityModeKey);

        if (qualitySetting == 0)
        {
            qualityLeftButton.SetActive(false);
            qualityRightButton.SetActive(true);

            S_Settings.Instance.SetGraphicEffects(false);
        }
        else if (qualitySetting + 1 == QualitySettings.names.Length)
        {
            qualityLeftButton.SetActive(true);
            qualityRightButton.SetActive(false);

        }
        else
        {
            qualityLeftButton.SetActive(true);
            qualityRightButton.SetActive(true);

            S_Settings.Instance.SetGraphicEffects(true);
        }

        // Passing true makes Unity apply expensive changes such as anti-aliasing immediately.
        QualitySettings.SetQualityLevel(qualitySetting, true);
        
        bool setFromQualityLevel = true;
        // Above level 2 the stored vSync, anti-aliasing and texture fields are only displayed, not
        // reloaded from the level.
        if (qualitySetting > 2)
        {
            setFromQualityLevel = false;
        }
        InitVSync(setFromQualityLevel);
        InitAA(setFromQualityLevel);
        InitTextures(setFromQualityLevel);
        InitEffectsList();
    }

    private void GoLeftQuality()
    {
        qualitySetting--;
        SetQualityButtons();
    }

    private void GoRightQuality()
    {
        qualitySetting++;
        SetQualityButtons();
        // SetQualityLevel inside SetQualityButtons loads level 3's own values, so the stored
        // fields are written back over them when the player steps into level 3.
        if (qualitySetting == 3)
        {
            QualitySettings.vSyncCount = vSyncCount;
            QualitySettings.antiAliasing = antiAliasing;
            QualitySettings.masterTextureLimit = texturesLevel;
        }
    }
    #endregion

    #region VSync logic
    /// <summary>
    /// Reads the value from QualitySettings only when asked; otherwise the stored field is
    /// displayed unchanged.
    /// </summary>
    private void InitVSync(bool setFromQualitySetting)
    {
        if (setFromQualitySetting)
            vSyncCount = QualitySettings.vSyncCount;

        SetVSyncButtons();
    }

    /// <summary>
    /// Keys run from vSync0 to vSync2; the left arrow is hidden at 0 and the right at 2.
    /// </summary>
    private void SetVSyncButtons()
    {
        vSyncModeKey = "vSync" + vSyncCount.ToString();
        vSyncModeTextMesh.text = S_Locals.instance.GetCurrentLanguageString(vSyncModeKey);

        if (vSyncCount == 0)
        {
            vSyncLeftButton.SetActive(false);
            vSyncRightButton.SetActive(true);
        }
        else if (vSyncCount == 2)
        {
            vSyncLeftButton.SetActive(true);
            vSyncRightButton.SetActive(false);
        }
        else
        {
            vSyncLeftButton.SetActive(true);
            vSyncRightButton.SetActive(true);
        }

        
    }

    /// <summary>
    /// A direct vSync change moves to level 3. The current anti-aliasing and texture limit are
    /// saved first because SetQualityLevel replaces them with level 3's values, and they are
    /// written back after the step. vSyncCount comes from the field, which SetQualityButtons leaves
    /// as it is because level 3 is above 2.
    /// </summary>
    private void GoLeftVSync()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            antiAliasing = QualitySettings.antiAliasing;
            texturesLevel = QualitySettings.masterTextureLimit;

            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);

            SetQualityButtons();
        }

        vSyncCount--;
        QualitySettings.vSyncCount = vSyncCount;

        QualitySettings.antiAliasing = antiAliasing;
        QualitySettings.masterTextureLimit = texturesLevel;

        SetVSyncButtons();
    }

    /// <summary>
    /// Same sequence as GoLeftVSync but steps up; the right button is hidden at 2.
    /// </summary>
    private void GoRightVSync()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            antiAliasing = QualitySettings.antiAliasing;
            texturesLevel = QualitySettings.masterTextureLimit;

            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);
            SetQualityButtons();
        }

        vSyncCount++;
        QualitySettings.vSyncCount = vSyncCount;

        QualitySettings.antiAliasing = antiAliasing;
        QualitySettings.masterTextureLimit = texturesLevel;

        SetVSyncButtons();
    }
    #endregion

    #region AA logic
    private void InitAA(bool setFromQualitySetting)
    {
        if (setFromQualitySetting)
            antiAliasing = QualitySettings.antiAliasing;

        SetAAButtons();
    }

    /// <summary>
    /// Example: 4 gives key aa4 with both arrows shown; 0 hides the left arrow and 8 hides the
    /// right.
    /// </summary>
    private void SetAAButtons()
    {
        antiAliasingModeKey = "aa" + antiAliasing.ToString();
        antiAliasingModeTextMesh.text = S_Locals.instance.GetCurrentLanguageString(antiAliasingModeKey);

        if (antiAliasing == 0)
        {
            antiAliasingLeftButton.SetActive(false);
            antiAliasingRightButton.SetActive(true);
        }
        else if (antiAliasing == 8)
        {
            antiAliasingLeftButton.SetActive(true);
            antiAliasingRightButton.SetActive(false);
        }
        else
        {
            antiAliasingLeftButton.SetActive(true);
            antiAliasingRightButton.SetActive(true);
        }
    }

    /// <summary>
    /// Halves the sample count and maps 2 to 0, since 1 is not one of the steps: 8 → 4 → 2 → 0. As
    /// with vSync, it first moves to level 3 while keeping the current vSync and texture values.
    /// </summary>
    private void GoLeftAA()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            vSyncCount = QualitySettings.vSyncCount;
            texturesLevel = QualitySettings.masterTextureLimit;

            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);
            SetQualityButtons();
        }

        antiAliasing /= 2;
        if (antiAliasing == 1) antiAliasing = 0;

        QualitySettings.vSyncCount = vSyncCount;
        QualitySettings.antiAliasing = antiAliasing;
        QualitySettings.masterTextureLimit = texturesLevel;

        SetAAButtons();
    }

    private void GoRightAA()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            vSyncCount = QualitySettings.vSyncCount;
            texturesLevel = QualitySettings.masterTextureLimit;

            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);
            SetQualityButtons();
        }

        // 0 jumps to 2, otherwise the count doubles: 0 → 2 → 4 → 8.
        if (antiAliasing == 0) antiAliasing = 2;
        else antiAliasing *= 2;

        QualitySettings.vSyncCount = vSyncCount;
        QualitySettings.antiAliasing = antiAliasing;
        QualitySettings.masterTextureLimit = texturesLevel;

        SetAAButtons();
    }
    #endregion

    #region Texture logic
    private void InitTextures(bool setFromQualitySetting)
    {
        if (setFromQualitySetting)
        {
            texturesLevel = QualitySettings.masterTextureLimit;
        }

        SetTextureButtons();
    }

    /// <summary>
    /// The left arrow is hidden at 3 and the right at 0, so left raises the limit, which means
    /// smaller textures, and right lowers it.
    /// </summary>
    private void SetTextureButtons()
    {
        texturesModeKey = "textures" + texturesLevel.ToString();
        textureResTextMesh.text = S_Locals.instance.GetCurrentLanguageString(texturesModeKey);

        if (texturesLevel == 3)
        {
            texturesLeftButton.SetActive(false);
            texturesRightButton.SetActive(true);
        }
        else if (texturesLevel == 0)
        {
            texturesLeftButton.SetActive(true);
            texturesRightButton.SetActive(false);
        }
        else
        {
            texturesLeftButton.SetActive(true);
            texturesRightButton.SetActive(true);
        }
    }

    /// <summary>
    /// Increases the texture limit; the switch to level 3 keeps the current vSync and
    /// anti-aliasing, as in the vSync handlers.
    /// </summary>
    private void GoLeftTextures()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            vSyncCount = QualitySettings.vSyncCount;
            antiAliasing = QualitySettings.antiAliasing;

            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);
            SetQualityButtons();
        }

        texturesLevel++;

        QualitySettings.vSyncCount = vSyncCount;
        QualitySettings.antiAliasing = antiAliasing;
        QualitySettings.masterTextureLimit = texturesLevel;

        SetTextureButtons();
    }

    /// <summary>
    /// Decreases the texture limit after the same level 3 handling as GoLeftTextures.
    /// </summary>
    private void GoRightTextures()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            vSyncCount = QualitySettings.vSyncCount;
            antiAliasing = QualitySettings.antiAliasing;

            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);
            SetQualityButtons();
        }

        texturesLevel--;

        QualitySettings.vSyncCount = vSyncCount;
        QualitySettings.antiAliasing = antiAliasing;
        QualitySettings.masterTextureLimit = texturesLevel;

        SetTextureButtons();
    }
    #endregion

    #region Effects logic
    /// <summary>
    /// Shows the effects state held in S_Settings rather than a field here; the left arrow means
    /// off and the right means on.
    /// </summary>
    private void InitEffectsList()
    {
        if (!S_Settings.Instance.GetGraphicEffects())
        {
            effectsModeKey = "loaderEffectsOff";
            effectsTextMesh.text = S_Locals.instance.GetCurrentLanguageString(effectsModeKey);

            effectsLeftButton.SetActive(false);
            effectsRightButton.SetActive(true);
        }
        else
        {
            effectsModeKey = "loaderEffectsOn";
            effectsTextMesh.text = S_Locals.instance.GetCurrentLanguageString(effectsModeKey);

            effectsLeftButton.SetActive(true);
            effectsRightButton.SetActive(false);
        }
    }

    /// <summary>
    /// The stored fields are written back after the level switch without first being read from
    /// QualitySettings. The effects flag is set only after the switch, because SetQualityButtons
    /// can change it.
    /// </summary>
    private void GoLeftEffects()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);
            SetQualityButtons();

            QualitySettings.vSyncCount = vSyncCount;
            QualitySettings.antiAliasing = antiAliasing;
            QualitySettings.masterTextureLimit = texturesLevel;
        }

        S_Settings.Instance.SetGraphicEffects(false);
        effectsTextMesh.text = S_Locals.instance.GetCurrentLanguageString(effectsModeKey = "loaderEffectsOff");

        effectsLeftButton.SetActive(false);
        effectsRightButton.SetActive(true);
    }

    private void GoRightEffects()
    {
        if (QualitySettings.GetQualityLevel() != 3)
        {
            qualitySetting = 3;
            QualitySettings.SetQualityLevel(qualitySetting, true);
            SetQualityButtons();

            QualitySettings.vSyncCount = vSyncCount;
            QualitySettings.antiAliasing = antiAliasing;
            QualitySettings.masterTextureLimit = texturesLevel;
        }

        S_Settings.Instance.SetGraphicEffects(true);
        effectsTextMesh.text = S_Locals.instance.GetCurrentLanguageString(effectsModeKey = "loaderEffectsOn");

        effectsLeftButton.SetActive(true);
        effectsRightButton.SetActive(false);
    }
    #endregion

    #region XML settings
    /// <summary>
    /// Applies values read from the saved XML. Each one is checked, and only an invalid one falls
    /// back through SetDefaultSettings with init false, so Init runs once at the end. Example with
    /// four levels: quality "7" fails the range check and becomes level 1.
    /// </summary>
    public void SetSettings(string languageKey, string quality, string screenMode, string resolutionWidth, string resolutionHeight)
    {
        // Check if language is correct
        if (S_Locals.instance.IsThereLanguageOfKey(languageKey))
            selectedLanguageKey = languageKey;
        else
            SetDefaultSettings(false, true, false, false, false);

        // Check if quality is correct
        int quality_temp;
        if (int.TryParse(quality, out quality_temp))
        {
            if (quality_temp >= 0 && quality_temp <= QualitySettings.names.Length - 1)
            {
                qualitySetting = quality_temp;
            }
            else
            {
                SetDefaultSettings(false, false, true, false, false);
            }
        }
        else
        { 
            SetDefaultSettings(false, false, true, false, false);
        }

        // Check if resolution is correct
        int width_temp, height_temp;
        // If several entries match, the last one is kept; the -100 width set in Awake shows
        // afterwards whether any matched.
        if (int.TryParse(resolutionWidth, out width_temp) && int.TryParse(resolutionHeight, out height_temp))
        {
            // if values are parsed correctly - search in available resolutions
            foreach (Resolution item in supportedResolutions)
            {
                if (item.width == width_temp && item.height == height_temp)
                {
                    selectedResolution = item;
                }
            }

            // if nothing is found, use default resolution
            if (selectedResolution.width < 0)
            {
                SetDefaultSettings(false, false, false, true, false);
            }
        }
        else 
        {
            SetDefaultSettings(false, false, false, true, false);
        }

        // Check if screen mode is correct
        if (!bool.TryParse(screenMode, out fullscreen))
        {
            // A failed TryParse has already set fullscreen to false, so the default is applied
            // after it.
            SetDefaultSettings(false, false, false, false, true);
        }

        Init();
    }

    /// <summary>
    /// Each flag resets one setting: language to eng, quality to level 1, resolution to the last
    /// supported entry, and screen mode to fullscreen. SetSettings calls it for one setting at a
    /// time with init false.
    /// </summary>
    public void SetDefaultSettings(bool init, bool setDefaultLanguage = true, bool setDefaultQuality = true, bool setDefaultResolution = true, bool setDefaultScreenMode = true)
    {
        if (setDefaultLanguage)
        {
            selectedLanguageKey = "eng";
        }

        if (setDefaultQuality)
        {
            qualitySetting = 1;
        }

        if (setDefaultResolution)
        {
            selectedResolution = supportedResolutions[supportedResolutions.Length - 1];
        }

        if (setDefaultScreenMode)
        {
            fullscreen = true;
        }

        if (init)
            Init();
    }
    #endregion

    /// <summary>
    /// Returns the width and height of the last entry in supportedResolutions.
    /// </summary>
    public Vector2 GetHighestSupportedResolution()
    {
        return new Vector2(supportedResolutions[supportedResolutions.Length - 1].width, supportedResolutions[supportedResolutions.Length - 1].height);
    }

    /// <summary>
    /// Static accessor for the instance kept by Awake; it is null until one has woken.
    /// </summary>
    public static S_Loader instance()
    {
        return Instance;
    }
}
