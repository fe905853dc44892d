/*
 * Anchors this UI element to a sub-rectangle of its parent's background image, as that image
 * appears with its aspect ratio kept inside the parent. Start reads the texture's aspect and the
 * parent's world rectangle. When the parent is proportionally narrower than the image, it trims
 * equal gaps from the top and bottom, then turns sizeRect into anchors normalised to the parent.
 * This runs once, so later size changes are not followed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnchorToPreservedAspect : MonoBehaviour 
{

	public Rect sizeRect;

	RectTransform parentTransform;
	Image parentImage;

	Rect trueUIRect;
	Rect imageRect;
	Rect barRect;


	// Use this for initialization
	void Start () 
	{
		//Get both components
		parentTransform = (RectTransform)transform.parent;
		parentImage = parentTransform.GetComponent<Image>();

		//Get bg aspect ratio
		float imageAspect = (float)parentImage.mainTexture.width / parentImage.mainTexture.height;

		//Get world corners
		Vector3[] worldCorners = new Vector3[4];
		parentTransform.GetWorldCorners(worldCorners);
		// GetWorldCorners fills the corners clockwise from bottom-left, so corners 0 and 2 are
		// bottom-left and top-right.
		trueUIRect = new Rect (worldCorners [0].x, worldCorners [0].y, 
		                       worldCorners [2].x - worldCorners [0].x, 
		                       worldCorners [2].y - worldCorners [0].y);

		//Get the aspect ratio
		float desiredAspect = trueUIRect.width / trueUIRect.height;

		//Is transform wider?
		if(desiredAspect < imageAspect)
		{
			//Yes, Get the gap size
			float horzGap = (trueUIRect.height - trueUIRect.height * (desiredAspect / imageAspect)) / 2;

			imageRect = trueUIRect;
			imageRect.y += horzGap;
			imageRect.height -= horzGap*2;

			//Calculate the bar rect
			barRect = imageRect;
			// These steps leave barRect at sizeRect's position and size, e.g. width =
			// imageRect.width * (sizeRect.width / imageRect.width) = sizeRect.width.
			barRect.x += sizeRect.x - imageRect.x;
			barRect.width = imageRect.width * (sizeRect.width / imageRect.width);
			barRect.y += sizeRect.y - imageRect.y;
			barRect.height = imageRect.height * (sizeRect.height / imageRect.height);

			//Anchor to the bar
			RectTransform rt = (RectTransform)transform;
			// A bar starting 2 units into a 10-wide parent gets an anchor x of 0.2.
			rt.anchorMin = new Vector2((barRect.x - trueUIRect.x) / trueUIRect.width,
			                           (barRect.y - trueUIRect.y) / trueUIRect.height);
			rt.anchorMax = new Vector2((barRect.xMax - trueUIRect.x) / trueUIRect.width,
			                           (barRect.yMax - trueUIRect.y) / trueUIRect.height);
		}
	}
}
