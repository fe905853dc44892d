/*
 * Fades every child light of this object toward a colour chosen by index, or back to the colour
 * the first light had at start, through static calls from anywhere in the game. Start fills the
 * static fields and records the instance, so UpdateLightColour works only after Start has run.
 * Each call stops any fade in progress and starts a new one on that instance.
 */
using UnityEngine;
using System.Collections;

public class ChangeLightColour : MonoBehaviour {

    static Light[] lights;
    [SerializeField]
    static Color defaultColour;

    [SerializeField]
    Color[] _potentialColours;
    static Color[] potentialColours;
    ScoreUI scoreUI;

    static ChangeLightColour instance;

    void Start () {
        // The inspector array is copied to a static so the static coroutine can read it.
        potentialColours = _potentialColours;
        
        scoreUI = FindObjectOfType<ScoreUI>();

        //Gets all the light components in all the children gameobjects
        lights = GetComponentsInChildren<Light>();

        // Only the first light's colour is kept as the return colour, so at least one child light
        // is needed here.
        defaultColour = lights[0].color;

        instance = this;
    }

    public static void UpdateLightColour(int winnerIndex, bool draw)
    {
        instance.StopAllCoroutines();
        // winnerIndex must be a valid index into the inspector colour array.
        instance.StartCoroutine(LerpColour(winnerIndex, draw));
    }

    static IEnumerator LerpColour(int winnerIndex, bool draw)
    {
        bool complete = false;

        while(!complete)
        {
            if (lights.Length > 0 && potentialColours.Length > 0)
            {

                if (!draw)
                {
                    foreach (Light _light in lights)
                    {
                        // Each 0.1 s step closes a quarter of the remaining gap: a channel going
                        // from 0 to 1 reads 0.25, then 0.4375, then about 0.58.
                        _light.color = Color.Lerp(_light.color, potentialColours[winnerIndex], 0.25f);

                        // complete is rewritten for every light, so the loop's exit follows the
                        // last light in the array.
                        if (_light.color == potentialColours[winnerIndex])
                        {
                            complete = true;
                        }
                        else
                        {
                            complete = false;
                        }

                    }
                }
                else
                {
                    foreach (Light _light in lights)
                    {
                        _light.color = Color.Lerp(_light.color, defaultColour, 0.25f);

                        if (_light.color == defaultColour)
                        {
                            complete = true;
                        }
                        else
                        {
                            complete = false;
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

    }
}
