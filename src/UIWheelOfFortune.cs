/*
 * Runs a reward wheel that appears on Start. After a one-second wait a coroutine ramps the speed
 * up, Update turns the wheel by speed each frame, and a tap panel appears. Tapping hides that
 * panel and starts BreakRotate, which stops the spin and draws a reward weighted by each entry's
 * rate. It then rotates the wheel onto that slot, plays the matching particle and shows a popup
 * that credits coins or revive lives and hides the wheel when closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UIWheelOfFortune : MonoBehaviour
{
    public GameObject panel;
    public GameObject wheel;

    public RewardInfo[] rewardInfos;

    public GameObject panelTapToStop;
    public float topSpeed = 20f;
    public GameObject textTapToStop;
    public float speed = 0f;

    public GameObject prefabParticleCoin;
    public GameObject prefabParticleHeart;

    public GameObject particleStar;

    private Sequence seqTapToStop;

    private void Start()
    {
        Show();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Debug.Log("devlog--UIWheelOfFortune--Show");

        StartSpin();
    }


    public void StartSpin()
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(1f);
        seq.AppendCallback(() => {
            StartCoroutine(StartRotate());
        });
    }

    void Update()
    {
        // speed is in degrees per frame, so the spin rate follows the frame rate.
        wheel.transform.Rotate(Vector3.forward, speed);
    }

    IEnumerator StartRotate()
    {
        // With topSpeed 20, a gap of 2 is added every 0.1 s and reaches 20 after ten steps, about
        // one second. The assignment after the loop caps any overshoot.
        float gap = topSpeed * 0.1f;
        while (speed < topSpeed)
        {
            speed += gap;
            yield return new WaitForSeconds(0.1f);
        }

        speed = topSpeed;

        // 타켓 눌러서 멈추기 등장
        panelTapToStop.SetActive(true);

        // 별 파티클
        particleStar.SetActive(true);

        // SetLoops(-1) pulses the text until the next spin replaces it.
        if (seqTapToStop != null)
            seqTapToStop.Kill();
        seqTapToStop = DOTween.Sequence().Append(textTapToStop.transform.DOScale(1.1f, 0.2f)).Append(textTapToStop.transform.DOScale(1f, 0.2f)).SetLoops(-1);
    }

    IEnumerator BreakRotate()
    {
        yield return new WaitForSeconds(0.5f);

        speed = 0f;
        int index = 0;


        //select index
        int sum = 0;
        for (int i = 0; i < rewardInfos.Length; i++)
        {
            sum += rewardInfos[i].rate;
        }
        dcUtil.Log(sum.ToString());

        // Weighted draw: rates 50, 30 and 20 give a sum of 100, and a res of 65 falls in 50..79,
        // so index 1 is chosen. If every rate is zero, Range returns 0, no entry matches and index
        // stays 0.
        int res = UnityEngine.Random.Range(0, sum);
        sum = 0;
        for (int i = 0; i < rewardInfos.Length; i++)
        {
            if (sum <= res && sum + rewardInfos[i].rate > res)
            {
                //해당 인덱스
                index = i;
                break;
            }

            sum += rewardInfos[i].rate;
        }

        //handle position
        Vector3 v = rewardInfos[index].obj.transform.localRotation.eulerAngles;
        // Adds two full turns minus the slot's own angle and the wheel's current angle, so the
        // drawn slot always stops at the same place: a slot at 90° on a wheel at 0° adds 630°.
        v.z = 720f + v.z * -1 - wheel.transform.localEulerAngles.z;

        Sequence seq = DOTween.Sequence();
        // LocalAxisAdd turns the wheel by the computed amount rather than to an absolute angle, so
        // the extra full turns play out over 0.5 s.
        seq.Append(wheel.transform.DOLocalRotate(v, 0.5f, RotateMode.LocalAxisAdd));

        // 별 파티클 종료
        seq.AppendCallback(() => {
            particleStar.SetActive(false);
        });

        seq.AppendInterval(0.5f);
        seq.AppendCallback(() => {
            // 해당 파티클 활성화
            if (rewardInfos[index].type == RewardType.Coin)
            {
                // Destroy with a 1 s delay removes each particle instance one second after it is
                // created.
                Destroy(Instantiate(prefabParticleCoin), 1f);
            }
            else if (rewardInfos[index].type == RewardType.Heart)
            {
                Destroy(Instantiate(prefabParticleHeart), 1f);
            }

        });

        seq.AppendInterval(0.5f);
        seq.AppendCallback(() => {
            ShowResultPopup(rewardInfos[index]);
        });
    }

    public void OnTouchToStop()
    {
        panelTapToStop.SetActive(false);

        // BreakRotate waits 0.5 s with speed unchanged before it stops the wheel.
        DOTween.Sequence().AppendCallback(() => {
            StartCoroutine(BreakRotate());
        });
    }

    public void ShowResultPopup(RewardInfo info)
    {
        string msg = "";
        if (info.type == RewardType.Coin)
        {
            msg = string.Format("获得 {0} 金币", info.value);

            // 버퍼 없이 재화 적금!
            GameInfo.Instance.Coin += info.value;
            UI.Instance.ready.UpdateCoin();
        }
        else if (info.type == RewardType.Heart)
        {
            msg = string.Format("获得 {0} 生命", info.value);

            // 버퍼 없이 재화 적금!
            GameInfo.Instance.ReviveLife += info.value;
        }

        UI.Instance.noticePopup.Show(msg, () => {
            gameObject.SetActive(false);
            });
    }
}
