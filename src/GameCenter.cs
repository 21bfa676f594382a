/*
 * Static helpers over Unity's Social API for signing in, reporting a score to the leaderboard with
 * ID SCORE, and opening the leaderboard UI. Each call first checks Social.localUser.authenticated.
 * When the user is not signed in, it runs Authenticate and carries on inside that call's
 * completion callback.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenter : MonoBehaviour {
    public static void GameCenterLogin(Action<bool> callback)
    {
        // The callback gets the Authenticate result, or true at once if the user is already signed
        // in; a null callback is skipped.
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    if (callback != null)
                        callback(success);

                }
                else
                {
                    if (callback != null)
                        callback(success);
                }
            });
        }
        else
        {
            if (callback != null)
                callback(true);
        }
    }

    public static void ReportScore(int score)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, "SCORE", (bool success) =>
            {
                if (success)
                    dcUtil.Log("Success to report score.");
                else
                    dcUtil.Log("Fail to report score.");
            });
        }
        else
        {
            // On a successful login ReportScore calls itself again, which now takes the
            // authenticated branch; a failed login drops the score.
            GameCenterLogin(delegate (bool success)
            {
                if (success)
                {
                    GameCenter.ReportScore(score);
                }
            });
            dcUtil.Log("Fail to report score.");
        }
    }

    public static void ShowLeaderboard()
    {
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                    Social.ShowLeaderboardUI();
            });
        }
        else
        {
            Social.ShowLeaderboardUI();
        }
    }
}
