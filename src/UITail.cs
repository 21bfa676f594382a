using UnityEngine;
using UnityEngine.UI; //UI 클래스 쓰기 위해
using DG.Tweening;

public class UITail:dc.UIList
{
    public Text curCount; //보유 스킨 수 표기
    public Text maxCount;
    public Text starCount; //현재 별 표기
    public Text textCoin;

    public GameObject panelGem;
    public GameObject panelCoin;

    public bool hasChanged; //바뀐점이 있는지
    private int prevId;
    public int curId = 0;
    public GameObject curBtn;

    public void Show()
    {
MyDebug.Log("devlog--UITail--Show");

        gameObject.SetActive(true);
        // Nodes must exist before the Init loops below. OnInstantiateNode gives each node its list
        // index as tailId, and UITailButton.Init skips any tailId of 0 or less.
        MakeList(TailManager.Instance.GetMaxCount());

        // 스크롤 잠시 막기
        scrollRect.enabled = false;

        prevId = curId = TailManager.Instance.tailId; //스킨 비교하기 위함
        curCount.text = string.Format("{0}", TailManager.Instance.GetUnlockedCount()); //보유 스킨 표기
        maxCount.text = string.Format("{0}", TailManager.Instance.GetMaxCount()); //해금 가능한 스킨수 표기, maxCount은 총 스킨 갯수와 같음

        //gem: star, coin
        if(GameInfo.bUseCoin)
        {
            panelCoin.SetActive(true);
            panelGem.SetActive(false);
            textCoin.text = GameInfo.Instance.Coin.ToString();
        }
        else
        {
            panelCoin.SetActive(false);
            panelGem.SetActive(true);
            starCount.text = string.Format("{0}", GameInfo.Instance.Star);
        }

        TailManager.Instance.ConfirmNewUnlockSkin(); //새롭게 해금된 스킨 NEW 표시 제거

        UI.Instance.ready.Show(); //별 숫자 표현을 위함

        UpdateList();

        RectTransform trs = gameObject.GetComponent<RectTransform>();
        if (trs)
        {
            trs.GetChild(0).localPosition = new Vector3(0f, 0f, 0f);
        }

        //눈에 안 보이는 게 버튼을 누른 상태여도 누른채로 있기에 강제로 초기화
        for(int i=1; i<=content.transform.childCount; i++) //버튼 갯수만큼 돌리기
        {
            Transform btn = content.transform.GetChild(i-1); //반복문(갯수만큼 돌림) 내에서의 순서
            UITailButton com = btn.GetComponent<UITailButton>();
            if(com != null)
            {
                com.Init();
            }
        }

        // After 0.2 s scrolling is re-enabled and the list tweens to the equipped tail.
        DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => {
            // scrollRect 자동 제어가 재개됨
            scrollRect.enabled = true;

            // 사용 중인 스킨
            // 포지션. 보이는 화면 최상단에 배치
            if (curBtn != null)
            {
                // Subtracting one button width places the current button near the top of the view
                // rather than the centre. Example: content 3000, viewport 1000, button y -800,
                // width 200: curPos = -500, contentHeight = 2000, mix = 0.75, clamped to 0..1.
                float height = curBtn.GetComponent<RectTransform>().rect.width; //skin image height

                float curPos = curBtn.transform.localPosition.y + scrollRect.viewport.rect.height * 0.5f - height;
                float contentHeight = scrollRect.content.rect.height - scrollRect.viewport.rect.height;

                float mix = (contentHeight + curPos) / contentHeight;
                if (mix < 0f) mix = 0f;
                else if (mix > 1f) mix = 1f;
                scrollRect.DOVerticalNormalizedPos(mix, 0.2f);
            }
        });
    }

    public override void OnInstantiateNode(int index, GameObject node)
    {
        node.GetComponent<UITailButton>().tailId = index;
    }

    public void OnExit() //방향키로 창닫기 함수
    {
        SoundFx.Instance.PlayClick();

        // The tail choice is saved first. If UI.Instance.skin.ApplyChanged returns true, the close
        // slide is skipped.
        ApplyChanged();
        if (UI.Instance.skin.ApplyChanged())
        {
            return;
        }

        RectTransform rect = gameObject.GetComponent<RectTransform>();
        if (rect)
        {
            Transform panel = rect.GetChild(0); //자식 인덱스에 따른 Transform을 획득
            Sequence seq = DOTween.Sequence();
            seq.Append(panel.DOLocalMoveX(-640f, 0.2f).SetRelative()); //SetRelative를 안 붙이면 절대 값으로 -640으로 가버림 (튕김 발생)
            seq.AppendCallback(() => {
                panel.localPosition = new Vector3(0f, 0f, 0f);
                this.gameObject.SetActive(false);
            });
        }
    }

    public void OnSkin()
    {
        SoundFx.Instance.PlayClick();

        // The tail choice is saved before switching screens, because Show resets prevId and curId
        // when this screen reopens.
        ApplyChanged();
        UI.Instance.skin.gameObject.SetActive(true);
        UI.Instance.tail.gameObject.SetActive(false);
    }

    //길 선택창 눌렀을 때
    public void OnRoad()
    {
        SoundFx.Instance.PlayClick();

        ApplyChanged();
        UI.Instance.road.Show(); //게임오브젝트 set active를 직접하지 않는 이유는 fade효과 등 다른애니메이션을 넣어도 되기때문에 show 함수를 거치게 함
        UI.Instance.tail.gameObject.SetActive(false);
    }

    /// <summary>
    /// Nothing is written when the selection is unchanged.
    /// </summary>
    public void ApplyChanged()
    {
        if(prevId != curId)
        {
            TailManager.Instance.SetSkin(curId);
        }
    }


    public void UpdateList()
    {
        //스킨 체크 표시
        for(int i=1; i<=content.transform.childCount; i++)
        {
            Transform btn = content.transform.GetChild(i-1);
            if(btn == null)
            {
                continue;
            }

            btn.GetComponent<UITailButton>().Init();
        }
    }

}
