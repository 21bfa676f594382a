/*
 * Boot-scene controller. Awake fixes device settings. Start either jumps straight to the Main
 * scene in UI dev mode, or shows the loading screen, waits four seconds on a DOTween sequence, and
 * then has StageManager load maps before switching to Main.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReadyController : MonoBehaviour
{
    public GameObject fade;
    public GameObject textLoading;
    public GameObject newLoadingScreen;

    private bool bLoading = true;

    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        // In UI dev mode the early return skips the loading screen, map loading and the ad setup.
        if (MonoSingleton<StageManager>.Instance.devMode == DEVMODE.UI)
        {
            SceneManager.LoadScene("Main");
            return;
        }

        newLoadingScreen.SetActive(true);
        DOTween.Sequence().AppendInterval(4.0f).AppendCallback(() =>
        {
            LoadMaps();
        });

        DalmevanSauce.ShowBanner(null);
        DalmevanSauce.SetInterstitialAdsDisplayConditions(30, 30, 2);
    }

    void LoadMaps()
    {
        MonoSingleton<StageManager>.Instance.LoadMaps();

        bLoading = false;

        SceneManager.LoadScene("Main");
    }
}
