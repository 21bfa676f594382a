using System;
using System.Collections;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.IAP;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Starts the SDK and runs its delayed calls. It lives on across scene loads, so a delayed call
/// still runs after the scene that asked for it is gone.
/// </summary>
public class DalmevanSauceBehaviour : MonoBehaviour
{
    private static DalmevanSauceBehaviour _instance;

    private DalmevanSettings _settings = new DalmevanSettings();

    void Awake()
    {
        // Only the first instance is kept. A duplicate (the "Ready" scene loaded again) goes at once,
        // before its other components wake: its Requests would take over and then be destroyed.
        if (_instance != null && _instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Runs after every Awake, so purchase delegates registered in Awake are in place before the
    /// IAP system starts.
    /// </summary>
    void Start()
    {
        if (_instance != this)
            return;

        FB.Init();
        DalmevanAds.Initialize(_settings);
        DalmevanIAP.Init(_settings.Products);
    }

    /// <summary>
    /// Calls action after delaySeconds of game time. Without a live instance nothing is called.
    /// </summary>
    public static void InvokeAfter(Action action, float delaySeconds)
    {
        if (_instance == null)
            return;

        _instance.StartCoroutine(InvokeAfterRoutine(action, delaySeconds));
    }

    private static IEnumerator InvokeAfterRoutine(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action?.Invoke();
    }
}
