/*
 * Draws a full-screen texture whose alpha OnGUI moves toward 0 or 1 on every GUI event, starting
 * fully opaque so the scene fades in. BeginFade sets direction and speed from anywhere.
 * FadeComplete reports when alpha has reached the end for the current direction.
 */
using UnityEngine;

public class SceneFade : MonoBehaviour {

    [SerializeField]
    Texture2D fadeTexture;
    static SceneFade instance;

    int drawDepth = -1000;

    [SerializeField]
    bool enableInitialFadeIn = true;
	// Use this for initialization
	void Start () {

        instance = this;

	}


    static float fadeSpeed = 0.35F;
    static float alpha = 1;

    static int fadeDir = -1;


    void OnGUI()
    {
        // At the default 0.35 per second, alpha goes from 1 to 0 over about 2.9 s of accumulated
        // deltaTime.
        alpha += fadeDir * fadeSpeed * Time.deltaTime;
        alpha = Mathf.Clamp01(alpha);

        

        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);

        GUI.depth = drawDepth;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);



    }

    public static void BeginFade(int _dir, float _speed)
    {
        fadeDir = _dir;

        fadeSpeed = _speed;
    }

    public static bool FadeComplete
    {
        get
        {
            return
            (fadeDir < 0 && alpha <= 0) ||
            (fadeDir > 0 && alpha >= 1);


        }
    }

    /// <summary>
    /// Every scene load restarts a fade-in from wherever alpha currently stands.
    /// </summary>
    void OnLevelWasLoaded()
    {
        BeginFade(-1, 0.35F);
    }

}
