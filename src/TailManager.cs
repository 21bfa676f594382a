/*
 * Keeps a static price table for twelve tail skins, keyed 1 to 12, and a serialized array of tail
 * entries indexed from 1, and tracks which tail is selected. Awake reads the saved id from
 * PlayerPrefs, resolves curInfo from the array, then gives each table entry the unlock key format.
 * SetSkin changes the selection, refreshes the player's tail and saves the id. The counting and
 * lookup methods walk the table and ask each entry about its unlock state. The table and the
 * coin-mode flag are static, so they outlive any single instance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TailInfo : MonoBehaviour
{
    public Sprite icon;
    public GameObject tail;
}

public class TailManager : MonoSingleton<TailManager> {
    /// <summary>
    /// Static, so a price change made by InitTablePriceForCoinMode carries over to later instances.
    /// </summary>
    static Dictionary<int, SkinTable> table = new Dictionary<int, SkinTable>
    {
        {1, new SkinTable(1, 0, 0) },
        {2, new SkinTable(2, 0, 10) },
        {3, new SkinTable(3, 0, 10) },
        {4, new SkinTable(4, 0, 10) },
        {5, new SkinTable(5, 0, 10) },
        {6, new SkinTable(6, 0, 50) },
        {7, new SkinTable(7, 0, 50) },
        {8, new SkinTable(8, 0, 50) },
        {9, new SkinTable(9, 0, 50) },
        {10, new SkinTable(10, 0, 100) },
        {11, new SkinTable(11, 0, 100) },
        {12, new SkinTable(12, 0, 100) },
    };

    public TailInfo[] list;
    public int tailId;
    public TailInfo curInfo;
    private const string NEW_UNLOCK_SKIN = "UNLOCKEDTAIL_{0}";

    static bool bInitedCoinMode = false;

    private void Awake()
    {
        // Defaults to 1 when nothing is saved. Init needs an id between 1 and list.Length.
        tailId = PlayerPrefs.GetInt("TAILID", 1);
        Init();

        foreach (var item in table)
        {
            item.Value.unlockname = NEW_UNLOCK_SKIN;
        }
    }

    /// <summary>
    /// Multiplies every price by 10 only once per run, so a price of 50 becomes 500 rather than
    /// 5000 on repeat calls. If GameInfo.bUseCoin is false, the flag stays unset and a later call
    /// can still apply the change.
    /// </summary>
    public void InitTablePriceForCoinMode()
    {
        if (bInitedCoinMode)
            return;
        
        if (GameInfo.bUseCoin)
        {
            foreach (var item in table)
            {
                item.Value.value = item.Value.value * 10;
            }
            bInitedCoinMode = true;
        }
        
    }

    private void Init()
    {
        // tailId is 1-based, so id 1 maps to list[0].
        curInfo = list[tailId - 1];
    }

    public void SetSkin(int id)
    {
        // Ids above list.Length are ignored. Otherwise curInfo is updated before Player.InitTail
        // runs, so the player picks up the new tail, and the id is saved afterwards.
        if(id>list.Length)
        {
            return;
        }
        tailId = id;
        Init();
        Player.Instance.InitTail();
        PlayerPrefs.SetInt("TAILID", tailId);
    }

    public TailInfo GetInfo(int id)
    {
        if(id>list.Length)
        {
            return null;
        }
        // Returns null outside 1..list.Length; with 12 entries, both 0 and 13 give null.
        if(id<=0)
        {
            return null;
        }
        return list[id - 1];
    }

    public SkinTable GetTable(int id)
    {
        // Unknown ids return null instead of throwing KeyNotFoundException.
        if (!table.ContainsKey(id)) return null;

        return table[id];
    }

    public int GetMaxCount()
    {
        return table.Count;
    }

    public int GetUnlockedCount()
    {
        int count = 0;
        foreach (var item in table)
        {
            if (item.Value.IsUnlocked())
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns how many entries report a new unlock under the NEW_UNLOCK_SKIN key, so callers can
    /// treat any nonzero result as true.
    /// </summary>
    public int HasNewUnlockSkin()
    {
        int count = 0;
        foreach(var item in table)
        {
            if(item.Value.IsNewUnlocked(NEW_UNLOCK_SKIN))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Confirms each newly unlocked entry so that later HasNewUnlockSkin calls stop counting it.
    /// </summary>
    public void ConfirmNewUnlockSkin()
    {
        foreach (var item in table)
        {
            if(item.Value.IsNewUnlocked(NEW_UNLOCK_SKIN))
            {
                item.Value.ConfirmUnlock(NEW_UNLOCK_SKIN);
            }
        }
    }

    /// <summary>
    /// Returns the key of the first newly unlocked entry in dictionary enumeration order, or 0 when
    /// there is none.
    /// </summary>
    public int GetNewUnlockSkinId()
    {
        foreach (var item in table)
        {
            if (item.Value.IsNewUnlocked(NEW_UNLOCK_SKIN))
            {
                return item.Value.key;
            }
        }
        return 0;
    }
}
