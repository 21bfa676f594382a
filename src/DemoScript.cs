/*
 * Draws a top-left Start button that calls Initiate.Fade with scene, loadToColor and a 0.5
 * duration.
 */
using UnityEngine;

public class DemoScript : MonoBehaviour
{
		public Color loadToColor = Color.white;
		public string scene;

		void OnGUI ()
		{
    		if (GUI.Button (new Rect (0, 0, 100, 30), "Start"))
        		{
            Initiate.Fade(scene, loadToColor, 0.5f);
        }
    }
}
