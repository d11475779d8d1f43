using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Xml;

/*
 * The files of the custom levels: level_<name>.mcl in the level editor directory (S_Settings.GetLevelEditorPath).
 * An .mcl file is a small XML document that keeps the level XML exactly as the editor wrote it (as text)
 * and the thumbnail of the level (a PNG, in base64):
 *
 * <?xml version="1.0" encoding="utf-8"?>
 * <mcl version="1">
 * 	<name>my level</name>
 * 	<levelXml>&lt;level mode="puzzle" labnumber="1"&gt;
 * ...
 * &lt;/level&gt;</levelXml>
 * 	<thumbnail width="550" height="350">iVBORw0KGgo...</thumbnail>
 * </mcl>
 *
 * A level saved without a picture has no <thumbnail>. A file that holds just the level XML (<level> as its root)
 * is read as well: it has no thumbnail.
 */
public static class S_MclFileCreator
{
	#region CONSTANTS
	private const string FILE_PREFIX		= "level_";
	private const string FILE_EXTENSION		= ".mcl";

	private const string ROOT_ELEMENT		= "mcl";
	private const string FORMAT_VERSION		= "1";
	private const string NAME_ELEMENT		= "name";
	private const string LEVEL_XML_ELEMENT	= "levelXml";
	private const string THUMBNAIL_ELEMENT	= "thumbnail";

	// the root of a bare level XML (see S_MouseCraftEditor.GetXmlString)
	private const string LEVEL_ROOT_ELEMENT	= "level";
	#endregion

	#region SAVE
	/// <summary>
	/// Writes level_<name>.mcl with the level XML and its thumbnail (replacing the level of that name).
	/// </summary>
	public static void SaveLevelData(string xml, Texture2D image, string name)
	{
		string directory = S_Settings.Instance.GetLevelEditorPath();
		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}

		XmlDocument doc = new XmlDocument();
		doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));

		XmlElement root = doc.CreateElement(ROOT_ELEMENT);
		root.SetAttribute("version", FORMAT_VERSION);
		doc.AppendChild(root);

		XmlElement nameElement = doc.CreateElement(NAME_ELEMENT);
		nameElement.InnerText = name;
		root.AppendChild(nameElement);

		XmlElement levelXmlElement = doc.CreateElement(LEVEL_XML_ELEMENT);
		levelXmlElement.InnerText = xml ?? string.Empty;
		root.AppendChild(levelXmlElement);

		if (image != null)
		{
			XmlElement thumbnailElement = doc.CreateElement(THUMBNAIL_ELEMENT);
			thumbnailElement.SetAttribute("width", image.width.ToString());
			thumbnailElement.SetAttribute("height", image.height.ToString());
			thumbnailElement.InnerText = Convert.ToBase64String(image.EncodeToPNG());
			root.AppendChild(thumbnailElement);
		}

		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Encoding = new UTF8Encoding(false);
		settings.Indent = true;
		settings.IndentChars = "\t";
		settings.NewLineChars = "\n";
		// keeps every character of the level XML when the file is read back
		settings.NewLineHandling = NewLineHandling.Entitize;

		// write beside the old file first, so a failed save never leaves a broken level behind
		string path = GetFilePath(name);
		string tmpPath = path + ".tmp";

		using (XmlWriter writer = XmlWriter.Create(tmpPath, settings))
		{
			doc.Save(writer);
		}

		if (File.Exists(path))
		{
			File.Delete(path);
		}
		File.Move(tmpPath, path);
	}
	#endregion

	#region LOAD
	/// <summary>
	/// The level XML of the custom level, or an empty string when there is no such level.
	/// </summary>
	public static string GetXmlTextFromLevelName(string levelName)
	{
		string fileText;
		XmlDocument doc = LoadLevelFile(levelName, out fileText);
		if (doc == null)
		{
			return string.Empty;
		}

		XmlElement root = doc.DocumentElement;
		if (root.Name == LEVEL_ROOT_ELEMENT)
		{
			// a bare level XML
			return fileText;
		}

		XmlNode levelXmlNode = root.SelectSingleNode(LEVEL_XML_ELEMENT);
		if (levelXmlNode == null)
		{
			Debug.LogError("Custom level " + levelName + " holds no level!");
			return string.Empty;
		}
		return levelXmlNode.InnerText;
	}

	/// <summary>
	/// The thumbnail of the custom level, or null when it has none.
	/// </summary>
	public static Texture2D GetImageFromLevelName(string levelName)
	{
		string fileText;
		XmlDocument doc = LoadLevelFile(levelName, out fileText);
		if (doc == null)
		{
			return null;
		}

		XmlNode thumbnailNode = doc.DocumentElement.SelectSingleNode(THUMBNAIL_ELEMENT);
		if (thumbnailNode == null || thumbnailNode.InnerText.Trim().Length == 0)
		{
			return null;
		}

		byte[] png;
		try
		{
			png = Convert.FromBase64String(thumbnailNode.InnerText.Trim());
		}
		catch (FormatException)
		{
			Debug.LogError("The thumbnail of custom level " + levelName + " is damaged!");
			return null;
		}

		Texture2D image = new Texture2D(2, 2, TextureFormat.RGB24, false);
		if (!image.LoadImage(png))
		{
			Debug.LogError("The thumbnail of custom level " + levelName + " is not a picture!");
			return null;
		}
		image.name = FILE_PREFIX + levelName;
		image.wrapMode = TextureWrapMode.Clamp;
		return image;
	}

	/// <summary>
	/// Reads and parses level_<name>.mcl. Null (and an error in the log) when it is missing or unreadable.
	/// </summary>
	private static XmlDocument LoadLevelFile(string levelName, out string fileText)
	{
		fileText = null;
		string path = GetFilePath(levelName);

		if (!File.Exists(path))
		{
			Debug.LogError("Level with this name doesn't exist! : " + levelName);
			return null;
		}

		try
		{
			fileText = File.ReadAllText(path);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(fileText);

			string rootName = doc.DocumentElement.Name;
			if (rootName != ROOT_ELEMENT && rootName != LEVEL_ROOT_ELEMENT)
			{
				Debug.LogError("File " + path + " is not a MouseCraft level!");
				return null;
			}
			return doc;
		}
		catch (XmlException e)
		{
			Debug.LogError("Custom level " + levelName + " is damaged: " + e.Message);
		}
		catch (IOException e)
		{
			Debug.LogError("Custom level " + levelName + " can't be read: " + e.Message);
		}
		catch (UnauthorizedAccessException e)
		{
			Debug.LogError("Custom level " + levelName + " can't be read: " + e.Message);
		}
		return null;
	}
	#endregion

	#region PATHS
	private static string GetFilePath(string levelName)
	{
		return Path.Combine(S_Settings.Instance.GetLevelEditorPath(), FILE_PREFIX + levelName + FILE_EXTENSION);
	}
	#endregion
}
