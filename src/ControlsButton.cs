/*
 * A left click on this object sets inOptions. Update applies the flag to the menu every frame, so
 * setting the public field from elsewhere also shows or hides the menu.
 */
using UnityEngine;

public class ControlsButton : MonoBehaviour {

	public GameObject ControlMenu;
	public bool inOptions;

	// Use this for initialization
	void Start () {
		inOptions = false;
		ControlMenu.SetActive(inOptions);
	
	}
	
	void OnMouseOver()
	{
		if (Input.GetMouseButtonDown(0)) 
		{
			inOptions=true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		ControlMenu.SetActive(inOptions);
	
	}
}
