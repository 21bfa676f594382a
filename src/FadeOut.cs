using UnityEngine;
using UnityEngine.UI;

public class FadeOut : MonoBehaviour {
	public bool repeat = true;
	public float duration = 1;
	public float alpha = 1;
	public int count;

	private float time;
	private float startAlpha;

	// Use this for initialization
	void Start () {
		startAlpha = alpha;
		SetAlpha (alpha);
	}

	// Update is called once per frame
	void Update () {
		if (repeat == false && time >= duration) {
			return;
		}
		time += Time.deltaTime;
		// Alpha starts at 1 by default and drops by 1/duration per second, so it reaches about 0
		// at duration; a repeat starts again from the start value.
		if (time < duration)
			alpha -= Time.deltaTime / duration;
		else {
			if (repeat)
				time = 0;
			alpha = repeat ? startAlpha : 0;

		}
		SetAlpha (alpha);
	}

	void SetAlpha(float rate){
		GetComponent<CanvasRenderer>().SetAlpha (rate);
	}
}
