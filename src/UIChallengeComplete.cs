/*
 * The challenge-complete screen, with a normal and a race-failure layout. Show resets to the
 * normal layout, slides the text in from the left, then reveals the tap-to-continue panel and
 * plays positive particles. ShowRaceFailOnComplete switches to the race layout with the track
 * label and a skip option. OnExit slides the first child up off-screen, then resets it and hides
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIChallengeComplete : MonoBehaviour
{
    public Text text;
    public GameObject panelCompleteCommon;
    public GameObject panelRaceComplete;
    public GameObject panelRaceFailOnComplete;
    public Text raceTrack;
    public GameObject raceSkipTrack;
    public GameObject panelTapToContinue;

	public void Show()
    {
        MyDebug.Log("lordetec--UIChallengeComplete--Show");
        RectTransform rectTransform = text.GetComponent<RectTransform>();

        if (rectTransform)
        {
            Vector3 position = rectTransform.localPosition;
            // The text starts at x -640 and slides to 0 over 0.2s. The tap-to-continue panel
            // appears only after the text arrives.
            position.x = -640f;
            rectTransform.localPosition = position;

            gameObject.SetActive(true);
            text.gameObject.SetActive(true);
            if (panelCompleteCommon != null)
                panelCompleteCommon.SetActive(true);
            // The race-fail layout is turned off on each Show, and the text and common panel it
            // hides are turned back on above.
            panelRaceFailOnComplete.SetActive(false);

            Sequence seq = DOTween.Sequence();
            seq.Append(rectTransform.DOLocalMoveX(0f, 0.2f));
            seq.AppendCallback(delegate ()
            {
                panelTapToContinue.SetActive(true);
            });
        }

        // The particles play whether or not the slide ran.
        UI.Instance.effect.ShowPositiveParticle();
    }

    public void OnExit()
    {
        RectTransform rect = gameObject.GetComponent<RectTransform>();

        if (rect)
        {
            Transform panel = rect.GetChild(0);
            Sequence seq = DOTween.Sequence();
            // Moves the first child up by 1136 over 0.3s, then resets it to the origin so the next
            // Show starts in place.
            seq.Append(panel.DOLocalMoveY(1136f, 0.3f, true));
            seq.AppendCallback(delegate ()
            {
                panel.localPosition = new Vector3(0f, 0f, 0f);
                gameObject.SetActive(false);
            });
        }
    }

    public void ShowRaceComplete()
    {
        gameObject.SetActive(true);
        panelRaceComplete.SetActive(true);
    }

    public void ShowRaceFailOnComplete()
    {
        gameObject.SetActive(true);
        panelRaceFailOnComplete.SetActive(true);
        text.gameObject.SetActive(false);

        if (panelCompleteCommon != null)
        {
            panelCompleteCommon.SetActive(false);
        }

        // The label shows RaceManager's current stage id.
        raceTrack.text = $"轨道 {MonoSingleton<RaceManager>.Instance.curStageId}";

        // The skip button appears only when a rewarded video is available and the last stage is
        // not cleared; the second check overrides the first.
        if (DalmevanSauce.IsRewardedVideoAvailable())
        {
            raceSkipTrack.SetActive(true);
        }
        else
        {
            raceSkipTrack.SetActive(false);
        }

        if(MonoSingleton<RaceManager>.Instance.IsLastStageCleared())
        {
            raceSkipTrack.SetActive(false);
        }
    }
}
