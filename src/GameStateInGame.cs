/*
 * Runs active play. Begin shows the tutorial on the first run ever, tracked by a persisted
 * PlayerPrefs flag, and otherwise starts play; End stops play and passes to the end state. A pause
 * freezes Time.timeScale at 0 and shows the pause screen while play is live, and OnPause reuses
 * the same checks. OnTryAgain here resumes from that pause, while OnGoMain leaves through the end
 * state.
 */
using UnityEngine;

public class GameStateInGame : GameState
{
    bool bShowTutorial = false;

    public override void Begin()
    {
        // The tutorial branch does not start play. bShowTutorial makes a second Begin on this
        // instance take the play branch.
        if (!bShowTutorial && (PlayerPrefs.GetInt("SHOW_TUTORIAL", 0) == 0))
        {
            UI.Instance.tutorial.Show();
            bShowTutorial = true;
            PlayerPrefs.SetInt("SHOW_TUTORIAL", 1);
        }
        else
        {
            UI.Instance.ingame.Show();
            GameController.Instance.SetGameState(GameController.State.PLAYING);
            GameLogic.Instance.SetSpeed();
            Player.Instance.StartShowWind();
            Player.Instance.tail.SetActive(true);
        }
    }

    public override void End()
    {
        GameController.Instance.SetGameState(GameController.State.END);
        UI.Instance.ingame.gameObject.SetActive(false);

        Player.Instance.StopShowWind();
        nextState = GameController.Instance.gamestateEnd;
        base.End();
    }

    private void OnApplicationPause(bool pause)
    {
        // Only a pause (pause true) acts; a resume does nothing here, so timeScale stays 0 until
        // OnTryAgain or OnGoMain restores it. Every mode requires play to be running and the
        // player alive, and every mode except endless also requires its manager not to be
        // complete.
        if (GameLogic.gameMode == GameMode.ENDLESS)
        {
            if (GameController.Instance.IsPlaying() && Player.Instance.IsLive)
            {
                if (pause)
                {
                    Time.timeScale = 0.0f;
                    UI.Instance.pause.Show();
                }
            }
        }

        else if (GameLogic.gameMode == GameMode.SPEED)
        {
            if (GameController.Instance.IsPlaying() && Player.Instance.IsLive && !SpeedManager.Instance.bComplete)
            {
                if (pause)
                {
                    Time.timeScale = 0.0f;
                    UI.Instance.pause.Show();
                }
            }
        }

        else if (GameLogic.gameMode == GameMode.CLASSIC)
        {
            if (GameController.Instance.IsPlaying() && Player.Instance.IsLive && !ClassicManager.Instance.bComplete)
            {
                if (pause)
                {
                    Time.timeScale = 0.0f;
                    UI.Instance.pause.Show();
                }
            }
        }
        else if (GameLogic.gameMode == GameMode.RACE)
        {
            if (GameController.Instance.IsPlaying() && Player.Instance.IsLive && !RaceManager.Instance.bComplete)
            {
                if (pause)
                {
                    Time.timeScale = 0.0f;
                    UI.Instance.pause.Show();
                }
            }
        }
        else if (GameLogic.gameMode == GameMode.WORD)
        {
            if (GameController.Instance.IsPlaying() && Player.Instance.IsLive && !WordManager.Instance.bComplete)
            {
                if (pause)
                {
                    Time.timeScale = 0.0f;
                    UI.Instance.pause.Show();
                }
            }
        }
        else if (GameLogic.gameMode == GameMode.TWOTRACK)
        {
            if (GameController.Instance.IsPlaying() && Player.Instance.IsLive && !TwoTrackManager.Instance.bComplete)
            {
                if (pause)
                {
                    Time.timeScale = 0.0f;
                    UI.Instance.pause.Show();
                }
            }
        }
        else if (GameLogic.gameMode == GameMode.STAGEMODE)
        {
            if (GameController.Instance.IsPlaying() && Player.Instance.IsLive && !StageModeManager.Instance.bComplete)
            {
                if (pause)
                {
                    Time.timeScale = 0.0f;
                    UI.Instance.pause.Show();
                }
            }
        }
    }

    public void OnGoMain()
    {
        UI.Instance.fade.Show();
        GameController.Instance.gamestateEnd.OnGoMain();
        GameController.Instance.SetGameState(GameController.State.END);
        // timeScale goes back to 1 after the end state's OnGoMain runs. In non-endless modes that
        // scene reload waits on a 0.5 s tween interval, which uses scaled time by default and
        // would not advance at 0.
        Time.timeScale = 1.0f;
    }

    public void OnTryAgain()
    {
        UI.Instance.pause.gameObject.SetActive(false);
        Time.timeScale = 1.0f;
        // This retry only resumes the paused run where it stopped, with the grayscale amount set
        // back to 0.
        Camera.main.GetComponent<GrayScale>().ScaleAmount = 0;

    }

    public void OnPause()
    {
        this.OnApplicationPause(true);
    }

}
