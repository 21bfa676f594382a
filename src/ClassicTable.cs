/*
 * Holds one classic stage's goal and turns it into a description, a score-type setting and a
 * persisted clear flag. type indexes missionDesc and picks the scoring in OnStart, and value is
 * the score to reach. Clears live in PlayerPrefs under CLASSIC_ followed by the key.
 */
using UnityEngine;

public class ClassicTable : ChallengeInfo
{
    public static string[] missionDesc = new string[] { "", "打破 {0} 红球", " {0} 分", " {0} 分 \n少于 {1}秒", "改变球的颜色\n {0} 次" };

    public int key;
    public int type;
    public int value;
    public int speed;
    public int time;
    public ClassicTable(int _key, int _type, int _value, int _speed, int _time)
    {
        key = _key;
        type = _type;
        value = _value;
        speed = _speed;
        time = _time; 
    }
    public override string GetDesc()
    {
        if (missionDesc.Length > type)
        {
            // value fills {0} and time fills {1}, so entry 3 (type 3, value 230, time 30) fills
            // both. A type past the array end gives an empty string.
            return string.Format(missionDesc[type], value, time);
        }
        else
        {
            return "";
        }
    }

    public override string GetTitle()
    {
        return string.Format("Classic {0}", key);
    }

    public override string GetTitle(int number)
    {
        return string.Format("Classic {0}", number);
    }

    public void OnStart()
    {
        // Only types 1 and 4 change scoreType; other types leave it as it was.
        switch (type)
        {
            case 1: // RED BALL
                Player.Instance.scoreType = Player.ScoreType.REDBALL;
                break;

            case 4: // Jump
                Player.Instance.scoreType = Player.ScoreType.JUMP;
                break;
        }
    }

    public bool CheckSuccess()
    {
        // Reaching value exactly counts as success, e.g. a score of 20 for value 20.
        return (GameInfo.Instance.Score >= value);
    }

    public void AsClear()
    {
        PlayerPrefs.SetInt(string.Format("CLASSIC_{0}", key), 1);
    }

    public override bool IsCleared()
    {
        return PlayerPrefs.GetInt(string.Format("CLASSIC_{0}", key), 0) == 1;
    }
}
