/*
 * Camera helper reached through static members. Awake renders the second camera under this object
 * into a screen-sized texture, which OnGUI draws over the screen while that camera is active.
 * PauseGame switches the grayscale effect, and StartScreenShake jitters the camera's local
 * position. The static calls use the last instance to run Awake, so one must exist before they are
 * called.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using EvbeNia;

public class CameraFunctionality : MonoBehaviour
{
    static CameraFunctionality instance;
    public Camera secondaryCamera;
    RenderTexture target;

    static Grayscale grayscale;
    Vector3 originalPosition;

    // Use this for initialization
    void Awake()
    {
        // GetComponentsInChildren lists a camera on this object itself first, so element 1 is the
        // next camera down.
        secondaryCamera = GetComponentsInChildren<Camera>()[1];
        target = new RenderTexture(Screen.width, Screen.height, 0);
        secondaryCamera.targetTexture = target;

        grayscale = GetComponent<Grayscale>();

        originalPosition = transform.localPosition;

        instance = this;
    }

    void OnDestroy()
    {
        // The texture made in Awake goes with this camera.
        Destroy(target);
    }

    void OnGUI()
    {
        // A lower GUI depth draws on top, so this texture covers OnGUI content with higher depth
        // values.
        GUI.depth = -1001;
        if (secondaryCamera.isActiveAndEnabled)
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), target, ScaleMode.ScaleToFit);
        }
    }

    public static void PauseGame(bool paused)
    {
        if (paused)
        {
            grayscale.enabled = true;
        }
        else
        {
            grayscale.enabled = false;
        }
    }

    public static void StartScreenShake(float shakeDuration, float shakeAmount)
    {
        // Stopping coroutines first ends any running shake, so a new shake replaces the old one
        // instead of stacking.
        instance.StopAllCoroutines();
        instance.StartCoroutine(instance.ScreenShake(shakeDuration, shakeAmount));
    }

    IEnumerator ScreenShake(float shakeDuration, float shakeAmount)
    {
        float stopTime = Time.time + shakeDuration;
        while (Time.time < stopTime)
        {
            // Offsets are random within a circle of radius shakeAmount in x and y, always from the
            // stored rest position, so the camera doesn't drift.
            transform.localPosition = originalPosition + (Vector3)Random.insideUnitCircle * shakeAmount;
            shakeDuration -= Time.deltaTime;
            yield return null;
        }
        transform.localPosition = originalPosition;
    }
}
