/*
 * Scene-level singleton that holds the READY/PLAYING/END game state that other components query,
 * for example before a coin is counted. Start bootstraps the scene: it runs the ready screen alone
 * in UI dev mode, and otherwise resets time scale, sets the drag threshold, generates the map
 * unless told not to, and picks the opening game state from static flags. FindPlayer maps a sphere
 * object to its racer, the local player or an AI.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using Random = UnityEngine.Random;
 
public class GameController : MonoSingleton<GameController>
{
    public enum State
	{
		READY, 
		PLAYING, 
		END,
	};

	State state;
	[HideInInspector] public GameState gamestateReady;
	[HideInInspector] public GameStateInGame gamestateInGame;
	[HideInInspector] public GameStateEnd gamestateEnd;

    private GameState curGameState;
    
    /// <summary>
    /// These flags are static, so they keep their values across scene loads and can be set before a
    /// load to choose how Start begins.
    /// </summary>
    public static bool bInited = false;
    public static bool bBeginImmediately = false;
    public static bool bBeginRaceImmediately = false;
    public static bool bShowChallenge = false;
    
    public static float fElapsedTimeAfterLaunch = 0;

    public static float fCoolTimeForAds = 0;
    
	public bool IsReady()
	{
		return state == State.READY;
	}

	public bool IsPlaying()
	{
		return state == State.PLAYING;
	}

	public bool IsEnd()
	{
		return state == State.END;
	}

	public void SetGameState(State s)
	{
		state = s;
	}

	DG.Tweening.Sequence seqBanner;

    void Start()
    {
        // In UI dev mode bInited stays false and no game-state components are fetched.
        if (StageManager.Instance.devMode == DEVMODE.UI)
        {
            UI.Instance.ready.gameObject.SetActive(true);
            UI.Instance.ready.Show();
            return;
        }

        bInited = true;
        
        Time.timeScale = 1;
        
        SetDragThreshold();
        
        if (!GameInfo.Instance.dontLoadMap)
        {
            ObjectManager.Instance.HideAll();
        }
        
        if (GameInfo.PlayCount > 0)
        {
            GameInfo.Instance.IncreaseGameStatPlayDay();
        }
        
        UpdateGuideArrow();

        dcUtil.Log("GameController::Start");

        GameLogic.gameMode = GameMode.ENDLESS;

        if (!GameInfo.Instance.dontLoadMap)
        {
            StageManager.Instance.Init();
            StageManager.Instance.Generate(1, 0);
            StageManager.Instance.ChangeOriginSize();
        }

        gamestateReady = GetComponent<GameStateReady>();
        gamestateInGame = GetComponent<GameStateInGame>();
        gamestateEnd = GetComponent<GameStateEnd>();

        // bBeginImmediately isn't cleared here, unlike bBeginRaceImmediately; this branch calls no
        // Begin and leaves state at its default READY, the first enum value.
        if (bBeginImmediately)
        {
            curGameState = gamestateInGame;
            UI.Instance.simpleReady.Show();
        }
        else if (bBeginRaceImmediately)
        {
            bBeginRaceImmediately = false;
            UI.Instance.ready.OnRace(false);
        }
        else
        {
            curGameState = gamestateReady;
            curGameState.Begin();
            state = State.READY;
        }
        
        DalmevanSauce.SetInterstitialAtLaunchTimeout(0);
    }

    void SetDragThreshold()
    {
        GameObject eventSystem = GameObject.Find("EventSystem");
        if (eventSystem)
        {
            var es = eventSystem.GetComponent<EventSystem>();
            if (es != null)
            {
                float CM_PER_INCH = 2.54f;
                float THRESHOLD_CM = 0.4f;
                // 0.4 cm converted to pixels: at 326 dpi, 0.4 × 326 / 2.54 ≈ 51.3, truncated to
                // 51; a dpi of 0 gives a threshold of 0.
                es.pixelDragThreshold = (int)(THRESHOLD_CM * Screen.dpi / CM_PER_INCH);
            }
        }
    }

    void UpdateGuideArrow()
    {
        // Values 0 to 3 are incremented, so the stored counter stops at 4 after the first four
        // launches.
        int showGuideArrow = PlayerPrefs.GetInt("ShowGuideArrow", 0);
        if (showGuideArrow <= 3)
        {
            PlayerPrefs.SetInt("ShowGuideArrow", showGuideArrow + 1);
        }
    }
    
    /// <summary>
    /// Checks the local player's sphere first, then each AI's; any object that is not a racer
    /// sphere returns null.
    /// </summary>
    public Player FindPlayer(GameObject obj)
    {
        if (Player.Instance.sphere == obj)
        {
            return Player.Instance;
        }

        foreach (var ai in RaceManager.Instance.aiList)
        {
            if (ai.sphere == obj)
            {
                return ai;
            }
        }

        return null;
    }
}
