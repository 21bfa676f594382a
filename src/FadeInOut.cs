/*
 * Each frame moves alpha through a rise, a hold and a fall over duration seconds and writes it to
 * the CanvasRenderer, or to the SpriteRenderer colour if there is no CanvasRenderer. Elapsed time
 * lives in the private time field, and with repeat off Update returns early once a cycle has
 * ended.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOut : MonoBehaviour {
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
		// With duration 1, alpha climbs 2.5 per second until 0.4 s, holds from 0.4 to 0.6 s, falls
		// 2.5 per second until 1 s, and is then set to 0.
		if (time < duration * 0.4f)
			alpha += Time.deltaTime / (duration * 0.4f);
		else if (time >= duration * 0.6f) {
			if (time < duration)
				alpha -= Time.deltaTime / (duration * 0.4f);
			else {
				if (repeat)
					time = 0;
				alpha = 0;
			}
		}
		SetAlpha (alpha);
	}

	void SetAlpha(float rate){
		CanvasRenderer rend = GetComponent<CanvasRenderer>();
		if (rend) {
			rend.SetAlpha (rate);
		} else {
			SpriteRenderer srend = GetComponent<SpriteRenderer>();
			if (srend) {
				Color color = srend.color;
				srend.color = new Color(color.r, color.g, color.b, rate);
			}
		}
	}
}
