/*
 * When any collider enters during play, vibrates and swaps this object for its broken version by
 * activating brokenObj and hiding itself.
 */
using UnityEngine;

public class LevelShatter : MonoBehaviour {
    public GameObject brokenObj;

    private void OnTriggerEnter(Collider other) {
        if (!GameController.Instance.IsPlaying()) return;

        // 진동
        dcUtil.Vibrate(VibrateLevel.Medium);

        brokenObj.SetActive(true);
        gameObject.SetActive(false);
    }
}
