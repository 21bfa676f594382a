/*
 * Displays one skin in the skin panel and reacts to taps on it. Init reads the skin's table from
 * SkinManager for the gauge fill and unlocked state, compares the skin number with the panel's
 * skinId, picks the locked or normal icon, and toggles the selected, unlocked and gauge images
 * through one of three state methods. Tapping a locked skin opens the skin popup. Tapping an
 * unlocked, unselected one writes its number into the panel and refreshes every button. A DOTween
 * sequence replays the platform light animation in a loop.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UISkinNewButton : MonoBehaviour
{
    public Image skin;
    public Image selected;
    public Image unlocked;

    public Image gaugeBg;
    public Image gauge;

    public SkinInfo info;
    private bool isUnlocked = false;
    private bool isSelected = false;

    public Animator platformAnimator;
    private Sequence aniSeq;

    public void Init()
    {
        //----------------------------------------------------------
        // 해금 상태를 불러오기
        int iNumber = info.skinNumber;
        // For skin numbers of 0 or below the lookup is skipped, so both flags keep their previous
        // values and only the visuals are reapplied.
        if (iNumber > 0)
        {
            SkinTable itbl = SkinManager.Instance.GetTable(info.skinNumber);
            if (itbl != null)
            {
                // 게이지바 연결이 실패해도 진행
                if (gauge != null)
                {
                    gauge.fillAmount = itbl.GetAchieveRate();
                }

                //----------------------------------------------------------
                // 스킨의 해금 여부를 불러오기
                isUnlocked = itbl.IsUnlocked();
            }

            // 장착한 스킨과 이 스킨은 같은가
            if (UI.Instance.skinNew.skinId == iNumber)
            {
                isSelected = true;
            }
            else
            {
                isSelected = false;
            }

            // 해금 전후에 따라 사진 변경
            if (!isUnlocked)
            {
                skin.sprite = info.iconNewD;
            }
            else
            {
                skin.sprite = info.iconNew;
            }
        }

        //----------------------------------------------------------
        // 비주얼
        // 속성으로 분기
        if (!isUnlocked)
        {
            AsLocked();
        }
        else
        {
            if (!isSelected)
            {
                AsUnlocked();
            }
            else
            {
                AsSelected();
            }
        }

        if (platformAnimator != null)
        {
            // aniSeq is null only before the first Init, so repeated Init calls do not start extra
            // animation loops.
            if(aniSeq == null)
            {
                PlayPlatformAnimation();
            }
        }
}

    public void OnSelect()
    {
       SoundFx.Instance.PlayClick();

        if (!isUnlocked)
        {
            SkinTable itbl = SkinManager.Instance.GetTable(info.skinNumber);
            if (itbl != null)
            {
                UI.Instance.skinPopup.Show(skin.sprite, itbl, info.isHiddenSkin);
            }
        }
        else
        {
            if (!isSelected)
            {
                UI.Instance.skinNew.skinId = info.skinNumber;
                UI.Instance.skinNew.UpdateList();
            }
        }
    }


    // 스킨이 착용 중일 때
    private void AsSelected()
    {
        // Image 제어용
        if (selected != null)
        {
            selected.gameObject.SetActive(true);
        }

        if (unlocked != null)
        {
            unlocked.gameObject.SetActive(false);
        }

        if (gaugeBg != null)
        {
            gaugeBg.gameObject.SetActive(false);
        }

        // The selected button registers itself as the panel's curBtn, which Show uses to scroll it
        // into view.
        UI.Instance.skinNew.curBtn = this.gameObject;
    }

    // 미해금 스킨
    private void AsLocked()
    {
        // Image 제어용
        if (selected != null)
        {
            selected.gameObject.SetActive(false);
        }

        if (unlocked != null) 
        {
            unlocked.gameObject.SetActive(false);
        }


        if (gaugeBg != null)
        {
            gaugeBg.gameObject.SetActive(true);
        }

        // Hidden skins keep the gauge background off even while locked.
        if (info.isHiddenSkin)
        {
            if (gaugeBg != null)
            {
                gaugeBg.gameObject.SetActive(false);
            }
        }
        
    }
    
    // 해금한 스킨, (비선택)
    private void AsUnlocked()
    {
        // Image 제어용
        if (selected != null)
        {
            selected.gameObject.SetActive(false);
        }

        if (unlocked != null)
        {
            unlocked.gameObject.SetActive(true);
        }


        if (gaugeBg != null)
        {
            gaugeBg.gameObject.SetActive(false);
        }
    }


    private void OnDestroy()
    {
        if (aniSeq != null)
            aniSeq.Kill();
    }

    private void PlayPlatformAnimation()
    {
        // Random.Range with int arguments returns 0 to 4 whole seconds, so each button gets its
        // own start offset.
        float delay =  UnityEngine.Random.Range(0, 5);

        aniSeq = DOTween.Sequence();
        aniSeq.AppendInterval(delay);
        aniSeq.AppendCallback(() => {
            platformAnimator.enabled = true;
            platformAnimator.Play("Light");
            platformAnimator.Rebind();
        });
        aniSeq.AppendInterval(1f);
        // Each cycle waits a new random delay plus one second, then builds a fresh sequence in
        // aniSeq; OnDestroy kills whichever sequence is current.
        aniSeq.AppendCallback(() => PlayPlatformAnimation());
    }
}
