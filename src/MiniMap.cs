/*
 * Shows the current map's minimap spline, with a follower marking the player's progress and a ball
 * sprite picked by color name. SetMiniMap enables the display and returns the previous spline to
 * StageManager's minimap pool. Given a null spline it stays disabled, and every other method
 * returns at once. OnRelease returns the active spline and disables the display again.
 */
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour {
    public SplineComputer curMinimap;
    public SplineFollower follower;
    public SplineComputer minimapReference;

    public Text textRoad;

    public Image ball;
    public Sprite red;
    public Sprite yellow;
    public Sprite green;
    public Sprite purple;

    public Text textPoint;

    private bool bEnabled = false;

    public void OnRelease() {
        if (!bEnabled) return;
        
        dcUtil.Log("MiniMap.OnDestroy");
        if (curMinimap != null) {
            StageManager.Instance.PushMinimap(curMinimap.gameObject);
            curMinimap.gameObject.SetActive(false);
            curMinimap = null;
        }

        bEnabled = false;
    }

    public void Show() {
        // Returns while disabled, which is why SetMiniMap sets bEnabled before calling it; the
        // four sprites are reloaded from the current skin on every call.
        if (!bEnabled) return;
        gameObject.SetActive(true);

        red = SkinManager.Instance.curSkinInfo.minimapRed;
        green = SkinManager.Instance.curSkinInfo.minimapGreen;
        yellow = SkinManager.Instance.curSkinInfo.minimapYellow;
        purple = SkinManager.Instance.curSkinInfo.minimapPurple;
    }

    public void SetMiniMap(SplineComputer minimap) {
        if (minimap == null) {
            bEnabled = false;
            return;
        }

        bEnabled = true;
        Show();

        // The previous spline is returned to the pool and hidden before the new one replaces it.
        if (curMinimap != null) {
            StageManager.Instance.PushMinimap(curMinimap.gameObject);
            curMinimap.gameObject.SetActive(false);
        }

        curMinimap = minimap;
        minimap.gameObject.SetActive(true);
        minimap.transform.SetParent(transform);
        // Placed at the reference's local position with unit scale, turned -90 degrees about Z and
        // moved first among its siblings; ResampleTransform then updates the spline's samples for
        // this transform before the follower uses it.
        minimap.transform.localPosition = minimapReference.transform.localPosition;
        minimap.transform.localScale = Vector3.one;
        minimap.transform.localRotation = Quaternion.Euler(0, 0, -90);
        minimap.transform.SetAsFirstSibling();
        minimap.ResampleTransform();

        follower.computer = minimap;

        var roadId = Player.Instance.Track;
        // Track values below 1 are shown as road 1.
        if (roadId < 1) roadId = 1;
        textRoad.text = string.Format("道路 {0}", roadId);

        // The follower starts at the spline's beginning; UpdateMiniMap then copies the player's
        // clamped spline percent on each call.
        follower.SetPercent(0);
    }

    public void UpdateMiniMap() {
        if (!bEnabled) return;
        follower.SetPercent(Player.Instance.spline.clampedPercent);
    }

    public void SetColor(string color) {
        if (!bEnabled) return;

        // Unknown color names leave the sprite unchanged.
        if (color == "Red") {
            ball.sprite = red;
        } else if (color == "Green") {
            ball.sprite = green;
        } else if (color == "Yellow") {
            ball.sprite = yellow;
        } else if (color == "Purple") {
            ball.sprite = purple;
        }
    }
}
