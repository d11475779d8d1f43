using UnityEngine;
using System;
using System.Xml;
using System.IO;

public class S_Settings : MonoBehaviour {

	/// <summary>
	/// Held in memory only; this class never reads them from or writes them to the settings file.
	/// </summary>
	private bool p_fullScreen;
	private Vector2 p_resolution;

	public S_Loader loaderScript;
	public GameObject menuGUIPrefab;

	public string mainDirectory;
	public string gameDirectory;
	public string levelEditorDirectory;
	public string saveFilePath;

	public static S_Settings Instance;
	public string filePath = string.Empty;
	[HideInInspector]
	public bool internetConnectionAvailable;
	[HideInInspector]
    public bool tooltipsDisabled;
	[HideInInspector]
	public bool tutorialsDisabled;
	[HideInInspector]
	public float sfxVolume = 0.6f;
	[HideInInspector]
	public float musicVolume = 0.6f;
	[HideInInspector]
	public bool graphicEffects;
	public bool useFFmpegVideos = true;

	void Awake () {

		// Only the first instance survives. A later copy destroys its whole GameObject and returns
		// before touching the resolution or the directories.
		if ( Instance ) {
			Destroy( this.gameObject );
			return;
		}
		else {
			Instance = this;
			internetConnectionAvailable = false;
		}

		// Sets minimum resolution to 700x600.
		Screen.SetResolution(700,600,false);

		// Paths must be set here in Awake, before levelEditorDirectory is used below. Subclasses
		// override SetDirectories to relocate all five paths.
		SetDirectories();

		// Always make sure the level editor directory is available.
		if ( !Directory.Exists( levelEditorDirectory ) ) {
			Directory.CreateDirectory( levelEditorDirectory );
		}
	}

    /// <summary>
    /// Builds Windows-style paths under the user's Documents folder. The three directory paths end
    /// with a backslash so file names can be appended directly, as ShowCustomLevelsFolder does.
    /// </summary>
    protected virtual void SetDirectories(){
		mainDirectory = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ) + "\\MiriZa\\";
		gameDirectory = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ) + "\\MiriZa\\MouseCraft\\";
		levelEditorDirectory = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ) + "\\MiriZa\\MouseCraft\\Custom Levels\\";

		filePath = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ) + "\\MiriZa\\MouseCraft\\settings.xml";
		// Sets the save file path.
		saveFilePath = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ) + "\\MiriZa\\MouseCraft\\save.xml";

	}

	void Start () {

		// PlayerPrefs is cleared here and on quit, so nothing persists between runs except the XML
		// files.
		PlayerPrefs.DeleteAll();

		// Kept across scene loads; the check in Awake discards copies created by later scenes.
		DontDestroyOnLoad( this.gameObject );
		LoadSettingsFromXMLFile();

	}

	// We shouldn't need to know the entire resolution here
	// because the loader can handle specific resolutions and
	// subtract 1 to create a fullscreen resolution. That is, if there
	// is a descrepency.

	///<summary>
	///Loads this.filePath and sets up settings from the file.
	///</summary>
	private void LoadSettingsFromXMLFile () {
		if ( File.Exists( filePath ) ) {
			string lang = string.Empty;
			string quality = string.Empty;
			string screenMode = string.Empty;
			string width = string.Empty;
			string height = string.Empty;
			string antialiasing = string.Empty;
			string vsync = string.Empty;
			string texRes = string.Empty;

			XmlDocument doc = new XmlDocument();
			doc.Load( filePath );
            
            // The XmlNodeList indexer returns null when no element has the tag, so a missing entry
            // keeps its current value.
            XmlNode languageNode = doc.GetElementsByTagName( "languageKey" )[0];
            if( languageNode != null ) {
            	lang = languageNode.InnerText;
            	languageNode = null;
            }


            XmlElement qualityElement = doc.CreateElement( "quality" );
            XmlElement antiAliasingElement = doc.CreateElement( "antiAliasing" );
            XmlElement vSyncElement = doc.CreateElement( "vSync" );
            XmlElement textureResElement = doc.CreateElement( "textureRes" );
            XmlNode qualityNode = doc.GetElementsByTagName( "quality" )[0];
            if ( qualityNode != null ) {
            	quality = qualityNode.InnerText;
            	// The effects, textureRes, vSync and antiAliasing entries are read only when
            	// quality is exactly "3". For any other value they stay in the file unread, and
            	// graphicEffects keeps its field value.
            	if ( quality.Equals( "3" ) ) {
					QualitySettings.SetQualityLevel(3, false);
					qualityNode = null;

					// Reads the bool value from effects.
	            	XmlNode effectsNode = doc.GetElementsByTagName( "effects" )[0];
					if ( effectsNode != null ) {
		            	// TryParse sets graphicEffects to false when it fails, so the fallback to
		            	// true must come after it.
		            	if ( !bool.TryParse(effectsNode.InnerText, out graphicEffects ) ) {
		            		graphicEffects = true;
		            	}
						effectsNode = null;
					}

	            	XmlNode textureResNode = doc.GetElementsByTagName( "textureRes" )[0];
	            	if ( textureResNode != null ) {
	            		int number = 0;
		            	// Unparsable entries fall back to texture limit 0, vSync count 1 and
		            	// antialiasing 2.
		            	if ( !int.TryParse(textureResNode.InnerText, out number ) ) {
		            		QualitySettings.masterTextureLimit = 0;
		            	}
		            	else {
		            		QualitySettings.masterTextureLimit = number;
		            	}
						textureResNode = null;
					}

	            	XmlNode vSyncNode = doc.GetElementsByTagName( "vSync" )[0];
	            	if ( vSyncNode != null ) {
	            		int number = 0;
		            	if ( !int.TryParse(vSyncNode.InnerText, out number ) ) {
		            		QualitySettings.vSyncCount = 1;
		            	}
		            	else {
		            		QualitySettings.vSyncCount = number;
		            	}
						vSyncNode = null;
					}

	            	XmlNode antiAliasingNode = doc.GetElementsByTagName( "antiAliasing" )[0];
	            	if ( antiAliasingNode != null ) {
	            		int number = 0;
		            	if ( !int.TryParse(antiAliasingNode.InnerText, out number ) ) {
		            		QualitySettings.antiAliasing = 2;
		            	}
		            	else {
		            		QualitySettings.antiAliasing = number;
		            	}
					}
				}
			}
			qualityNode = null;

			XmlNode screenModeNode = doc.GetElementsByTagName( "screenMode" )[0];
			if ( screenModeNode != null ) {
            	screenMode = screenModeNode.InnerText;
			}
			screenModeNode = null;

			XmlNode resolutionNode = doc.GetElementsByTagName( "resolution" )[0];
			if ( resolutionNode != null ) {
            	// Width and height are taken by attribute position, matching the order in which
            	// the save methods add them.
            	width = resolutionNode.Attributes[0].Value;
            	height = resolutionNode.Attributes[1].Value;
			}
			resolutionNode = null;

			XmlNode tooltipsNode = doc.GetElementsByTagName( "tooltipsDisabled" )[0];
			if ( tooltipsNode != null ) {
				// bool.Parse accepts the "True" and "False" text that bool.ToString writes,
				// ignoring case. Any other text throws.
				tooltipsDisabled = bool.Parse(tooltipsNode.InnerText);
			}
			tooltipsNode = null;

			XmlNode tutorialNode = doc.GetElementsByTagName( "tutorialsDisabled" )[0];
			if ( tutorialNode != null ) {
				tutorialsDisabled = bool.Parse(tutorialNode.InnerText);
			}
			tutorialNode = null;

			XmlNode sfxVolNode = doc.GetElementsByTagName( "sfxVolume" )[0];
			if ( sfxVolNode != null ) {
				// Volumes are written with float.ToString and read with float.Parse, both using
				// the current culture's number format.
				sfxVolume = float.Parse(sfxVolNode.InnerText);
			}
			sfxVolNode = null;

			XmlNode musicVolNode = doc.GetElementsByTagName( "musicVolume" )[0];
			if ( musicVolNode != null ) {
				musicVolume = float.Parse(musicVolNode.InnerText);
			}
			musicVolNode = null;

			loaderScript.SetSettings(lang, quality, screenMode, width, height);
		}
		else {
			// On first run there is no settings file. Defaults are applied, and a base file is
			// written with language "eng", quality "1", screen mode "true" and the highest
			// supported resolution. For example, 1920x1080 is stored as "1920" and "1080".
			Vector2 highestRes = loaderScript.GetHighestSupportedResolution();
			// SaveSettingsToXMLFile does not write this value; only the custom save stores
			// effects.
			graphicEffects = true;
			loaderScript.SetDefaultSettings(true, true, true, true, true);
			SaveSettingsToXMLFile("eng", "1", "true", highestRes.x.ToString(), highestRes.y.ToString());
		}

	}

	/// <summary>
	///	Saves the quality level and fullscreen preferences to 'filePath'.
	/// All parameters are string values because the file is an XML file
	/// and we're not converting anything.
	/// </summary>
	public void SaveSettingsToXMLFile( string languageKey, string quality, string screenMode, 
		string resolutionWidth, string resolutionHeight ) {

		// Crates a XML document to store the settings
		XmlDocument doc = new XmlDocument();

		// The existing file is emptied and saved before new elements are added, so it ends up
		// holding only what this method writes. Effects, antiAliasing, vSync and textureRes from a
		// custom save are dropped.
		if ( File.Exists( filePath ) ) {
			doc.Load( filePath );

			XmlElement root = doc.DocumentElement;
			root.RemoveAll();
			doc.Save( filePath );
		}
		else {
			if ( !Directory.Exists( mainDirectory ) ) {
				Directory.CreateDirectory( mainDirectory );
			}
			if ( !Directory.Exists( gameDirectory ) ) {
				Directory.CreateDirectory( gameDirectory );
			}
			if ( !Directory.Exists( levelEditorDirectory ) ) {
				Directory.CreateDirectory( levelEditorDirectory );
			}
			XmlDeclaration xmldecl =  doc.CreateXmlDeclaration( "1.0", null, null );
			doc.AppendChild( xmldecl );

			XmlElement rootNode = doc.CreateElement( "settings" );
			doc.AppendChild( rootNode );
			doc.Save( filePath );
		}

		// Both branches leave a saved file with an empty settings root, so reloading it gives the
		// same starting state either way.
		doc.Load( filePath );
		XmlElement settingsRootNode = doc.DocumentElement;

		XmlElement langNode = doc.CreateElement( "languageKey" );
		langNode.InnerText = languageKey;
		XmlElement qualityNode = doc.CreateElement( "quality" );
		qualityNode.InnerText = quality;
		XmlElement screenModeNode = doc.CreateElement( "screenMode" );
		screenModeNode.InnerText = screenMode;
		XmlElement disableTooltipsNode = doc.CreateElement( "tooltipsDisabled" );
		// Tooltips, tutorials and volumes come from the current fields, not from parameters.
		disableTooltipsNode.InnerText = tooltipsDisabled.ToString();
		XmlElement disableTutorialNode = doc.CreateElement( "tutorialsDisabled" );
		disableTutorialNode.InnerText = tutorialsDisabled.ToString();
		XmlElement sfxVolumeNode = doc.CreateElement( "sfxVolume" );
		sfxVolumeNode.InnerText = sfxVolume.ToString();
		XmlElement musicVolNode = doc.CreateElement( "musicVolume" );
		musicVolNode.InnerText = musicVolume.ToString();


		XmlElement resolutionNode = doc.CreateElement( "resolution" );
		XmlAttribute resWidth = doc.CreateAttribute( "width" );
		resWidth.Value = resolutionWidth;
		XmlAttribute resHeight = doc.CreateAttribute( "height" );
		resHeight.Value = resolutionHeight;

		resolutionNode.SetAttributeNode( resWidth );
		resolutionNode.SetAttributeNode( resHeight );

		// Append the nodes to the XML docs root element
		settingsRootNode.AppendChild( langNode );
		settingsRootNode.AppendChild( qualityNode );
		settingsRootNode.AppendChild( screenModeNode );
		settingsRootNode.AppendChild( resolutionNode );
		settingsRootNode.AppendChild( disableTooltipsNode );
		settingsRootNode.AppendChild( disableTutorialNode );
		settingsRootNode.AppendChild( sfxVolumeNode );
		settingsRootNode.AppendChild( musicVolNode );

		doc.Save( filePath );
	}

	public void SaveCustomSettingsToXMLFile( string languageKey, string quality, string screenMode, 
		string resolutionWidth, string resolutionHeight, string antialiasing, string vsync, string textureRes ) {

		// Crates a XML document to store the settings
		XmlDocument doc = new XmlDocument();

		// Same reset as SaveSettingsToXMLFile. This is the only save that writes the quality-3
		// entries and effects.
		if ( File.Exists( filePath ) ) {
			doc.Load( filePath );

			XmlElement root = doc.DocumentElement;
			root.RemoveAll();
			doc.Save( filePath );
		}
		else {
			if ( !Directory.Exists( mainDirectory ) ) {
				Directory.CreateDirectory( mainDirectory );
			}
			if ( !Directory.Exists( gameDirectory ) ) {
				Directory.CreateDirectory( gameDirectory );
			}
			if ( !Directory.Exists( levelEditorDirectory ) ) {
				Directory.CreateDirectory( levelEditorDirectory );
			}
			XmlDeclaration xmldecl =  doc.CreateXmlDeclaration( "1.0", null, null );
			doc.AppendChild( xmldecl );

			XmlElement rootNode = doc.CreateElement( "settings" );
			doc.AppendChild( rootNode );
			doc.Save( filePath );
		}

		doc.Load( filePath );
		XmlElement settingsRootNode = doc.DocumentElement;

		XmlElement langNode = doc.CreateElement( "languageKey" );
		langNode.InnerText = languageKey;
		XmlElement screenModeNode = doc.CreateElement( "screenMode" );
		screenModeNode.InnerText = screenMode;
		XmlElement disableTooltipsNode = doc.CreateElement( "tooltipsDisabled" );
		disableTooltipsNode.InnerText = tooltipsDisabled.ToString();
		XmlElement disableTutorialsNode = doc.CreateElement( "tutorialsDisabled" );
		disableTutorialsNode.InnerText = tutorialsDisabled.ToString();
		XmlElement sfxVolumeNode = doc.CreateElement( "sfxVolume" );
		sfxVolumeNode.InnerText = sfxVolume.ToString();
		XmlElement musicVolNode = doc.CreateElement( "musicVolume" );
		musicVolNode.InnerText = musicVolume.ToString();


		// Resolution needs a width and a height, stored as attributes
		// of one XML element.
		XmlElement resolutionNode = doc.CreateElement( "resolution" );
		XmlAttribute resWidth = doc.CreateAttribute( "width" );
		resWidth.Value = resolutionWidth;
		XmlAttribute resHeight = doc.CreateAttribute( "height" );
		resHeight.Value = resolutionHeight;

		resolutionNode.SetAttributeNode( resWidth );
		resolutionNode.SetAttributeNode( resHeight );

		XmlElement qualityNode = doc.CreateElement( "quality" );
		qualityNode.InnerText = quality;
		XmlElement antiAliasingNode = doc.CreateElement( "antiAliasing" );
		antiAliasingNode.InnerText = antialiasing;
		XmlElement vSyncNode = doc.CreateElement( "vSync" );
		vSyncNode.InnerText = vsync;
		XmlElement textureResNode = doc.CreateElement( "textureRes" );
		textureResNode.InnerText = textureRes;
		XmlElement graphicsNode = doc.CreateElement( "effects" );
		graphicsNode.InnerText = graphicEffects.ToString(); 

		// Append the nodes to the XML docs root element
		settingsRootNode.AppendChild( langNode );
		settingsRootNode.AppendChild( screenModeNode );
		settingsRootNode.AppendChild( resolutionNode );
		settingsRootNode.AppendChild( disableTooltipsNode );
		settingsRootNode.AppendChild( disableTutorialsNode );
		settingsRootNode.AppendChild( sfxVolumeNode );
		settingsRootNode.AppendChild( musicVolNode );

		// These are the entries the loader reads only when quality is "3".
		settingsRootNode.AppendChild( qualityNode );
		settingsRootNode.AppendChild( antiAliasingNode );
		settingsRootNode.AppendChild( vSyncNode );
		settingsRootNode.AppendChild( textureResNode );
		settingsRootNode.AppendChild( graphicsNode );

		doc.Save( filePath );
	}

	/// <summary>
	/// Changes the tooltips disabled. If it is true, it will change it to false, etc.
	/// Returns the new value, tooltipsDisabled.
	/// </summary>
	public bool ChangeTooltipsDisabled () {
		// The field is flipped first. If the file does not exist yet, the change stays in memory
		// only; if the element is missing, it is appended to the root.
		tooltipsDisabled = !tooltipsDisabled;
		if ( File.Exists( filePath ) ) {
			XmlDocument doc = new XmlDocument();
			doc.Load( filePath );

			XmlNode toolTipsLabelNode = doc.GetElementsByTagName( "tooltipsDisabled" )[0];
			if ( toolTipsLabelNode != null ) {
            	toolTipsLabelNode.InnerText = tooltipsDisabled.ToString();
			}
			else {
            	XmlElement settingsRootNode = doc.DocumentElement;

				XmlElement textNode = doc.CreateElement( "tooltipsDisabled" );
				textNode.InnerText = tooltipsDisabled.ToString();
				// Append the nodes to the XML docs root element
				settingsRootNode.AppendChild( textNode );
			}
			doc.Save( filePath );
		}
		return tooltipsDisabled;
	}

	/// <summary>
	/// Changes the tutorials disabled. If it is true, it will change it to false, etc.
	/// Returns the new value, tutorialsDisabled.
	/// </summary>
	public bool ChangeTutorialsDisabled () {
		tutorialsDisabled = !tutorialsDisabled;
		if ( File.Exists( filePath ) ) {
			XmlDocument doc = new XmlDocument();
			doc.Load( filePath );

			XmlNode tutorialsLabelNode = doc.GetElementsByTagName( "tutorialsDisabled" )[0];
			if ( tutorialsLabelNode != null ) {
            	tutorialsLabelNode.InnerText = tutorialsDisabled.ToString();
			}
			else {
            	XmlElement settingsRootNode = doc.DocumentElement;

				XmlElement textNode = doc.CreateElement( "tutorialsDisabled" );
				textNode.InnerText = tutorialsDisabled.ToString();
				// Append the nodes to the XML docs root element
				settingsRootNode.AppendChild( textNode );
			}
			doc.Save( filePath );
		}
		return tutorialsDisabled;
	}

	/// <summary>
	/// Sets the volume of the sfx. This sfx volume is located in the settings.xml
	/// file of this game, and is distinctly different from the one in the save game file, 
	/// as such ones only applies to a user.
	/// </summary>
    public void SetSfxVolume (float _sfxVolume) {
    	// As with the toggles, the file is updated only when it already exists.
    	sfxVolume = _sfxVolume;
		if ( File.Exists( filePath ) ) {
			XmlDocument doc = new XmlDocument();
			doc.Load( filePath );

			XmlNode sfxVolLabelNode = doc.GetElementsByTagName( "sfxVolume" )[0];
			if ( sfxVolLabelNode != null ) {
            	sfxVolLabelNode.InnerText = sfxVolume.ToString();
			}
			else {
            	XmlElement settingsRootNode = doc.DocumentElement;

				XmlElement textNode = doc.CreateElement( "sfxVolume" );
				textNode.InnerText = sfxVolume.ToString();
				// Append the nodes to the XML docs root element
				settingsRootNode.AppendChild( textNode );
			}
			doc.Save( filePath );
		}
    }

	public void SetMusicVolume (float _musicVolume) {
    	musicVolume = _musicVolume;
		if ( File.Exists( filePath ) ) {
			XmlDocument doc = new XmlDocument();
			doc.Load( filePath );

			XmlNode musicVolLabelNode = doc.GetElementsByTagName( "musicVolume" )[0];
			if ( musicVolLabelNode != null ) {
            	musicVolLabelNode.InnerText = musicVolume.ToString();
			}
			else {
            	XmlElement settingsRootNode = doc.DocumentElement;

				XmlElement textNode = doc.CreateElement( "musicVolume" );
				textNode.InnerText = musicVolume.ToString();
				// Append the nodes to the XML docs root element
				settingsRootNode.AppendChild( textNode );
			}
			doc.Save( filePath );
		}
    }

    void OnApplicationQuit () {
    	PlayerPrefs.DeleteAll();
    }

	/// <summary>
	/// Gets the level editor path.
	/// </summary>
	/// <returns>The level editor path.</returns>
	public string GetLevelEditorPath () {
		return levelEditorDirectory;
	}

	/// <summary>
	/// Gets the save game path.
	/// </summary>
	/// <returns>The save game path.</returns>
	public string GetSaveGamePath () {
		return saveFilePath;
	}

	public void ShowExtrasFolder () {
		Debug.LogError( Application.dataPath );
		OpenInWinFileBrowser( Application.dataPath );
	}

	/// <summary>
	/// Shows the custom levels folder.
	/// </summary>
	/// <param name="filename"> The file to show inside the custom levels folder. </param>
	public void ShowCustomLevelsFolder( string filename ) {
		// This local hides the settings file path field. An empty filename passes an empty path to
		// the file browser.
		string filePath = string.Empty;
		if ( !filename.Equals( string.Empty ) ) {
			filePath = levelEditorDirectory + filename;
		}
		OpenInWinFileBrowser( filePath );
	}

	/// <summary>
	/// Opens a folder in mac finder. Just an example of how to click on a file/folder
	/// in mac.
	/// </summary>
	/// <param name="path">Path.</param>
	public void OpenInMacFileBrowser ( string path ) {
		bool openInsidesOfFolder = false;
		
	    // try mac
	    string macPath = path.Replace( "\\", "/" ); // mac finder doesn't like backward slashes
		
	    if ( Directory.Exists( macPath ) ) { // if path requested is a folder, automatically open insides of that folder
	        openInsidesOfFolder = true;
	    }

	    if ( !macPath.StartsWith( "\"" ) ) {
	        macPath = "\"" + macPath;
	    }
		
	    if ( !macPath.EndsWith( "\"" ) ) {
	        macPath = macPath + "\"";
	    }
		
	    // "-R" reveals a file in Finder; a folder is opened instead.
	    string arguments = ( openInsidesOfFolder ? "" : "-R " ) + macPath;

	    try {
	        System.Diagnostics.Process.Start( "open", arguments );
	    }
	    catch ( System.ComponentModel.Win32Exception e ) {
	        // tried to open mac finder in windows
	        // just silently skip error
	        // we currently have no platform define for the current OS we are in, so we resort to this
	        e.HelpLink = ""; // do anything or nothing
	    }
	}

	/// <summary>
	/// Opens windows explorer with the given file or folder selected.
	/// </summary>
	/// <param name="path">Path.</param>
	public void OpenInWinFileBrowser ( string path ) {
	    // The path is quoted so folders with spaces, such as "Custom Levels", stay one argument.
	    System.Diagnostics.Process.Start( "explorer.exe", "/select,\"" + path + "\"" );
	}

	/// <summary>
	/// Gets if the game should be fullscreen or not. True is fullscreen.
	/// </summary>
	/// <returns><c>true</c>, if full screen was gotten, <c>false</c> otherwise.</returns>
	public bool GetFullScreen () {
		return p_fullScreen;
	}

	/// <summary>
	/// Sets if the graphic effects are enabled or not.
	/// </summary>
	/// <param name="ifEnabled">If set to <c>true</c> the graphic effects are enabled.</param>
	public void SetGraphicEffects ( bool ifEnabled ) {
		graphicEffects = ifEnabled;
	}

	/// <summary>
	/// Sets if the game should be fullscreen or not.
	/// </summary>
	/// <param name="fullScreen">If set to <c>true</c> the game should be fullscreen.</param>
	public void SetFullScreen ( bool fullScreen ) {
		p_fullScreen = fullScreen;
	}

	/// <summary>
	/// Sets the resolution of the game.
	/// </summary>
	/// <param name="resolution">Resolution.</param>
	public void SetResolution ( Vector2 resolution ) {
		p_resolution = resolution;
	}

	/// <summary>
	/// Gets the resolution of the game.
	/// </summary>
	/// <returns>The resolution.</returns>
	public Vector2 GetResolution () {
		return p_resolution;
	}

	/// <summary>
	/// Gets if the tooltips have been disabled for good.
	/// </summary>
	/// <returns><c>true</c>, if tooltips disabled was gotten, <c>false</c> otherwise.</returns>
	public bool GetTooltipsDisabled () {
		return tooltipsDisabled;
	}

	/// <summary>
	/// Gets if the tutorials have been disabled for good.
	/// </summary>
	/// <returns><c>true</c>, if tutorial disabled was gotten, <c>false</c> otherwise.</returns>
	public bool GetTutorialsDisabled () {
		return tutorialsDisabled;
	}

	/// <summary>
	/// Gets the volume of the sound effects.
	/// </summary>
	public float GetSfxVolume () {
		return sfxVolume;
	}

	/// <summary>
	/// Gets the volume of the music.
	/// </summary>
	public float GetMusicVolume () {
		return musicVolume;
	}

	/// <summary>
	/// Gets if the graphic effects are enabled.
	/// </summary>
	public bool GetGraphicEffects () {
		return graphicEffects;
	}
}
