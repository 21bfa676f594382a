/*
 * Turns a sideways-moving ball into a letter pickup by swapping its ball for a WordObject that
 * carries a character and a color.
 */
using UnityEngine;
 
public class WordLR : BallLR {
	public string character;
	public ColorType colorType;
	public GameObject wordObject;
 
	// Use this for initialization
	void Start () {
		if (ball != null) {
			Destroy(ball);
		}
		
		ball = Instantiate(wordObject, transform);
		
        WordObject wordObj = ball.GetComponent<WordObject>();
        if (wordObj != null) {
			wordObj.character = character;
			wordObj.colorType = colorType;
		}
		
		if (MonoSingleton<GameLogic>.Instance != null) {
			MoveWidth = MonoSingleton<GameLogic>.Instance.GetRoadWidth();
		}
 
		// Offsets the pickup sideways by lane position times road width: widthPosition 1 with
		// width 1.1 gives 1.1.
		ball.transform.Translate(widthPosition * MoveWidth, 0, 0);
		SetMove();
	}
	
	public void CopyObject(WordLR src){
		colorType = src.colorType;
		character = src.character;
		widthPosition = src.widthPosition;
		moveDuration = src.moveDuration;
		
		// Rerunning Start rebuilds the pickup from the copied fields.
		Start();
	}
}
