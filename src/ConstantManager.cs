/*
 * Holds integer game constants keyed by string, starting from built-in defaults that an XML file
 * can override at startup. The static accessor finds or creates one persistent instance, Awake
 * keeps the first and destroys later copies, and OnDestroy clears the reference. After a load it
 * broadcasts OnLoadingConstant through the UI root, passing itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Linq;

public class ConstantManager : MonoBehaviour
{
    private Dictionary<string, int> mDictionary ;
    public ConstantManager()
    {
        // Defaults set here stay in effect for any key the XML file does not mention, and also
        // when no file exists.
        mDictionary = new Dictionary<string, int>()
        {
            { "1_life", 50 },
            { "5_life", 150 },
            { "20_gold", 10 },
            { "50_gold", 25 },
            { "100_gold", 50 },
        };
    }
    private static ConstantManager mInstance = null;
    public static ConstantManager instance
    {
        get
        {
            // AddComponent runs Awake before the assignment below returns, so Awake registers the
            // new component itself.
            if (mInstance == null) {
                mInstance = FindObjectOfType(typeof(ConstantManager)) as ConstantManager;
                if (mInstance == null) {
                    GameObject obj = new GameObject("_ConstantManager");
                    DontDestroyOnLoad(obj);
                    mInstance = obj.AddComponent<ConstantManager>();
                }
            }
            return mInstance;
        }
    }

    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Any later instance destroys its whole GameObject, so the registered one stays the
            // only one.
            Destroy(gameObject);
        }
    }
    void OnDestroy()
    {
        if (mInstance == this)
            mInstance = null;
    }
    void Load()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(constItem[]), new XmlRootAttribute() { ElementName = "items" });
        // Relative path resolves against the process working directory; Start loads only when the
        // file is there.
        Dictionary<string, int> dictionary;
        using (StreamReader sr = new StreamReader("TestConst.xml"))
            dictionary = ((constItem[])serializer.Deserialize(sr)).ToDictionary(i => i.id, i => i.value);
        foreach (KeyValuePair<string, int> item in dictionary)
        {
            // File values replace defaults that share a key, and unknown keys are added.
            if (mDictionary.ContainsKey(item.Key)) {
                mDictionary[item.Key] = item.Value;
            }
            else {
                mDictionary.Add(item.Key, item.Value);
            }
            Debug.Log(item.Key + "  " + item.Value);
        }
        UIRoot.Broadcast("OnLoadingConstant", this);
    }
    // Use this for initialization
    void Start()
    {
        if (File.Exists("TestConst.xml"))
            Load();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public int Get(string key)
    {
        // Unknown keys yield 0 rather than throwing, so a missing key looks the same as a stored
        // zero.
        return mDictionary.ContainsKey(key) ? mDictionary[key] : 0;
    }
}

public class constItem
{
[XmlAttribute]public string id;
[XmlAttribute]public int value;
}
