/*
 * A two-track challenge row whose clear flag is kept in PlayerPrefs under TWOTRACK_ plus key.
 */
using UnityEngine;

public class StageModeTable : ChallengeInfo {

	public static string[] missionDesc = { "", "到达终点线!" };

	public int key;
	public int type;
	public int value;
	public int speed;
	public int time;

	public StageModeTable (int _key, int _type, int _value, int _speed, int _time)
	{
		this.key = _key;
		this.type = _type;
		this.value = _value;
		this.speed = _speed;
		this.time = _time;
	}

	public override string GetDesc()
	{
		// Always returns the second entry, whatever type is.
		return missionDesc[1];
	}
	
	public override string GetTitle()
	{
		return string.Format("2Track {0}", key);
	}
	
	public void OnStart()
	{
		// Unlike SpeedTable, this switches to GOALLINE scoring for every type.
		Player.Instance.scoreType = Player.ScoreType.GOALLINE;
	}
	
	public bool CheckSuccess()
	{
		// Succeeds once the score reaches value; with value 2, a score of 2 passes.
		return GameInfo.Instance.Score >= value;
	}
	
	public void AsClear()
	{
		PlayerPrefs.SetInt(string.Format("TWOTRACK_{0}", key), 1);
	}
	
	public override bool IsCleared()
	{
		return PlayerPrefs.GetInt(string.Format("TWOTRACK_{0}", key), 0) == 1;
	}
}
