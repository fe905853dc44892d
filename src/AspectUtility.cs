/*
 * On screens more than 1% narrower than 16:9, this enlarges the camera's orthographic size by 16:9
 * divided by the current aspect, so the visible width stays that of a 16:9 view.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AspectUtility : MonoBehaviour {

    static float desiredAspectRatio = 16f / 9f;
    Camera cam;

    // Use this for initialization
    void Awake () {
        cam = GetComponent<Camera>();
        if (cam.aspect < desiredAspectRatio - desiredAspectRatio/100)
        {
            cam.orthographicSize *= desiredAspectRatio/cam.aspect;
        }
        else if (cam.aspect > desiredAspectRatio + desiredAspectRatio / 100)
        {
        }
    }
	
}
