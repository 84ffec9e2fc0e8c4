/*
 * Draws a smoothed frame time and frame rate as text in the top-left corner, sized to 2% of the
 * screen height.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
	float deltaTime = 0.0f;
	
	void Update () {
		// Moves 10% toward the latest frame time each frame, e.g. 0.02 followed by 0.03 gives
		// 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	
	void OnGUI () {
		int widthPixels = Screen.width;
		int heightPixels = Screen.height;

		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(0, 0, widthPixels, heightPixels * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = heightPixels * 2 / 100;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}
}
