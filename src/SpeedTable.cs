/*
 * One speed-challenge row: score target, speed and time limit, with a clear flag kept in
 * PlayerPrefs under SPEED_ plus key.
 */
using UnityEngine;

public class SpeedTable : ChallengeInfo
{
	/// <summary>
	/// Indexed by type. Only index 3 has text, which is formatted with time.
	/// </summary>
	public static string[] missionDesc = { "", "", "", "完成一场比赛用少于\n{0} 秒", "" };
	
	public int key;
	public int type;
	public int value;
	public int speed;
	public int time;
	
	public SpeedTable (int _key, int _type, int _value, int _speed, int _time)
	{
		key = _key;
		type = _type;
		value = _value;
		speed = _speed;
		time = _time;
	}

	public override string GetDesc()
	{
		// A type beyond the array gives an empty description instead of throwing.
		if( missionDesc.Length > type ) {
			return string.Format(missionDesc[type], time);
		}
		return "";
    }
	
	public override string GetTitle()
	{
		return string.Format("Speed {0}", key);
	}

    public override string GetTitle(int number)
    {
        return string.Format("Speed {0}", number);
    }

    public void OnStart()
	{
		// Type 3 switches scoring to GOALLINE; other types leave the player's score type as it
		// was.
		if(type == 3) {
			Player.Instance.scoreType = Player.ScoreType.GOALLINE;
		}
	}
	
	public bool CheckSuccess()
	{
		return GameInfo.Instance.Score >= value;
	}
	
	public void AsClear()
	{
		PlayerPrefs.SetInt(string.Format("SPEED_{0}", key), 1);
	}
	
	/// <summary>
	/// Counts as cleared only when the stored flag is exactly 1; the default is 0.
	/// </summary>
	public override bool IsCleared()
	{
		return PlayerPrefs.GetInt(string.Format("SPEED_{0}", key), 0) == 1;
	}
}
