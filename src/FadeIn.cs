/*
 * Each frame raises the alpha of this object's CanvasRenderer, then sets it to 0 once duration
 * seconds have passed; repeat restarts the cycle, otherwise Update stops changing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeIn : MonoBehaviour {
	public bool repeat = true;
	public float duration = 1;
	public float alpha;
	public int count;

	private float time;

	// Use this for initialization
	void Start () {
		SetAlpha (alpha);
	}

	// Update is called once per frame
	void Update () {
		if (repeat == false && time >= duration) {
			return;
		}
		time += Time.deltaTime;
		// Alpha grows by 1/(0.4·duration) per second; with duration 1 that is 2.5 per second, so
		// it passes 1 after 0.4 s.
		if (time < duration)
			alpha += Time.deltaTime / (duration * 0.4f);
		else {
			if (repeat)
				time = 0;
			alpha = 0;

		}
		SetAlpha (alpha);
	}

	void SetAlpha(float rate){
		GetComponent<CanvasRenderer>().SetAlpha (rate);
	}
}
