using UnityEngine;

/// <summary>
/// One entry per trail skin; value is its price, and key selects the PlayerPrefs keys read and
/// written below.
/// </summary>
public class SkinTable
{
    public int key;
    public int type;
    public int value;
    public int refer;

    public SkinTable(int key, int type, int value)
    {
        this.key = key;
        this.type = type;
        this.value = value;
        this.refer = 0;
    }
    public string unlockname;
    /// <summary>
    /// A negative id (the default) checks this entry's own key; unlocked only when the stored value
    /// is exactly 1.
    /// </summary>
    public bool IsUnlocked(int id=-1)
    {
        string levelname = string.Format("SKIN_{0}", id < 0 ? key:id);
        int level = PlayerPrefs.GetInt(levelname, 0);
        return level == 1;
    }

    /// <summary>
    /// The default is 0, so a skin with no stored alarm counts as alarmed.
    /// </summary>
    public bool isAlarmed()
    {
        string strAlarm = string.Format("SKINALARM_{0}", key);
        int alarm = PlayerPrefs.GetInt(strAlarm);
        return alarm == 0;
    }

    /// <summary>
    /// The name is a format prefix joined to the key with an underscore, so it must match the one
    /// passed to ConfirmUnlock.
    /// </summary>
    public bool IsNewUnlocked(string name)
    {
        string levelname = string.Format("{0}_{1}", name, key);
        int level = PlayerPrefs.GetInt(levelname, 0);
        return level == 1;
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
        // Saved at once so a purchase survives a crash.
        PlayerPrefs.Save();
    }

    public void RequestLock()
    {
        ++refer;
    }

    /// <summary>
    /// Clears the new-unlock flag without calling PlayerPrefs.Save.
    /// </summary>
    public void ConfirmUnlock(string name)
    {
        string levelname = string.Format("{0}_{1}", name, key);
        PlayerPrefs.SetInt(levelname, 0);
    }

}
