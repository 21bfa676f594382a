/*
 * Persistent singleton that plays gameplay and UI sounds through dcUtil.PlaySound, choosing the
 * red, yellow or green variant from the tag on Player.Instance.sphere. Ball sounds step through
 * their array by one entry per call. A jump or Init resets that step to the first entry. Click and
 * the two challenge-winning sounds play a single fixed source.
 */
using UnityEngine;

public class SoundFx : MonoSingleton<SoundFx>
{
    public AudioSource[] ballGreen;
    public AudioSource[] ballRed;
    public AudioSource[] ballYellow;

    public AudioSource ballGreenStripe;
    public AudioSource ballRedStripe;
    public AudioSource ballYellowStripe;

    public AudioSource jumpYellow;
    public AudioSource jumpRed;
    public AudioSource jumpGreen;

    public AudioSource dash;

    public AudioSource death;
    public AudioSource deathAwardPopup;

    public AudioSource click;
    public AudioSource startSwipe;
    public AudioSource newRoad;

    public AudioSource winning1;
    public AudioSource winning2;

    /// <summary>
    /// Step shared by all colors: each ball sound raises it, and PlayJump and Init reset it to 0.
    /// </summary>
    int ballLevel = 0;

    public void Awake()
    {
        // When given a component, Unity keeps its whole GameObject across scene loads.
        DontDestroyOnLoad(this);
    }

    public void Init()
    {
        ballLevel = 0;
    }

    public void PlayBallFx()
    {
        AudioSource[] temp = null;

        switch (Player.Instance.sphere.tag)
        {
            case "Red"    : temp = ballRed;    break;
            case "Yellow" : temp = ballYellow; break;
            case "Green"  : temp = ballGreen;  break;
            // Tags other than Red, Yellow and Green use the green set.
            default       : temp = ballGreen;  break;
        }

        int index = ballLevel;
        // Clamps to the last clip: with three sources, successive calls play indices 0, 1, 2, 2, 2
        // until a reset.
        if(temp.Length <= index)
            index = temp.Length - 1;

        dcUtil.PlaySound(temp[index]);

        ballLevel++;
    }

    public void PlayBallStripe()
    {
        switch (Player.Instance.sphere.tag)
        {
            case "Red"    : dcUtil.PlaySound(ballRedStripe);    break;
            case "Yellow" : dcUtil.PlaySound(ballYellowStripe); break;
            // Any tag besides Red or Yellow, including Green, plays the green stripe.
            default       : dcUtil.PlaySound(ballGreenStripe);  break;
        }
    }

    public void PlayJump()
    {
        switch (Player.Instance.sphere.tag)
        {
            case "Red"    : dcUtil.PlaySound(jumpRed);    break;
            case "Yellow" : dcUtil.PlaySound(jumpYellow); break;
            default       : dcUtil.PlaySound(jumpGreen);  break;
        }

        ballLevel = 0;
    }

    public void PlayClick()
    {
        dcUtil.PlaySound(click);
    }

    public void PlayChallengeWinning1()
    {
        dcUtil.PlaySound(winning1);
    }

    public void PlayChallengeWinning2()
    {
        dcUtil.PlaySound(winning2);
    }
}
