using System.Xml;
using UnityEngine;

// The general config shipped with the content (Core/Config/Default/GeneralConfig.xml: <xml><version>a.b.c</version></xml>):
// Version is the build the shipped config was made for; null when the file is missing.
public static class GeneralConfig
{
    private static string sVersion;

    public static string Version
    {
        get
        {
            if (sVersion == null)
            {
                TextAsset asset = Resources.Load(System.IO.Path.ChangeExtension(HuntUtils.getConfigPath("GeneralConfig.xml"), null), typeof(TextAsset)) as TextAsset;
                if (asset != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(asset.text);
                    XmlNode version = doc["xml"]["version"];
                    sVersion = (version != null) ? version.InnerText.Trim() : null;
                }
            }
            return sVersion;
        }
    }
}
