/*
 * A horizontally paged list of challenge modes, with one UIChallengePanel per page and each page
 * 640 units wide. curChallengeIndex and prevStageId are static, so the current page and a pending
 * stage id persist between openings. Show slides the screen in from the left, places the page
 * strip and marks the current mode's stages as shown. After the slide it enables scrolling and may
 * open the start popup for prevStageId. OnLeft and OnRight move one page, and OnExit leaves only
 * the current panel active before sliding out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIChallenge : MonoBehaviour
{
    public ScrollRect scrollRect;
    public GameObject content;
    public RectTransform panelLists;
    public Button btnRight;
    public Button btnLeft;
    public Image moreChallenge;
    public UIChallengePanel[] challengeList;

    /// <summary>
    /// Index of the current page in challengeList. It is static, so reopening the screen returns to
    /// the same page.
    /// </summary>
    public static int curChallengeIndex = 0;

    /// <summary>
    /// If this is above zero when Show's slide ends, the start popup opens for this stage and the
    /// value resets to 0.
    /// </summary>
    public static int prevStageId = 0;

    private void Awake()
    {
    }

    public void Show()
    {
        MyDebug.Log("lordetec--UIChallenge--Show");
        gameObject.SetActive(true);
        // Scrolling stays off during the slide-in and is re-enabled in the tween callback.
        scrollRect.enabled = false;

        for (int i=0; i<challengeList.Length;i++)
        {
            challengeList[i].Show();
        }                

        UpdateLRBtn();
        InitChallengePanel();
        SetShowedNewStage();

        RectTransform rect = gameObject.GetComponent<RectTransform>();

        if(rect)
        {
            Transform panel = rect.GetChild(0);
            // The first child starts off-screen at x -640 and tweens to 0 over 0.2s.
            panel.localPosition = new Vector3(-640f, 0f, 0f);

            Sequence seq = DOTween.Sequence();
            seq.Append(panel.DOLocalMoveX(0f, 0.2f));
            seq.AppendCallback(delegate ()
            {
                scrollRect.enabled = true;
                if (prevStageId > 0)
                {
                    UI.Instance.challengeStartPopup.Show(challengeList[curChallengeIndex].mode, prevStageId, prevStageId);
                    prevStageId = 0;
                }

                // InitChallengePanel left only the current page active; every page is activated
                // again once the slide finishes.
                ActiveAllChallengePanel();
            });             
        }
    }

    public void Show(GameMode mode)
    {
        // The mode's page is made current first, so Show marks only its stages as shown.
        int index = System.Array.FindIndex(challengeList, c => c.mode == mode);
        if (index >= 0) curChallengeIndex = index;
        Show();

        // Show keeps only the current page active until its tween ends; this activates them all at
        // once.
        ActiveAllChallengePanel();

        for (int i=0; i<challengeList.Length;i++)
        {
            if(challengeList[i].mode == mode)
            {
                curChallengeIndex = i;
                Vector3 panelLists_position = panelLists.transform.localPosition;
                // Page i sits at strip x = -640 × i; for example, i = 2 gives -1280. If no panel
                // matches the mode, the loop changes nothing.
                panelLists.transform.localPosition = new Vector3(-640 * i, panelLists_position.y, panelLists_position.z);

                UpdateLRBtn();
                SetShowedNewStage();
                break;
            }
        }
    }

    public void OnExit()
    {
        prevStageId = 0;
        // Leaves only the current page active while the screen is closed; Show's callback
        // reactivates the rest.
        UpdateChallengePanel();

        UI.Instance.ready.UpdateChallengeButton();

        RectTransform rect = gameObject.GetComponent<RectTransform>();

        if(rect)
        {
            Transform panel = rect.GetChild(0);

            Sequence seq = DOTween.Sequence();
            // Slides out to -640 with snapping, then resets the child to the origin and
            // deactivates, so the next Show starts from a known position.
            seq.Append(panel.DOLocalMoveX(-640f, 0.2f, true));
            seq.AppendCallback(delegate ()
            {
                panel.localPosition = new Vector3(0f, 0f, 0f);
                gameObject.SetActive(false);
            });
        }

        SoundFx.Instance.PlayClick();
    }

    public void OnRight()
    {
        // There is no bounds check here; the index stays in range because UpdateLRBtn disables the
        // button at the ends. The strip moves 640 relative to its current position, so taps during
        // a running tween blend together.
        curChallengeIndex++;

        ActiveAllChallengePanel();
       panelLists.transform.DOBlendableLocalMoveBy(Vector3.right * -640f, 0.5f).onComplete = delegate()
       {

       };

        UpdateLRBtn();
        SetShowedNewStage();
        SoundFx.Instance.PlayClick();
    }

    public void OnLeft()
    {
        curChallengeIndex--;

        ActiveAllChallengePanel();
        panelLists.transform.DOBlendableLocalMoveBy(Vector3.right * 640f, 0.5f).onComplete = delegate ()
        {

        };

        UpdateLRBtn();
        SetShowedNewStage();
        SoundFx.Instance.PlayClick();
    }

    void UpdateLRBtn()
    {
        // With 4 panels, index 3 disables Right and fades out the more-challenges hint.
        if(curChallengeIndex >= challengeList.Length - 1)
        {
            btnRight.interactable = false;
            moreChallenge.DOFade(0f, 0.2f);
        }
        else
        {
            btnRight.interactable = true;
            moreChallenge.DOFade(1f, 0.2f);
        }

        if(curChallengeIndex <= 0)
        {
            btnLeft.interactable = false;
        }
        else
        {
            btnLeft.interactable = true;
        }
    }

    void InitChallengePanel()
    {
        // Snaps the strip to -640 × index without a tween.
        panelLists.localPosition = Vector3.right * ((-640) * curChallengeIndex);        
        UpdateChallengePanel();
    }

    void UpdateChallengePanel()
    {
        for (int i = 0; i < challengeList.Length; ++i)
        {
            if (i == curChallengeIndex)
            {
                challengeList[i].gameObject.SetActive(true);
            }
            else
            {
                challengeList[i].gameObject.SetActive(false);
            }
        }
    }

    void ActiveAllChallengePanel()
    {
        for (int i = 0; i < challengeList.Length; ++i)
        {
            challengeList[i].gameObject.SetActive(true);
        }
    }

    void SetShowedNewStage()
    {
        dcUtil.Log("challengeList.Length = " + challengeList.Length);
        dcUtil.Log("curChallengeIndex = " + curChallengeIndex);

        // Returns early when the index is past the end of the list. RACE and any mode not listed
        // mark nothing.
        if (challengeList.Length <= curChallengeIndex)
            return;

        UIChallengePanel challengePanel = challengeList[curChallengeIndex];
        if (challengePanel == null)
            return;

        switch (challengePanel.mode)
        {
            case GameMode.CLASSIC:
                ClassicManager.Instance.SetShowedStage();
                break;
            case GameMode.SPEED:
                SpeedManager.Instance.SetShowedStage();
                break;
            case GameMode.RACE:
                break;
            case GameMode.WORD:
                WordManager.Instance.SetShowedStage();
                break;
            case GameMode.TWOTRACK:
                TwoTrackManager.Instance.SetShowedStage();
                break;
        }

    }


   
}
