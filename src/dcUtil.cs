/*
 * Holds static helpers shared across the game: logging calls with empty bodies, a delayed callback
 * run as a coroutine on the singleton, an iOS version reader, and vibration and sound calls gated
 * by GameInfo settings.
 */
using System.Collections;
using UnityEngine;


public class dcUtil:MonoSingleton<dcUtil>
{
    public static void Log(string msg)
    {
    }

    public static void Log(int number)
    {
    }



    public void DelayCallback(System.Action callback, float delay)
    {
        // The coroutine runs on this instance, so the delay uses scaled time and stops if the
        // object is disabled or destroyed.
        StartCoroutine(OnDelayCallback(callback, delay));
    }

    IEnumerator OnDelayCallback(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (callback != null)
        {
            callback();
        }
    }

    //-------------------------------------------------
    // ios version

    public float iOSVersion
    {
        get
        {
            float fOut = -1f;

            string osVersion = UnityEngine.SystemInfo.operatingSystem;
            Log("osVersion = " + osVersion);
            if (osVersion.StartsWith("iOS ") == false)
            {
                // Non-iOS platforms return -1, so callers can test for a negative value.
                return -1f;
            }

            // 구분자
            osVersion = osVersion.Replace("iOS ", "");

            // 자르기
            char[] chrs = { '.' };
            var arr = osVersion.Split(chrs);

            // iOS 버전 변환
            if (arr.Length > 0)
            {
                fOut = float.Parse(arr[0]);
            }

            // 사이 운영체제 버전을 소수점 아래로 첨부사
            if (arr.Length > 1)
            {
                // Major and minor are combined as major plus minor times 0.1, so "iOS 14.2.1"
                // gives 14.2.
                fOut += float.Parse(arr[1]) * 0.1f;
            }

            Log("osVersion = " + fOut);
            return fOut;
        }
    }

    //-------------------------------------------------
    // Effect

    public static void Vibrate(VibrateLevel level)
    {
        if(GameInfo.Instance.UseVibrate == false)
        {
            return;
        }

        // The levels map to 15, 40 and 90 passed to VibrationManager.Vibrate; any other level does
        // nothing.
        switch (level)
        {
            case VibrateLevel.Light:
                {
                    VibrationManager.Vibrate(15);
                }
                break;

            case VibrateLevel.Medium:
                {
                    VibrationManager.Vibrate(40);
                }
                break;

            case VibrateLevel.Heavy:
                {
                    VibrationManager.Vibrate(90);
                }
                break;
        }
    }
    //-------------------------------------------------
    // Sound

    public static void PlaySound(AudioSource src)
    {
        if (GameInfo.Instance.UseSound == false)
        {
            return;
        }

        // The sound setting is checked before the null source, so both a disabled setting and a
        // missing source return silently.
        if (src == null)
        {
            return;
        }

        src.Play();
    }
}
