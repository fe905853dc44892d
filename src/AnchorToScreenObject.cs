/*
 * Places this UI element once, in Start, over a world point. It uses the anchor object's position
 * if one is set and worldSpaceAnchor otherwise, both shifted by offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnchorToScreenObject : MonoBehaviour 
{
	#region Variables ------------

    // ------------ Components ------------
    [SerializeField]
	private Camera camera;
    [SerializeField]
	private Canvas canvas;
    private GameState gameState;

    private RectTransform rTransform;
	
    [SerializeField]
	private GameObject anchor;
    [SerializeField]
    private Vector3 worldSpaceAnchor;

	
	public Vector2 offset;
	

	#endregion

	#region Core Methods
	void Start()
    {
		// Replaces any camera set in the inspector.
		camera = Camera.main;

		canvas = GetComponentInParent<Canvas> ();
		
		rTransform = GetComponent<RectTransform>();
		
		if(anchor != null)
			rTransform.localPosition = AnchorUI(anchor.transform.position);
        else
            rTransform.localPosition = AnchorUI(worldSpaceAnchor);
    }
	private Vector2 AnchorUI(Vector3 anchorPos)
	{
		Vector2 resultPos;
		
		RectTransform CanvasRect = canvas.GetComponent<RectTransform>();

		float UI_width = CanvasRect.sizeDelta.x;
		float UI_height = CanvasRect.sizeDelta.y;

		// The offset is added in world units before projection. Dividing by the screen size gives
		// a 0-to-1 fraction across the screen.
		float newWidth = camera.WorldToScreenPoint (anchorPos + (Vector3)offset).x / Screen.width;
		float newHeight = camera.WorldToScreenPoint (anchorPos + (Vector3)offset).y / Screen.height;

		// Turns the fraction into coordinates measured from the canvas centre: a point 0.75 across
		// a 1920-wide canvas lands at 480.
		resultPos = new Vector2(((UI_width  * newWidth) - UI_width / 2),((UI_height * newHeight) - UI_height / 2));

        return resultPos;
	}
	#endregion
}
