using UnityEngine;
using System.Xml;

// One <key id="name"><English>text</English><French>...</French></key> of a localization file: the text in the
// current language, else the default one; the language "keys" (Unknown) shows "file:key".
public class GrLocalizationEntry
{
	public GrLocalizationEntry(GrLocalizationFile file, SystemLanguage language, SystemLanguage defLanguage, XmlNode node)
	{
		mKey = node.Attributes["id"].Value;
		XmlNode textNode = null;
		if (language != SystemLanguage.Unknown)
		{
			textNode = node[language.ToString()] ?? node[defLanguage.ToString()];
		}
		mText = (textNode != null) ? textNode.InnerText : file.name + ":" + mKey;
	}

	public string key
	{
		get { return mKey; }
	}

	public string text
	{
		get { return mText; }
	}

	string mKey;
	string mText;
}
