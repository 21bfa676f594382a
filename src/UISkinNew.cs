/*
 * Runs the skin selection panel. Show reads the equipped skin id from SkinManager, refreshes every
 * daily and normal button, scrolls to the equipped one and slides the panel in; after the slide it
 * re-enables scrolling and may show the hidden daily skin popup. Buttons write skinId and call
 * UpdateList. OnExit compares skinId with the id captured in Show and, if it changed, sends the
 * game to the main screen and applies the skin instead of sliding out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UISkinNew :MonoBehaviour
{
    // scroll view 관련
    public ScrollRect scrollRect;
    public GameObject content;
    public RectTransform viewport;

    // top bar
    public Text textCoin;

    public bool hasChanged;
    private int prevSkinId;
    public int skinId = 0;
    public GameObject curBtn;

    // 데일리 스킨
    public List<UISkinNewButton> dailyBtns; 
    
     // 노말 스킨
    public List<UISkinNewButton> skinBtns; 

    public void Show()
    {
MyDebug.Log("devlog--UISkinNew--Show");
        gameObject.SetActive(true);

        // 스크롤 잠시 막기
        scrollRect.enabled = false;

        // prevSkinId keeps the equipped id so ApplyChanged can tell whether a button picked
        // another skin.
        prevSkinId = skinId = SkinManager.Instance.skinId;
        if (GameInfo.bUseCoin)
        {
            textCoin.text = GameInfo.Instance.Coin.ToString();
        }

        // 알림 끄기
        PlayerPrefs.SetInt("SKIN_NOTICE", 0);

        // 스킨창을 방문하였음
        PlayerPrefs.SetInt("VISIT_SKIN", 1);

        // NEW 표시 제거
        SkinManager.Instance.ConfirmNewUnlockSkin();

        // 리스트 생성
        UpdateList();

        // 스크롤 최하단 이동
        scrollRect.verticalNormalizedPosition = 0f;

        // 자동 스크롤
        if (curBtn != null)
        {
            // curBtn is set by a button's AsSelected during UpdateList. Its y is turned into a
            // 0..1 scroll position: with content 2000, viewport 1000 and button y -700, y is -200,
            // height is 1000 and mix is 0.8, and values outside 0..1 are clamped.
            float y = curBtn.transform.localPosition.y + scrollRect.viewport.rect.height * 0.5f;
            float height = scrollRect.content.rect.height - scrollRect.viewport.rect.height;

            float mix = (height + y) / height;
            if (mix < 0f) mix = 0f;
            else if (mix > 1f) mix = 1f;
            scrollRect.verticalNormalizedPosition = mix;
        }

        // DOM  종속성 피하기
        RectTransform trs = gameObject.GetComponent<RectTransform>();
        if (trs)
        {
            Transform panel = trs.GetChild(0);
            panel.localPosition = new Vector3(-640f, 0f, 0f);

            Sequence seq = DOTween.Sequence();
            seq.Append(panel.DOLocalMoveX(0f, 0.2f));
            seq.AppendCallback(() => {
                // 스크롤 다시 활성화
                scrollRect.enabled = true;

                // 숨겨진 스킨 팝업
                ShowDailySkinPopup();
            });
        }
    }

    public void OnExit()
    {
        SoundFx.Instance.PlayClick();

        // When the skin changed, ApplyChanged handles leaving the panel, so the slide-out is
        // skipped.
        if (ApplyChanged())
        {
            return;
        }

        // 창 닫기
        // DOM  종속성 피하기
        RectTransform trs = gameObject.GetComponent<RectTransform>();
        if (trs)
        {
            Transform panel = trs.GetChild(0);
            Sequence seq = DOTween.Sequence();
            // SetRelative moves the panel 640 units left of where it is. The callback resets it to
            // 0, and the next Show starts it at -640 again.
            seq.Append(panel.DOLocalMoveX(-640f, 0.2f).SetRelative());
            seq.AppendCallback(() => {
                panel.localPosition = new Vector3(0f, 0f, 0f);
                this.gameObject.SetActive(false);
            });
        }
    }
    public bool ApplyChanged()
    {
        // 변경사항 없음
        if (prevSkinId == skinId)
        {
            return false;
        }

        // 홈으로 이동
        GameInfo.Instance.ForceNoAds = true;
        GameController.Instance.gamestateEnd.OnGoMain();

        // 변경된 스킨을 게임에 적용
        SkinManager.Instance.SetSkin(skinId);
        return true;
    }


    // 버튼 선택
    public void UpdateList()
    {
        for (int i = 0; i < dailyBtns.Count; i++)
        {
            dailyBtns[i].Init();
        }

        for (int i = 0; i < skinBtns.Count; i++)
        {
            skinBtns[i].Init();
        }
    }


    public void ShowDailySkinPopup()
    {
        // 첫 번째 경기
        if (GameInfo.PlayCount == 0)
        {
            return;
        }

        // 일일 숨기기 획득 횟수
        int iGain = PlayerPrefs.GetInt("GAINED_DAILYSKIN", 0);
        int iPopup = PlayerPrefs.GetInt("POPUP_DAILYSKIN", 0);

        // The popup shows only when the stored gain count exceeds the count last shown, and that
        // count is then recorded; for example, gained 3 and shown 2 shows it and stores 3.
        if (iGain <= iPopup)
        {
            return;
        }

        UI.Instance.dailyHiddenSkinPopup.Show(iGain);
        PlayerPrefs.SetInt("POPUP_DAILYSKIN", iGain);
    }
}
