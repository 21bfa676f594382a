/*
 * Holds one race stage's spline pieces and a speed set per stage.
 */
using UnityEngine;

public class StageInfo : MonoBehaviour
{
	public Dreamteck.Splines.SplineComputer[] stageList;
	public int speed;
}
