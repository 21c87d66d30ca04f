/*
 * Holds a set of typed settings loaded from an XML file, together with the user's overrides.
 * Loading turns each child of the settings element into a GrSettingsItem, stored both by id and in
 * file order. It then reads user_ plus the lower-cased file name from app storage and applies any
 * values whose id is already known. save writes that user file back with only the items that
 * differ from their defaults. The typed getters return null for unknown ids, and save takes its
 * file name from an earlier load.
 */
using System;
using System.Xml;
using System.Collections.Generic;

public class GrSettings
{
    /// <summary>
    /// User overrides live in a file named with this prefix, and both loading and save use that
    /// same name.
    /// </summary>
    private const string kFileNamePrefix = "user_";

    private Dictionary<string, GrSettingsItem> mDict;
    /// <summary>
    /// Keeps file order, so save writes items in the order they were loaded.
    /// </summary>
    private List<GrSettingsItem> mList;

    private string mFileName;

    public GrSettings()
    {
        mDict = new Dictionary<string, GrSettingsItem>();
        mList = new List<GrSettingsItem>();
    }

    ~GrSettings()
    {
    }

    public void onDataLoaded(object data, string filePath)
    {
        // data is expected to be a TextAsset; anything else reaches the reader as null.
        UnityEngine.TextAsset textAsset = data as UnityEngine.TextAsset;
        GrXmlReader xml = new GrXmlReader(textAsset, filePath);
        loadXml(xml, filePath);
    }

    public void load(string filePath)
    {
        GrDebug.log(string.Format("Loading settings {0}.", filePath));

        GrXmlReader xml = new GrXmlReader(filePath);
        loadXml(xml, filePath);
    }

    public void save()
    {
        GrOutputFile file = new GrOutputFile(kFileNamePrefix + mFileName);

        string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<settings>\n";
        foreach (GrSettingsItem item in mList) {
            // Default values are left out, so resetting a setting removes it from the user file on
            // the next save.
            if( item.value.isDefault() ) {
                continue;
            }
            xml += "  <item>\n";
            xml += string.Format("    <id>{0}</id>\n", item.id);
            switch (item.type) {
            // Each value goes through string.Format, so a bool is written as True or False, which
            // Boolean.TryParse reads back.
            case GrSettingsItem.eType.Float:
                {
                    float val = item.asFloat().value;
                    xml += string.Format("    <value>{0}</value>\n", val);
                    break;
                }
            case GrSettingsItem.eType.Int:
                {
                    int val = item.asInt().value;
                    xml += string.Format("    <value>{0}</value>\n", val);
                    break;
                }
            case GrSettingsItem.eType.Bool:
                {
                    bool val = item.asBool().value;
                    xml += string.Format("    <value>{0}</value>\n", val);
                    break;
                }
            case GrSettingsItem.eType.STring:
                {
                    string val = item.asString().value;
                    xml += string.Format("    <value>{0}</value>\n", val);
                    break;
                }
            default:
                // An unknown item type trips the assert, and the item is still written with an id
                // but no value.
                GrDebug.assert(false);
                break;
            }
            xml += "  </item>\n";
        }
        
        xml += "</settings>\n";
        
        file.write(xml);
        file.close();
    }
    
    public GrSettingsItem get(string id)
    {
        GrSettingsItem item;
        if (!mDict.TryGetValue(id, out item))
            return null;
        return item;
    }

    public List<GrSettingsItem> getList()
    {
        return mList;
    }

    public GrSettingsFloat getFloat(string id)
    {
        GrSettingsItem item = get(id);
        if (item == null)
            return null;
        return item.asFloat();
    }

    public GrSettingsBool getBool(string id)
    {
        GrSettingsItem item = get(id);
        if (item == null)
            return null;
        return item.asBool();
    }

    public GrSettingsInt getInt(string id)
    {
        GrSettingsItem item = get(id);
        if (item == null)
            return null;
        return item.asInt();
    }

    public GrSettingsString getString(string id)
    {
        GrSettingsItem item = get(id);
        if (item == null)
            return null;
        return item.asString();
    }

    private void loadXml(GrXmlReader xml, string filePath)
    {
        // A reader failure is only logged; the settings-element lookup below then decides whether
        // to stop.
        if (!xml.okay) {
            GrDebug.log(string.Format("Error in settings {0}.", filePath));
        }

        XmlDocument doc = xml.getDoc();
        XmlNode node = GrXml.getChild(doc, "settings");
        if (node == null) {
            GrDebug.error(string.Format("settings tag in {0} not found.", filePath));
            return;
        }

        parseNode(node);
        
        // Example: a path ending in Debug.xml gives the user file user_debug.xml.
        mFileName = System.IO.Path.GetFileName(filePath).ToLower();
        string userFilePath = kFileNamePrefix + mFileName;
        GrDebug.log(string.Format("Loading user settings {0}.", userFilePath));
        
        GrInputFile inputFile = new GrInputFile(userFilePath);
        string text = inputFile.getText();
        inputFile.close();

        // Null text means the user file was missing or unreadable, so only the base values apply.
        if( text != null ) {
            XmlTextReader textReader = new XmlTextReader(new System.IO.StringReader(text));
            textReader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, the document loads without fetching any external resources.
            textReader.XmlResolver = null;
            XmlDocument doc2 = new XmlDocument();
            
            bool loadSucceeded = true;
            try {
                doc2.Load(textReader);
            } catch (System.IO.FileNotFoundException e) {
                GrDebug.log(string.Format("Caught exception {0}.", e.ToString()));
                loadSucceeded = false;
            } catch (System.IO.IsolatedStorage.IsolatedStorageException e) {
                GrDebug.log(string.Format("Caught exception {0}.", e.ToString()));
                loadSucceeded = false;
            } catch (XmlException e) {
                GrDebug.log(string.Format("Caught exception {0}.", e.ToString()));
                loadSucceeded = false;
            }

            if( loadSucceeded == true ) {
                XmlNode node2 = GrXml.getChild(doc2, "settings");
                if (node2 == null) {
                    GrDebug.error(string.Format("settings tag in {0} not found.", userFilePath));
                    return;
                }
                
                // Overrides are applied after the base items exist, since only known ids get
                // updated.
                parseUserNodes(node2);
            } else {
                GrDebug.log(string.Format("Failed to load settings {0}.", filePath));
            }
            textReader.Close();
        }
        
        GrDebug.log(string.Format("Loaded settings {0}.", filePath));
    }

    private void parseNode(XmlNode parentNode)
    {
        for (XmlNode node = parentNode.FirstChild; node != null; node = node.NextSibling) {
            GrSettingsItem item = new GrSettingsItem(node);
            // Dictionary.Add throws on a repeated id, whether it repeats within one file or comes
            // from loading a second time into this instance.
            mDict.Add(item.id, item);
            mList.Add(item);
        }
    }
    
    private void parseUserNodes(XmlNode parentNode)
    {
        for (XmlNode node = parentNode.FirstChild; node != null; node = node.NextSibling)  {
            string id = GrXml.getString(node, "id");
            // Nodes without an id, or with an id the base file does not define, are skipped.
            if (id == null)
                continue;
            GrSettingsItem item = get(id);
            if (item == null)
                continue;
            item.setFromUserData(node);
        }
    }
}
