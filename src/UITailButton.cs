using UnityEngine;
using UnityEngine.UI;

public class UITailButton:MonoBehaviour
{
    public Image skin;
    public Image selected;
    public Image unlocked;

    public Image gaugeBg;
    public Image gauge;

    public int tailId;
    private TailInfo info;
    private bool isUnlocked = false;
    private bool isSelected = false;

    public Text price; //해금 비용

    public GameObject imgGem; //도형 젬
    public GameObject imgCoin; //코인

    //UI 상태를 초기화 하기 위해 여러 곳에서 할출됨
    public void Init()
    {
        //----------------------------------------------------------
        // 스킨에 대한 자산 연결
        if (tailId > 0)
        {
            info = TailManager.Instance.GetInfo(tailId); //정보 불러오기
            skin.sprite = info.icon; //어떤 스킨인지 표기

            //----------------------------------------------------------
            // 해금 상태를 불러오기
            SkinTable itbl = TailManager.Instance.GetTable(tailId);
            if (itbl != null)
            {
                isUnlocked = itbl.IsUnlocked();
                price.text = string.Format("{0}", itbl.value); //가격 획득 코드
            }

            //현재 꼬리가 이 꼬리와 같은지
            if (UI.Instance.tail.curId == tailId)
            {
                isSelected = true;
            }
            else
            {
                isSelected = false;
            }
        }

        //----------------------------------------------------------
        // 비주얼
        // 속성으로 분기
        if(!isUnlocked)
        {
            //구매 이미지 숨김, 가격 텍스트 표시
            AsLocked(); //해금했는지 여부.
        }
        else
        {
            if (!isSelected)
            {
                //구매 이미지 표시, 가격 텍스트 숨김
                AsUnlocked(); //구매는 했지만 선택한 스킨이 아닌 경우.
            }
            else
            {
                //체크 이미지 표시(as틱), 가격 텍스트 숨김
                AsSelected(); //해금했으며 선택한 스킨인 경우.
            }
        }
    }

    public void OnSelect()
    {
        SoundFx.Instance.PlayClick();

        if (!isUnlocked)
        {
            // 미해금이면 해금을 할것
            SkinTable itbl = TailManager.Instance.GetTable(tailId);
            if (itbl != null)
            {
                // OnBuy is handed to the popup as its callback; the purchase happens there, not
                // here.
                UI.Instance.buySkinPopup.ShowBuyPopup(info.icon, itbl, OnBuy);
            }
        }
        else
        {
            // 해금한 스킨이면,
            if (!isSelected)
            {
                // 장착 중이지 않으면 장착할 것
                UI.Instance.tail.curId = tailId;
                UI.Instance.tail.UpdateList();
            }
        }
    }


    private void OnBuy()
    {
        // 해금 확인
        SkinTable itbl = TailManager.Instance.GetTable(tailId);
        if (itbl == null)
        {
            UI.Instance.noticePopup.Show("错误的产品");
            return; //전체 스킨 팝업 창의 함수 실행 종료시킴
        }

        // The same bUseCoin flag picks the price icon in AsLocked, so the currency shown is the
        // one charged.
        if (GameInfo.bUseCoin)
        {
            //돈이 충분한지 확인
            if (itbl.value <= GameInfo.Instance.Coin)
            {
                GameInfo.Instance.Coin -= itbl.value;
                itbl.ConfirmUnlock();
                // isUnlocked must be true before OnSelect, or OnSelect would reopen the buy popup
                // instead of equipping. Show resets prevId, so the new tail counts as a change on
                // exit.
                isUnlocked = true;
                UI.Instance.tail.Show();
                OnSelect(); //구매하자마자 스킨 바꿈
            }
            else
            {
                UI.Instance.noticePopup.Show("没有足够的金币。");
            }
        }
        else
        {
            //별이 충분한지 확인
            if (itbl.value <= GameInfo.Instance.Star)
            {
                // Same order as the coin branch: charge, unlock, refresh, equip.
                GameInfo.Instance.Star -= itbl.value;
                itbl.ConfirmUnlock();
                isUnlocked = true;
                UI.Instance.tail.Show();
                OnSelect(); //구매하자마자 스킨 바꿈
            }
            else
            {
                UI.Instance.noticePopup.Show("没有足够的星星。");
            }
        }
    }

    // 스킨이 착용 중일 때
    private void AsSelected()
    {
        // Image 제어용
        selected.gameObject.SetActive(true);

        unlocked.gameObject.SetActive(false);

        // 해금 가격 제거
        price.gameObject.SetActive(false);

        // UITail.Show scrolls to this button.
        UI.Instance.tail.curBtn = this.gameObject;
    }

    // 미해금 스킨
    private void AsLocked()
    {
        // Image 제어용
        selected.gameObject.SetActive(false); //이미지 껐다 켰다

        unlocked.gameObject.SetActive(false);

        // 해금 가격 표시
        price.gameObject.SetActive(true);


        // 젬 + 코인
        if (GameInfo.bUseCoin)
        {
            imgGem.SetActive(false);
            imgCoin.SetActive(true);
        }
        else
        {
            imgGem.SetActive(true);
            imgCoin.SetActive(false);
        }
    }

    // 해금한 스킨, (비선택)
    private void AsUnlocked()
    {
        // Image 제어용
        selected.gameObject.SetActive(false);

        unlocked.gameObject.SetActive(true);
        
        // 해금 가격 제거
        price.gameObject.SetActive(false);
    }
}
