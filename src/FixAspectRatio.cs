/*
 * Start logs the screen's width-to-height ratio. FixRatio resizes and centres the camera viewport
 * rect against a 16:9 target, with one branch filling the full width and the other the full
 * height.
 */
using UnityEngine;

public class FixAspectRatio : MonoBehaviour 
{

	float[] desiredRatios = {16f / 9f, 16f/10};
	// Use this for initialization
	void Start () {
		// Both sides are cast to float so the division is not done in integers.
		float currentRatio = (float)Screen.width / (float)Screen.height;
		Debug.Log(currentRatio);
	}
	
	void FixRatio(){
		// target aspect ratio
		float targetratio = 16f / 9f; // = 1,7777778
		 
		// determine the game window's current aspect ratio
		float windowaspect = (float)Screen.width / (float)Screen.height;
		 
		// current viewport height should be scaled by this amount
		float scalheight = windowaspect / targetratio;
		 
		// obtain camera component so we can modify its viewport
		Camera camera = GetComponent<Camera>();

		if (scalheight < 1.0f)
		{
		    Rect rect = camera.rect;

		    rect.width = 1.0f;
		    rect.height = scalheight;
		    rect.x = 0;
		    rect.y = (1.0f - scalheight) / 2.0f;
		    
		    camera.rect = rect;
		}
		else // add pillarbox
		{
		    // In this branch the width is the reciprocal of scalheight, and x is set to (1 -
		    // width) / 2 to centre it.
		    float scalewidth = 1.0f / scalheight;

		    Rect rect = camera.rect;
		    rect.width = scalewidth;
		    rect.height = 1.0f;
		    rect.x = (1.0f - scalewidth) / 2.0f;
		    rect.y = 0;

		    camera.rect = rect;
		}
	}
}
