/*
 * Slides this UI element to the right at a fixed rate once another script sets BeginScroll to
 * true; until then it stays put.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlowScroll : MonoBehaviour 
{
	// ---------------- Components ------------ //

	private Image textImg;
	private RectTransform textTransform;

	// ---------------- Variables -------------- //

	private bool beginScroll;
	private Vector2 scrollDir = new Vector2 (1, 0);
	private float scrollSpeed = .25f;

	#region Core Methods  ---------------------

	void Start () 
	{
		textImg = GetComponent<Image> ();
		textTransform = GetComponent<RectTransform> ();
	}

	void Update () 
	{
		if (beginScroll) {
			// 0.25 units per second, whatever the frame rate.
			textTransform.position += (Vector3)scrollDir * scrollSpeed * Time.deltaTime;
		}
	}

	#endregion ---------------------------------

	#region Accessors ---------------------------

	/// <summary>
	/// A write-only switch; setting it to false halts the scroll where it is.
	/// </summary>
	public bool BeginScroll
	{
		set 
		{
			beginScroll = value;
		}
	}

	#endregion ----------------------------------
}
