/*
 * Singleton that survives scene loads and keeps one ObjectPool per string key. Init clears the old
 * pools and rebuilds the static key-to-prefab table from the current skin in SkinManager and from
 * inspector fields. It then creates a child holder with an ObjectPool for each key and fills it
 * with a preset number of copies. Callers take objects with GetObject and return them with
 * PushObject, either at once or after a delay. HideAll deactivates the objects sitting idle in the
 * pools. Keys are exact strings and must match those listed in Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectManager : MonoSingleton<ObjectManager>
{
    /// <summary>
    /// Name and size of one pool, used only to build the list in Init.
    /// </summary>
    public class PoolInfo
    {
        public string name { get; set; }
        public int count { get; set; }
    }

    // 오브젝트 테이블
    private Dictionary<string, ObjectPool> poolList = new Dictionary<string, ObjectPool>();

    /// <summary>
    /// Static, so its value survives Clear and applies to every pool built by the next Init.
    /// </summary>
    public static bool usePreShow = true;

    public GameObject dash;

    public GameObject fxSplash;
    public GameObject fxBallGlow;
    public GameObject fxGlowParticle;
    public GameObject fxPoint;

    public GameObject wordLR;
    public GameObject wordObject;

    public GameObject obstacleLR;
    public GameObject obstacle;
    public GameObject avoidArea;
    public GameObject gateLR;

    public GameObject areaGimmick;

    public GameObject city;
    public GameObject coin;

    void Awake()
    {
            // Keeps the manager, and with it every pool holder and pooled child, alive across
            // scene loads.
            DontDestroyOnLoad(transform.gameObject);
     }

    /// <summary>
    /// Static and keyed by the same names as the pools. GetPrefab reads it with the indexer, so
    /// each name listed in Init needs an entry here or a KeyNotFoundException is thrown.
    /// </summary>
    static private Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Skin-dependent keys read SkinManager.Instance.curSkinInfo when Init runs, so a skin change
    /// reaches the pools only after another Init.
    /// </summary>
    private void InitPrefabs()
    {
        prefabDict["RedSphere"] = SkinManager.Instance.curSkinInfo.ball1;
        prefabDict["GreenSphere"] = SkinManager.Instance.curSkinInfo.ball2;
        prefabDict["YellowSphere"] = SkinManager.Instance.curSkinInfo.ball3;
        prefabDict["PurpleSphere"] = SkinManager.Instance.curSkinInfo.ball4;
        prefabDict["Jump_Box_Red"] = SkinManager.Instance.curSkinInfo.jumpbox1;
        prefabDict["Jump_Box_Green"] = SkinManager.Instance.curSkinInfo.jumpbox2;
        prefabDict["Jump_Box_Yellow"] = SkinManager.Instance.curSkinInfo.jumpbox3;
        prefabDict["Jump_Box_Purple"] = SkinManager.Instance.curSkinInfo.jumpbox4;
        prefabDict["RedCombo"] = SkinManager.Instance.curSkinInfo.combo1;
        prefabDict["GreenCombo"] = SkinManager.Instance.curSkinInfo.combo2;
        prefabDict["YellowCombo"] = SkinManager.Instance.curSkinInfo.combo3;
        prefabDict["PurpleCombo"] = SkinManager.Instance.curSkinInfo.combo4;
        prefabDict["ComboLR"] = SkinManager.Instance.curSkinInfo.comboLR;
        prefabDict["BallLR"] =  SkinManager.Instance.curSkinInfo.ballLR;

        prefabDict["Dash"] = dash;

        prefabDict["FxSplash"] = fxSplash;
        prefabDict["FxBallGlow"] = fxBallGlow;
        prefabDict["FxGlowParticle"] = fxGlowParticle;
        prefabDict["FxPoint"] = fxPoint;

        prefabDict["WordLR"] = wordLR;
        prefabDict["WordObject"] = wordObject;

        prefabDict["ObstacleLR"] = obstacleLR;
        prefabDict["Obstacle"] = obstacle;
        prefabDict["AvoidArea"] = avoidArea;
        prefabDict["GateLR"] = gateLR;

        prefabDict["AreaGimmick"] = areaGimmick;
        prefabDict["CoinLR"] = coin;
        prefabDict["City"] = city;
    }

    /// <summary>
    /// Builds 28 pools holding 443 objects in total, for example 30 for each sphere and jump box
    /// colour, 5 for each Fx key and 3 for City.
    /// </summary>
    public void Init()
    {
        // Clear comes first because poolList.Add throws on a key that is already present, and
        // because it destroys the previous pools' objects.
        Clear();

        InitPrefabs();

        List<PoolInfo> poolInfos = new List<PoolInfo>();
        poolInfos.Add(new PoolInfo() { name = "RedSphere", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "GreenSphere", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "YellowSphere", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "PurpleSphere", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "Jump_Box_Red", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "Jump_Box_Green", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "Jump_Box_Yellow", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "Jump_Box_Purple", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "GreenCombo", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "RedCombo", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "YellowCombo", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "PurpleCombo", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "ComboLR", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "BallLR", count = 30 });
        poolInfos.Add(new PoolInfo() { name = "Dash", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "FxSplash", count = 5 });
        poolInfos.Add(new PoolInfo() { name = "FxBallGlow", count = 5 });
        poolInfos.Add(new PoolInfo() { name = "FxGlowParticle", count = 5 });
        poolInfos.Add(new PoolInfo() { name = "FxPoint", count = 5 });
        poolInfos.Add(new PoolInfo() { name = "WordLR", count = 5 });
        poolInfos.Add(new PoolInfo() { name = "WordObject", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "ObstacleLR", count = 5 });
        poolInfos.Add(new PoolInfo() { name = "Obstacle", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "AvoidArea", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "GateLR", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "AreaGimmick", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "CoinLR", count = 10 });
        poolInfos.Add(new PoolInfo() { name = "City", count = 3 });


        // The first pass only creates the empty pool holders, each named after its key, parented
        // under this manager and moved to local x = -1000.
        foreach (PoolInfo info in poolInfos)
        {
            GameObject obj = new GameObject();
            obj.transform.SetParent(transform);
            obj.transform.localPosition = new Vector3(-1000, 0, 0);
            obj.AddComponent<ObjectPool>();
            obj.name = info.name;
            obj.GetComponent<ObjectPool>().poolCount = info.count;

            poolList.Add(info.name, obj.GetComponent<ObjectPool>());
        }

        // The second pass sets prefab and poolItemName before Initialize, because Initialize
        // instantiates the prefab once per item.
        foreach (var key in poolList)
        {
            ObjectPool pool = key.Value;

            pool.prefab = GetPrefab(key.Key);
            pool.poolItemName = key.Key;
            // usePreShow is true on the first Init and again after SkinManager.SetSkin sets it;
            // it is cleared below, so other Inits skip the delayed hide.
            pool.Initialize(pool.transform);

        }

        // 첫 시작 끊김 현상 방지를 위해서
        usePreShow = false;
    }

    /// <summary>
    /// Destroys each pool holder together with the objects still under it, then empties both
    /// tables, so GetObject returns null until Init runs again.
    /// </summary>
    public void Clear()
    {
        foreach (var key in poolList)
        {
            Destroy(key.Value.gameObject);
        }

        poolList.Clear();
        prefabDict.Clear();
    }

    GameObject GetPrefab(string name)
    {
        return prefabDict[name];
    }

    /// <summary>
    /// Returns null for an unknown key. A known key never runs dry, because PopFromPool creates a
    /// new item when the pool is empty. The item comes back in whatever active state it had, so the
    /// caller activates it.
    /// </summary>
    public GameObject GetObject(string name)
    {
        if (poolList.ContainsKey(name))
        {
            return poolList[name].PopFromPool();
        }
        return null;
    }

    /// <summary>
    /// An unknown key is ignored and obj is left as it is.
    /// </summary>
    public void PushObject(string name, GameObject obj)
    {
        if (poolList.ContainsKey(name))
        {
            poolList[name].PushToPool(obj);
        }
    }

    /// <summary>
    /// The coroutine runs on this manager and waits delayTime seconds of scaled time through
    /// WaitForSeconds before pushing.
    /// </summary>
    public void PushObject(string name, GameObject obj, float delayTime)
    {
        StartCoroutine(Push(name, obj, delayTime));
    }

    IEnumerator Push(string name, GameObject obj, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        PushObject(name, obj);
    }

    /// <summary>
    /// Only deactivates items currently in the pools; objects handed out by GetObject are not
    /// tracked and stay as they are.
    /// </summary>
    public void HideAll()
    {
        foreach (var key in poolList)
        {
            key.Value.HideAll();
        }
    }

    public void HideAll(string name)
    {
        if (poolList.ContainsKey(name))
        {
            poolList[name].HideAll();
        }
    }
}
