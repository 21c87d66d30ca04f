/*
 * Loads an XML document from a Unity text asset, either looked up under Resources by path or
 * passed in directly, and exposes it with an okay flag. The flag is true only when the asset
 * exists, is non-empty and parses without one of the caught exceptions. Failures are logged, and
 * getDoc then returns an empty document.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using UnityEngine;

class GrXmlReader {
    XmlDocument mXmlDoc;
    bool mIsOkay;

    public GrXmlReader(string filePath) {
        // Resources.Load takes paths without extensions, so Data/settings.xml is looked up as
        // Data/settings.
        var baseName = Path.ChangeExtension(filePath, null);
        var textAsset = Resources.Load(baseName, typeof(TextAsset)) as TextAsset;
        internalLoad(textAsset, filePath);
    }

    public GrXmlReader(TextAsset textAsset, string filePath) {
        internalLoad(textAsset, filePath);
    }

    public XmlDocument getDoc() {
        return mXmlDoc;
    }

    public bool okay => mIsOkay;

    private void internalLoad(TextAsset textAsset, string filePath) {
        mIsOkay = false;

        mXmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        mXmlDoc.XmlResolver = null;

        GrDebug.log($"Loading XML File: {filePath}...");

        if (textAsset == null) {
            GrDebug.error($"Failed to load text assest '{filePath}'.\n");
            return;
        }

        if (textAsset.bytes.Length == 0) {
            GrDebug.log($"Text assest '{filePath}' has zero size.\n");
            return;

        }

        var stream = new MemoryStream(textAsset.bytes);
        if (stream == null) {
            GrDebug.log($"Failed to create memory stream.");
            return;
        }

        stream.Seek(0, SeekOrigin.Begin);

        // if we got here everything is okay
        mIsOkay = true;

        // The flag is set before loading and cleared by each handler, so it ends false on any
        // caught parse failure.
        try {
            mXmlDoc.Load(stream);
        }
        catch (FileNotFoundException ex) {
            GrDebug.log($"Exception: {ex}");
            mIsOkay = false;
        }
        catch (IsolatedStorageException ex) {
            GrDebug.log($"Exception: {ex}");
            mIsOkay = false;
        }
        catch (XmlException ex) {
            GrDebug.log($"Exception: {ex}");
            mIsOkay = false;
        }
        catch (System.ArgumentOutOfRangeException ex) {
            GrDebug.log($"Exception: {ex}");
            mIsOkay = false;
        }

        if (mIsOkay) {
            GrDebug.log($"Loaded XML {filePath} with size {textAsset.bytes.Length}.");
        }
        else {
            GrDebug.error($"Failed to load XML {filePath} with size {textAsset.bytes.Length}.");
        }
    }
}
