/*
 * Holds the skin unlock rules and manages the active skin. SkinTable holds one entry's mission
 * type and target. It answers unlock, new-unlock, bought and alarm queries from PlayerPrefs and
 * GameInfo achievement stats, and formats mission text and progress. SkinManager owns the static
 * table of entries and the AI skin groups, restores the saved SKINID in Start and instantiates the
 * matching SkinInfo prefab. For the cohort reported by DalmevanSauce, it also rewrites the table,
 * adds skins 31 to 36 and swaps the prefab list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinTable
{
    public int key = 0;
    /// <summary>
    /// Index into missionDesc, and the stat id passed to GameInfo.GetAchieveGameStat.
    /// </summary>
    public int type = 0;
    /// <summary>
    /// Target the stat must reach; 0 marks an entry that never counts as newly unlocked.
    /// </summary>
    public int value = 0;
    public int refer;
    /// <summary>
    /// Format pattern with {0} for key, assigned by RoadManager or SkinManager at startup;
    /// IsUnlocked and ConfirmUnlock() build their pref key from it.
    /// </summary>
    public string unlockname = "";

    /// <summary>
    /// Indexed by type, with value filling the {0} placeholder; index 0 has no text.
    /// </summary>
    public readonly static string[] missionDesc = new string[]
    {
        "",
        "达到 {0} 点",
        "玩 {0} 局游戏",
        "清空 {0} 经典的挑战",
        "玩 {0} 天",
        "使用 {0} 复活机会",
        "解锁 {0} 皮肤",
        "清空 {0} 速度挑战",
        "清空比赛轨道 {0}",
        "隐藏皮肤",
    };

    public SkinTable(int _key, int _type, int _value)
    {
        key = _key;
        type = _type;
        value = _value;
    }

    public string GetDesc()
    {
        // Types past the end of the array give empty text instead of throwing.
        if (missionDesc.Length > type)
            return string.Format(missionDesc[type], value);
        return "";
    }

    public int GetAchieveCount()
    {
        return MonoSingleton<GameInfo>.Instance.GetAchieveGameStat(type);
    }

    public string GetAchieveString()
    {
        int _achieveCount = MonoSingleton<GameInfo>.Instance.GetAchieveGameStat(type);
        return string.Format("{0}/{1}", _achieveCount, value);
    }

    public float GetAchieveRate()
    {
        // Progress ratio clamped to 1: a stat of 50 against a value of 200 gives 0.25. With value
        // 0 the float division gives infinity, which clamps to 1, or NaN when the stat is also 0.
        float rate = (float)MonoSingleton<GameInfo>.Instance.GetAchieveGameStat(type) / (float)value;
        if (rate > 1)
            rate = 1;

        return rate;
    }

    public bool IsUnlocked()
    {
        // bTestAllSkin reports every entry as unlocked.
        if (!MonoSingleton<SkinManager>.Instance.bTestAllSkin)
        {
            // Only an entry with type 0, a positive value, a nonempty unlockname and its unlock
            // pref equal to 1 skips the stat test and counts as unlocked. Every other case,
            // including type 0 with value 0, depends on the stat reaching value.
            if (type != 0 || value <= 0 || unlockname.Length <= 0 || PlayerPrefs.GetInt(string.Format(unlockname, key), 0) != 1)
                return MonoSingleton<GameInfo>.Instance.GetAchieveGameStat(type) >= value;
        }
        return true;
    }

    public bool IsNewUnlocked(string name)
    {
        // Value-0 entries are excluded, so free starting entries never show as new; for key 7 with
        // the skin pattern, the pref read is UNLOCKEDSKIN_7.
        return IsUnlocked() && value != 0 && PlayerPrefs.GetInt(string.Format(name, key), 0) != 1;
    }

    public void ConfirmUnlock(string name)
    {
        PlayerPrefs.SetInt(string.Format(name, key), 1);
    }

    /// <summary>
    /// Performs the same write as ConfirmUnlock(name) once unlockname holds the manager's pattern.
    /// </summary>
    public void ConfirmUnlock()
    {
        PlayerPrefs.SetInt(string.Format(unlockname, key), 1);
    }

    /// <summary>
    /// By C# overload resolution, calls written as IsUnlocked() bind to the parameterless overload,
    /// so this one is reached only with an explicit id. It reads SKIN_ followed by that id, or by
    /// key when the id is negative.
    /// </summary>
    public bool IsUnlocked(int id=-1)
    {
        string prefKey = string.Format("SKIN_{0}", id < 0 ? key:id);
        int stored = PlayerPrefs.GetInt(prefKey, 0);
        return stored == 1;
    }

    public bool isAlarmed()
    {
        string strAlarm = string.Format("SKINALARM_{0}", key);
        int alarm = PlayerPrefs.GetInt(strAlarm);
        // True when the SKINALARM_ pref is unset or 0.
        return alarm == 0;
    }

    public bool IsBoughtSkin()
    {
        string levelname = string.Format("BUYSKIN_{0}", key);
        int level = PlayerPrefs.GetInt(levelname, 0);
        return level == 1;
    }

    public void SetBoughtSkin()
    {
        string levelname = string.Format("BUYSKIN_{0}", key);
        PlayerPrefs.SetInt(levelname, 1);
        // Saves immediately instead of waiting for PlayerPrefs to flush on quit.
        PlayerPrefs.Save();
    }

    public void RequestLock()
    {
        ++refer;
    }
}


public class SkinManager : MonoSingleton<SkinManager>
{
    /// <summary>
    /// Keyed 1 to 30; keys 25 to 30 carry type 9 and are the ids in hiddenList. Because the table
    /// is static, Start's changes to it survive scene loads.
    /// </summary>
    private static Dictionary<int, SkinTable> table = new Dictionary<int, SkinTable>
    {
        {  1, new SkinTable( 1, 0,   0) },
        {  2, new SkinTable( 2, 0,   0) },
        {  3, new SkinTable( 3, 1, 100) },
        {  4, new SkinTable( 4, 1, 200) },
        {  5, new SkinTable( 5, 1, 500) },
        {  6, new SkinTable( 6, 1,1000) },
        {  7, new SkinTable( 7, 2,  20) },
        {  8, new SkinTable( 8, 2,  30) },
        {  9, new SkinTable( 9, 2,  40) },
        { 10, new SkinTable(10, 2,  50) },
        { 11, new SkinTable(11, 2,  80) },
        { 12, new SkinTable(12, 5,   3) },
        { 13, new SkinTable(13, 5,   5) },
        { 14, new SkinTable(14, 5,  10) },
        { 15, new SkinTable(15, 5,  15) },
        { 16, new SkinTable(16, 7,   5) },
        { 17, new SkinTable(17, 7,  10) },
        { 18, new SkinTable(18, 7,  15) },
        { 19, new SkinTable(19, 8,   3) },
        { 20, new SkinTable(20, 8,   5) },
        { 21, new SkinTable(21, 8,  10) },
        { 22, new SkinTable(22, 8,  15) },
        { 23, new SkinTable(23, 8,  20) },
        { 24, new SkinTable(24, 8,  30) },
        
        { 25, new SkinTable(25, 9, 1) },
        { 26, new SkinTable(26, 9, 2) },
        { 27, new SkinTable(27, 9, 3) },
        { 28, new SkinTable(28, 9, 4) },
        { 29, new SkinTable(29, 9, 5) },
        { 30, new SkinTable(30, 9, 6) },
    };

    /// <summary>
    /// Three groups of ten skin ids, with each id from 1 to 30 in exactly one group.
    /// </summary>
    public static List<List<int>> aiSkinTypeList = new List<List<int>>{
        new List<int>{ 1, 7, 8, 9, 11, 13, 15, 16, 17, 18 },
        new List<int>{ 2, 3, 4, 12, 19, 20, 25, 26, 29, 30 },
        new List<int>{ 5, 6, 10, 14, 21, 22, 23, 24, 27, 28 } };

    /// <summary>
    /// Maps each skin id to the group containing it. The values are the same List objects, so an
    /// Add on aiSkinTypeList shows through every id mapped to that group.
    /// </summary>
    public static Dictionary<int, List<int>> aiSkinList = new Dictionary<int, List<int>> {
        {  1, aiSkinTypeList[0] },
        {  2, aiSkinTypeList[1] },
        {  3, aiSkinTypeList[1] },
        {  4, aiSkinTypeList[1] },
        {  5, aiSkinTypeList[2] },
        {  6, aiSkinTypeList[2] },
        {  7, aiSkinTypeList[0] },
        {  8, aiSkinTypeList[0] },
        {  9, aiSkinTypeList[0] },
        { 10, aiSkinTypeList[2] },
        { 11, aiSkinTypeList[0] },
        { 12, aiSkinTypeList[1] },
        { 13, aiSkinTypeList[0] },
        { 14, aiSkinTypeList[2] },
        { 15, aiSkinTypeList[0] },
        { 16, aiSkinTypeList[0] },
        { 17, aiSkinTypeList[0] },
        { 18, aiSkinTypeList[0] },
        { 19, aiSkinTypeList[1] },
        { 20, aiSkinTypeList[1] },
        { 21, aiSkinTypeList[2] },
        { 22, aiSkinTypeList[2] },
        { 23, aiSkinTypeList[2] },
        { 24, aiSkinTypeList[2] },
        { 25, aiSkinTypeList[1] },
        { 26, aiSkinTypeList[1] },
        { 27, aiSkinTypeList[2] },
        { 28, aiSkinTypeList[2] },
        { 29, aiSkinTypeList[1] },
        { 30, aiSkinTypeList[1] },
    };


    public int[] GetHiddenList()
    {
        // Returns the array itself, not a copy.
        return hiddenList;
    }

    public bool bTestAllSkin = false;

    /// <summary>
    /// Hidden skin ids in day order; UnlockHiddenSkin picks one by day.
    /// </summary>
    private int[] hiddenList = new int[] { 25, 26, 27, 28, 29, 30 };


    private const string NEW_UNLOCK_SKIN = "UNLOCKEDSKIN_{0}";

    public SkinInfo[] skinList;
    public int skinId;

    public SkinInfo curSkinInfo = null;

    public Sprite sprHidden;

    public SkinInfo[] skinTestList;

    /// <summary>
    /// In the NEW_SKINS(V3.7) cohort Init itself takes skinTestList, and the loop below frees
    /// every skin.
    /// </summary>
    private void Start()
    {
        DontDestroyOnLoad(gameObject);

        // The saved id is 1-based and is read before Init, which uses it to pick the prefab.
        skinId = PlayerPrefs.GetInt("SKINID", 1);

        Init();
        // ObjectManager initialises only after curSkinInfo has been instantiated.
        MonoSingleton<ObjectManager>.Instance.Init();

        foreach (KeyValuePair<int, SkinTable> _info in table)
        {
            _info.Value.unlockname = NEW_UNLOCK_SKIN;
            if (DalmevanSauce.GetPlayerCohort() == "NEW_SKINS(V3.7)")
            {
                _info.Value.type = 0;
                _info.Value.value = 0;
            }
        }

        if (DalmevanSauce.GetPlayerCohort() == "NEW_SKINS(V3.7)")
        {
            // Add throws on a duplicate key and the table is static, so this block relies on
            // running once per process.
            table.Add(31, new SkinTable(31, 0, 0));
            table.Add(32, new SkinTable(32, 0, 0));
            table.Add(33, new SkinTable(33, 0, 0));
            table.Add(34, new SkinTable(34, 0, 0));
            table.Add(35, new SkinTable(35, 0, 0));
            table.Add(36, new SkinTable(36, 0, 0));

            // Skin 31 joins group 0 and skins 32 to 36 join group 1, matching the aiSkinList
            // entries added below.
            aiSkinTypeList[0].Add(31);
            aiSkinTypeList[1].Add(32);
            aiSkinTypeList[1].Add(33);
            aiSkinTypeList[1].Add(34);
            aiSkinTypeList[1].Add(35);
            aiSkinTypeList[1].Add(36);

            aiSkinList.Add(31, aiSkinTypeList[0]);
            aiSkinList.Add(32, aiSkinTypeList[1]);
            aiSkinList.Add(33, aiSkinTypeList[1]);
            aiSkinList.Add(34, aiSkinTypeList[1]);
            aiSkinList.Add(35, aiSkinTypeList[1]);
            aiSkinList.Add(36, aiSkinTypeList[1]);
        }
    }

    private void Init()
    {
        // Destroys the previous instantiated copy so that clones don't pile up under the manager.
        if(curSkinInfo != null)
            Destroy(curSkinInfo.gameObject);

        if (DalmevanSauce.GetPlayerCohort() == "NEW_SKINS(V3.7)")
        {
            skinList = skinTestList;
        }

        if (DalmevanSauce.GetPlayerCohort() == "NEW_SHOP")
        {
            // NEW_SHOP looks the prefab up by skinNumber; other cohorts index skinList by
            // position, so skinId must lie in 1..skinList.Length.
            curSkinInfo = Instantiate(FindSkinInfo(skinId), transform);
        }
        else
        {
            curSkinInfo = Instantiate(skinList[skinId - 1], transform);
        }
    }

    public SkinInfo FindSkinInfo(int id)
    {
        for (int i = 0; i < skinList.Length; i++)
        {
            if (skinList[i].skinNumber == id)
            {
                return skinList[i];
            }
        }

        // Unknown ids fall back to the first prefab rather than null.
        return skinList[0];
    }

    public void SetSkin(int id)
    {
        // Ids above skinList.Length are ignored and the current skin stays.
        if (id > skinList.Length)
            return;

        skinId = id;
        
        Init();

        // Maps and objects are rebuilt only after Init has replaced curSkinInfo, and usePreShow is
        // set before ObjectManager.Init runs.
        MonoSingleton<StageManager>.Instance.InitMaps();
        ObjectManager.usePreShow = true;
        MonoSingleton<ObjectManager>.Instance.Init();

        MonoSingleton<UI>.Instance.skin.hasChanged = true;

        PlayerPrefs.SetInt("SKINID", skinId);
        GameInfo.LogEventUseSkin();
    }

    public SkinInfo GetSkinInfo(int id)
    {
        // Valid ids are 1..skinList.Length, so id 0 or skinList.Length + 1 returns null.
        if (id - 1 >= skinList.Length)
            return null;

        if (id - 1 < 0)
            return null;

        return skinList[id - 1];
    }

    public SkinTable GetTable(int id)
    {
        if (!table.ContainsKey(id))
            return null;

        return table[id];
    }

    public int GetMaxCount()
    {
        return table.Count;
    }

    public int GetUnlockedCount()
    {
        int count = 0;

        foreach (KeyValuePair<int, SkinTable> _info in table)
        {
            if (_info.Value.IsUnlocked())
                count++;
        }

        return count;
    }
    
    /// <summary>
    /// Returns a count of the entries that are unlocked, have a nonzero value and lack their
    /// UNLOCKEDSKIN_ pref.
    /// </summary>
    public int HasNewUnlockSkin()
    {
        int count = 0;

        foreach (KeyValuePair<int, SkinTable> _info in table)
        {
            if (_info.Value.IsNewUnlocked(NEW_UNLOCK_SKIN))
                count++;
        }

        return count;
    }

    /// <summary>
    /// Writes the UNLOCKEDSKIN_ pref as 1 for each new entry, so those entries stop counting in
    /// HasNewUnlockSkin.
    /// </summary>
    public void ConfirmNewUnlockSkin()
    {
        foreach (KeyValuePair<int, SkinTable> _info in table)
        {
            if (_info.Value.IsNewUnlocked(NEW_UNLOCK_SKIN))
                _info.Value.ConfirmUnlock(NEW_UNLOCK_SKIN);
        }
    }

    /// <summary>
    /// Returns the first new entry in dictionary enumeration order, or 0, which is not a key.
    /// </summary>
    public int GetNewUnlockSkinId()
    {
        foreach (KeyValuePair<int, SkinTable> _info in table)
        {
            if (_info.Value.IsNewUnlocked(NEW_UNLOCK_SKIN))
                return _info.Value.key;
        }

        return 0;
    }

    public void UnlockHiddenSkin(int day)
    {
        // Only index day - 1 matches: day 1 unlocks skin 25, day 6 unlocks skin 30, and days
        // outside 1..6 do nothing.
        for (int i = 0; i < hiddenList.Length; i++)
        {
            if (i == (day - 1))
            {
                int hiddenSkinId = hiddenList[i];
                var skinTable = GetTable(hiddenSkinId);
                // ConfirmUnlock() builds its pref key from unlockname, so this relies on Start
                // having assigned it.
                if (skinTable != null)
                    skinTable.ConfirmUnlock();
                break;
            }
        }
    }
}
