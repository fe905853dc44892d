/*
 * In debug builds, draws the smoothed frame time and frame rate in the top-left corner of the
 * screen.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    #region Variables ------------

    private float deltaTime;

    [SerializeField]
    private bool showFPS;

    #endregion

    #region Core Methods -------------

    void Update()
    {
        // Overwritten every frame, so the inspector value has no lasting effect.
        showFPS = Debug.isDebugBuild;
        // An exponential average: each frame moves deltaTime a tenth of the way toward the latest
        // frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        // Hidden while time is paused.
        if (showFPS && Time.timeScale > 0)
        {
            int screenWidth = Screen.width;
            int screenHeight = Screen.height;

            GUIStyle style = new GUIStyle();

            // Text height is 2% of the screen height, e.g. 21 pixels at 1080.
            Rect rect = new Rect(0, 0, screenWidth, screenHeight * 2 / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = screenHeight * 2 / 100;
            style.normal.textColor = new Color(1, 0, .5f, 1);

            float msec = deltaTime * 1000f;
            // Example: an average of 0.0167 s shows "16.7 ms (60 fps)".
            float fps = 1f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

            GUI.Label(rect, text, style);
        }
    }

    #endregion
}
