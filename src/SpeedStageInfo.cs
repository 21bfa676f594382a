/// <summary>
/// Holds one speed stage's spline pieces, which SpeedManager reads by index.
/// </summary>
public class SpeedStageInfo : UnityEngine.MonoBehaviour
{
	public Dreamteck.Splines.SplineComputer[] stageList;
}
