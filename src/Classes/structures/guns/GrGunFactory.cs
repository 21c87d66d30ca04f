/*
 * Holds every gun's parsed settings, keyed by gun name, together with the scope catalogue, and
 * builds in-game gun objects from them. Data arrives through two load callbacks: onGunDataLoaded
 * parses the guns element of an XML asset into GrGunData entries, and onScopeDataLoaded passes the
 * scope file to the scope manager. loadResources registers a gun's model, scope model and
 * bullet-time model, and createGun instantiates the gun, adds its scope and upgrade, parents it to
 * the active camera and hides it. Both fill in the same defaults: a null upgrade becomes basic and
 * a null scope becomes the gun's default scope.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrGunFactory : GrSingleton<GrGunFactory>
{
    public GrGunFactory ()
    {
        mGunDataDict = new Dictionary<string, GrGunData>();
        mScopeManager = new GrGunScopeMangager();
    }

    /// <summary>
    /// name must be a loaded gun: the dictionary indexer throws KeyNotFoundException otherwise,
    /// unlike getData, which returns null.
    /// </summary>
    public GrGun createGun(string name, string upgrade, string scope)
    {
        string objectName = mGunDataDict[name].gameObjectName;

        GrGameObjectFactory objectFactory = GrSingleton<GrGameObjectFactory>.getInstance();
        GrGameObject gameObject = objectFactory.createGameObject(objectName);
        GrGun gun = new GrGun(gameObject, mGunDataDict[name]);        

        // A null scope means the gun's default scope, while an empty string means no scope; a
        // scope id the manager cannot find also leaves the gun without a scope.
        if (scope == null)
        {
            scope = mGunDataDict[name].defaultScope;
        }

        if (scope != string.Empty)
        {
            GrGunScope gunScope = mScopeManager.getScopeById(scope);
            if (gunScope != null)
            {
                gun.addScope(gunScope);
            }
        }

        if (upgrade == null)
        {
            upgrade = "basic";
        }

        gun.setUpgrade(upgrade);
        
        // The gun hangs under the active camera and takes the main camera's layer, so it renders
        // with the first-person view.
        gun.setTransformParent(GrSingleton<GrCameraManager>.getInstance().getActive().getTransform());
        GrUnity.setLayerRecursively(gun.getGunObject().gameObject,Camera.main.gameObject.layer);
                
        // Local offset under the camera; NormalBow guns use their own offset instead. The initial
        // rotation is set only after the position is final.
        gun.initialLocalPosition = new Vector3(0.04f, -1.735f, -0.15f);        
        if (gun.getData().fireType == GrGunData.eFireType.NormalBow)
        {
            gun.initialLocalPosition = new Vector3(0.003f, -1.675f, -0.24f);
        }
        gun.setInitialRotation();

        // Guns come back hidden; GrGunManager.setActive shows one when it becomes current.
        gun.setVisible(false);
        return gun;
    }

    public GrGunData getData(string item)
    {
        GrGunData gunData;

        if (!mGunDataDict.TryGetValue(item, out gunData))
        {
            return null;
        }

        return gunData;
    }

    /// <summary>
    /// Both this and guns return a fresh array, so changing the array leaves the dictionary
    /// untouched.
    /// </summary>
    public GrGunData[] getAllGunsData()
    {
        List<GrGunData> gunsList = new List<GrGunData>( mGunDataDict.Values);
        return gunsList.ToArray();
    }

    public GrGunScope getScopeData(string scopeId)
    {
        if (!string.IsNullOrEmpty(scopeId))
        {
            return mScopeManager.getScopeById(scopeId);
        }
        return null;
    }

    /// <summary>
    /// Null when the gun is unknown, has no default scope, or its scope id is not found.
    /// </summary>
    public GrGunScope getDefaultScope(string gunId)
    {
        GrGunData gun = getData(gunId);
        if(gun != null && !string.IsNullOrEmpty(gun.defaultScope))
        {
            return getScopeData(gun.defaultScope);
        }
        return null;
    }
    
    /// <summary>
    /// Registers the assets that createGun needs for the same arguments, using the same null
    /// defaults. The requested upgrade must exist in the gun's data, because getUpgrade returns
    /// null otherwise and bulletTimeModel is then read from it. A non-empty scope must also be
    /// known to the scope manager, as the assert message states.
    /// </summary>
    public void loadResources(string name, string upgrade, string scope)
    {
        string objectName = mGunDataDict[name].gameObjectName;
        
        GrGameObjectFactory objectFactory = GrSingleton<GrGameObjectFactory>.instance;
        
        objectFactory.addToResourceManager(objectName);

        if (upgrade == null)
        {
            upgrade = "basic";
        }

        if (scope == null)
        {
            scope = mGunDataDict[name].defaultScope;            
        }

        GrGunData gunData = mGunDataDict[name];
        GrGunUpgrade gunUpgrade = gunData.getUpgrade(upgrade);

        if (scope != string.Empty)
        {
            GrGunScope gunScope = mScopeManager.getScopeById(scope);
            GrDebug.assert(gunScope != null, string.Format("Cannot find scope {0} for gun {1}." ,scope,name));
            GrSingleton<GrResourceManager>.instance.addResource(gunScope.modelName);
        }
                
        string modelPath = gunUpgrade.bulletTimeModel;
        objectFactory.addToResourceManager(modelPath);
    }
    
    /// <summary>
    /// Only the gun table is emptied; the scopes and the default weapon icon path stay.
    /// </summary>
    public void clear()
    {
        mGunDataDict.Clear();
    }

    public void onGunDataLoaded(object assetData, string assetPath)
    {
        TextAsset textAsset = assetData as TextAsset;

        GrXmlReader xmlReader = new GrXmlReader(textAsset, assetPath);
        XmlDocument doc = xmlReader.getDoc();

        // Expects the guns element directly under a root element named xml.
        parseObjects(doc["xml"]["guns"]);
    }
    
    public void onScopeDataLoaded(object assetData, string assetPath)
    {
        TextAsset textAsset = assetData as TextAsset;
        mScopeManager.loadPropFile(textAsset, assetPath);
    }

    /// <summary>
    /// A gun name that is already present is replaced, so a second data file overrides the entries
    /// it repeats.
    /// </summary>
    private void parseObjects(XmlNode node)
    {
        for (XmlNode entry = node.FirstChild; entry != null; entry = entry.NextSibling)
        {
            if ((entry).Name == "gun")
            {
                GrGunData gunData = new GrGunData(entry);
                mGunDataDict[gunData.name] = gunData;
            }
        }

        // When the element is absent, the previous path stays, or null if none was ever loaded.
        if (node["default_weapon_icon_path"] != null)
        {
            mDefaultWeaponIconPath = node["default_weapon_icon_path"].InnerXml;
        }
    }

    public string defaultWeaponIconPath
    {
        get { return mDefaultWeaponIconPath; }        
    }

    private Dictionary<string, GrGunData> mGunDataDict;
    private GrGunScopeMangager mScopeManager;
    string mDefaultWeaponIconPath;

    public GrGunData[] guns
    {
        get {
            GrGunData[] gunDataArray = new GrGunData[mGunDataDict.Count];
            mGunDataDict.Values.CopyTo(gunDataArray, 0);
            return gunDataArray;
        }
    }
}
