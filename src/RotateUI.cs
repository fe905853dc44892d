/*
 * Spins a UI element around its z axis at rotationSpeed degrees per second, scaled by frame time.
 */
using UnityEngine;

public class RotateUI : MonoBehaviour 
{
	private RectTransform rectTransform;
	[SerializeField]
	private float rotationSpeed = 1;

	#region Core Methods -----------

	void Start () 
	{
		rectTransform = GetComponent<RectTransform> ();
	}

	void Update () 
	{
		rectTransform.Rotate (new Vector3 (0, 0, rotationSpeed * Time.deltaTime));
	}
	#endregion --------------------------------------
}
