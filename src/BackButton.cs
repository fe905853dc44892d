/*
 * A left mouse click on this object sets the controls button's inOptions flag to false.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButton : MonoBehaviour 
{
	void Start ()
    {
	
	}
	
	void OnMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
            GameObject.Find("Controls_button").GetComponent<ControlsButton>().inOptions = false;
    }
}
