/*
 * A stage button in a challenge list or map. Init reads the stage's ChallengeInfo from GameLogic
 * for mode and stageNumber. In map mode it hides the number and, when the stage is cleared, shows
 * the cleared image and fades out the background. Otherwise it prints the number and tints the
 * background when cleared. Start calls Init only when the map is not in use, so in map mode Init
 * must be called from elsewhere. OnSelect opens the map start popup for this stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeButton : MonoBehaviour
{
    public Text textNumber;
	public Image imageBg;
    public Color clearedColor;
    public int stageNumber;
    public int buttonNumber;
    private bool isCleared;
    
    public GameMode mode;
    public GameObject imgCleared;

	public void Start()
	{
        if (MonoSingleton<GameInfo>.Instance.UseChallengeMap)
            return;

        Init();
	}
    
    public void Init()
    {
        // Copied on every Init, so it follows the stageNumber set in the inspector.
        buttonNumber = stageNumber;
        ChallengeInfo data = MonoSingleton<GameLogic>.Instance.GetInfo(mode, stageNumber);
        isCleared = data.IsCleared();
        
        if (MonoSingleton<GameInfo>.Instance.UseChallengeMap)
        {
            textNumber.gameObject.SetActive(false);
            
            if(isCleared && imgCleared != null)
            {
                imgCleared.SetActive(true);
                imageBg.CrossFadeAlpha(0f, 0.1f, false);
            }
        } 
        else
        {
            textNumber.text = $"{buttonNumber}";

            if (isCleared)
            {
                imageBg.color = clearedColor;
            }
        } 
    }

    public void OnSelect()
    {
        SoundFx.Instance.PlayClick();
        UI.Instance.challengeMapStartPopup.ShowChallengeMap(mode, stageNumber, buttonNumber);

        
    }
}
