/*
 * Shows frame time and FPS on a Text every half second, using a moving average that Update moves
 * 10% toward each frame's deltaTime.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class fpsdisplay1 : MonoBehaviour
{
	private float deltaTime = 0.0f;
	private float fps, msec;
	
	public Text textui;

	IEnumerator Start() 
	{
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		while(true){

			msec = deltaTime * 1000.0f;
			// For example, an average of 0.0167 s displays as 16.7 ms (60 fps).
			fps = 1.0f / deltaTime;
			textui.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

			yield return new WaitForSeconds(0.5F);
		}
	}
	
	void Update()
	{
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
}
