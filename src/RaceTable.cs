/*
 * Describes one race stage: the rank to reach, speed, time and per-grade AI settings, plus rank
 * text and a persisted clear flag. The numbered AI fields follow grade order 1 to 3. Clears are
 * stored in PlayerPrefs under RACE_ followed by the key.
 */
using UnityEngine;

public class RaceTable : ChallengeInfo
{
    public static string[] missionDesc = new string[] {"完成比赛排名 {0}"};

    public int key;
    public int type;
    public int value;
    public int speed;
    public int time;

    /// <summary>
    /// 상급, 중급, 하급 순서대로 세팅
    /// </summary>
    public float aiCollectBall1 = 1.0f;
    public float aiCollectBall2 = 0.9f;
    public float aiCollectBall3 = 0.7f;
    public float aiCollectDash1 = 0.95f;
    public float aiCollectDash2 = 0.8f;
    public float aiCollectDash3 = 0.6f;

    public int aiCount1 = 3;
    public int aiCount2 = 3;
    public int aiCount3 = 4;
    public RaceTable(int _key, int _type, int _value, int _speed, int _time, float _aiCollectBall1, float _aiCollectBall2, float _aiCollectBall3, float _aiCollectDash1, float _aiCollectDash2, float _aiCollectDash3, int _aiCount1, int _aiCount2, int _aiCount3)
    {
        key = _key;
        type = _type;
        value = _value;
        speed = _speed;
        time = _time;

        aiCollectBall1 = _aiCollectBall1;
        aiCollectBall2 = _aiCollectBall2;
        aiCollectBall3 = _aiCollectBall3;
        aiCollectDash1 = _aiCollectDash1;
        aiCollectDash2 = _aiCollectDash2;
        aiCollectDash3 = _aiCollectDash3;

        aiCount1 = _aiCount1;
        aiCount2 = _aiCount2;
        aiCount3 = _aiCount3;
    }

    public override string GetDesc()
    {
        return string.Format(missionDesc[0], value);
    }

    public override string GetTitle()
    {
        return string.Format("Race {0}", key);
    }

    public string MakeRankString(int rank)
    {
        return string.Format("{0}{1}", rank, GetThString(rank));
    }

    // 첫번째, 두번째, 세번째는 조건이 다르기 때문에 따로 처리되야 함
    public string GetThString(int rank)
    {
        // The suffix comes from the last digit, except for 11, 12 and 13, which keep their full
        // value and so fall through to th. For example, 22 gives nd and 12 gives th.
        int lastNumber = rank % 10;

        if(rank == 11 || rank == 12 || rank == 13)
        {
            lastNumber = rank;
        }

        switch(lastNumber)
        {
            case 1:
                return "st";
            case 2:
                return "nd";
            case 3:
                return "rd";
            default:
                return "th";
        }
    }

    public string GetTargetRankString()
    {
        return MakeRankString(value);
    }

    public void OnStart()
    {
        // Only type 3 switches scoring to rank; other types leave scoreType as it was.
        if(type == 3)
        {
            Player.Instance.scoreType = Player.ScoreType.RANK;
        }
    }

    public bool CheckSuccess()
    {
        // A lower rank is better, so with value 3, places 1 to 3 succeed.
        return Player.Instance.Rank <= value;
    }

    public void AsClear()
    {
        PlayerPrefs.SetInt(string.Format("RACE_{0}", key), 1);
    }

    public override bool IsCleared()
    {
        return PlayerPrefs.GetInt(string.Format("RACE_{0}", key), 0) == 1;
    }
}
