/*
 * Persistent singleton that tracks the selected road and its unlock rules. A static table keyed 1
 * to 15 gives each road a mission type and target, which SkinTable evaluates, while roadList holds
 * the RoadInfo assets by 1-based position. The chosen id is saved under ROADID and restored in
 * Awake. Each method here that changes roadId then calls Init, so curRoadInfo follows it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : MonoSingleton<RoadManager>
{
    /// <summary>
    /// Entries are key, mission type (an index into SkinTable.missionDesc and a GameInfo stat id)
    /// and target value; road 1 is type 0 with value 0.
    /// </summary>
    private static Dictionary<int, SkinTable> table = new Dictionary<int, SkinTable>
    {
        {  1, new SkinTable( 1, 0,   0) },
        {  2, new SkinTable( 2, 3,   1) },
        {  3, new SkinTable( 3, 3,   5) },
        {  4, new SkinTable( 4, 3,   8) },
        {  5, new SkinTable( 5, 3,  12) },
        {  6, new SkinTable( 6, 3,  15) },
        {  7, new SkinTable( 7, 4,   2) },
        {  8, new SkinTable( 8, 4,   3) },
        {  9, new SkinTable( 9, 4,   5) },
        { 10, new SkinTable(10, 4,   7) },
        { 11, new SkinTable(11, 4,  14) },
        { 12, new SkinTable(12, 4,  21) },
        { 13, new SkinTable(13, 2, 100) },
        { 14, new SkinTable(14, 2, 120) },
        { 15, new SkinTable(15, 2, 150) },
    };

    private const string NEW_UNLOCK_SKIN = "UNLOCKEDROAD_{0}";

    public RoadInfo[] roadList;
    public int roadId;
    public RoadInfo curRoadInfo;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        roadId = PlayerPrefs.GetInt("ROADID", 1);

        Init();

        // Road unlock prefs use the UNLOCKEDROAD_ pattern, which differs from the skin pattern
        // UNLOCKEDSKIN_, so road 4 reads and writes UNLOCKEDROAD_4.
        foreach(KeyValuePair<int, SkinTable> _info in table)
            _info.Value.unlockname = NEW_UNLOCK_SKIN;
    }

    private void Init()
    {
        // Precondition: roadId must lie between 1 and roadList.Length, because it indexes roadList
        // directly.
        curRoadInfo = roadList[roadId - 1];
    }

    public void SetSkin(int id)
    {
        if (id > roadList.Length)
            return;

        roadId = id;

        Init();

        // ApplyRoadMaterial runs only after Init has replaced curRoadInfo, and the id is persisted
        // last.
        MonoSingleton<StageManager>.Instance.ApplyRoadMaterial();

        PlayerPrefs.SetInt("ROADID", roadId);
    }

    public RoadInfo GetInfo  (int id)
    {
        // Valid ids are 1 through roadList.Length; anything else returns null.
        if (id > roadList.Length)
            return null;

        if (id < 1)
            return null;

        return roadList[id - 1];
    }

    public SkinTable  GetTable(int id)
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
    /// Returns a count, not a flag: the roads that pass IsUnlocked, have a nonzero value and whose
    /// UNLOCKEDROAD_ pref is not yet 1.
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
    /// Writes the pref to 1 for every currently new road, so those roads stop counting in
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
    /// Returns the first new road the dictionary enumerates, or 0 when none is new; 0 is not a
    /// table key.
    /// </summary>
    public int GetNewUnlockSkinId()
    {
        foreach(KeyValuePair<int, SkinTable> _info in table)
        {
            if (_info.Value.IsNewUnlocked(NEW_UNLOCK_SKIN))
                return _info.Value.key;
        }

        return 0;
    }

    public void SetNextRoad()
    {
        // Wraps by table size: with 15 entries, road 3 becomes 4 and road 15 becomes 1, so
        // roadList needs at least table.Count entries.
        roadId = roadId % table.Count + 1;
        Init();

        PlayerPrefs.SetInt("ROADID", roadId);
    }

    public void ResetNextRoad()
    {
        roadId = 1;
        Init();

        PlayerPrefs.SetInt("ROADID", roadId);
    }
}
