/*
 * Tracks the lobby tutorial through three stages: scoring, sabotage and completion. For each of
 * four player slots it records who has finished the current stage and shows a tick for them. The
 * caller sets AllScored and AllSabotaged, then calls UpdateTutorialStages to get the message to
 * display. A stage's one-time actions run only on the call where the stage changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialLobbyEvents
{
    public enum TutorialProgress { FirstStage, SecondStage, LastStage }

    TutorialProgress stage;

    bool allScored = false, allSabotaged = false;

    bool tutorialOver = false;

    /// <summary>
    /// Fixed at four slots whatever the player count; player indices above 3 throw.
    /// </summary>
    bool[] scored = new bool[4];
    bool[] sabotaged = new bool[4];
    GameObject[] ticks;
    GameState gameState;

    public bool AllScored { get => allScored; set => allScored = value; }
    public bool AllSabotaged { get => allSabotaged; set => allSabotaged = value; }
    public bool TutorialOver { get => tutorialOver; set => tutorialOver = value; }
    public bool[] Scored { get => scored; set => scored = value; }
    public bool[] Sabotaged { get => sabotaged; set => sabotaged = value; }
    public GameObject[] Ticks { get => ticks; set => ticks = value; }

    string[] messages = new string[3]
    {
        "       to pick up item. Return matching item to your Base",
        "Sabotage by placing a wrong item in another Base",
        "Tutorial Completed"
    };

    public TutorialLobbyEvents(GameObject[] _ticks, GameState _gameState)
    {
        ticks = _ticks;
        gameState = _gameState;
        DeactivateAllTicks();
    }

    public IEnumerator InitialiseText(RectTransform textTransform)
    {
        textTransform.sizeDelta = new Vector2(292, 86);
        // Applies the size, then yields once before the coroutine ends.
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Returns true for an empty array. For example, {true, false, true} returns false at the
    /// second entry.
    /// </summary>
    public bool CheckIfAllTrue(bool[] boolArray)
    {
        bool value = true;

        foreach (var singular in boolArray)
        {
            if (!singular)
            {
                value = false;
                break;
            }
        }

        return value;
    }

    /// <summary>
    /// Records progress only for the current stage; in LastStage it still shows the player's tick
    /// without recording anything.
    /// </summary>
    public void UpdateTutorialProgress(int playerIndex)
    {
        switch (stage)
        {
            case TutorialProgress.FirstStage:
                scored[playerIndex] = true;
                break;

            case TutorialProgress.SecondStage:
                sabotaged[playerIndex] = true;
                break;

            default:
                break;
        }

        ticks[playerIndex].SetActive(true);

    }

    public string UpdateTutorialStages()
    {
        string message = string.Empty;

        // First Stage
        if (!allScored && !allSabotaged)
        {
            stage = TutorialProgress.FirstStage;

            message = messages[0];
        }
        // Second Stage
        else if (allScored && !allSabotaged)
        {
            // Entry actions run only while stage still says FirstStage, so they happen once; stage
            // is moved forward right after.
            if (stage == TutorialProgress.FirstStage)
            {
                DeactivateAllTicks();
                // Remove A button
                GameObject.Destroy(GameObject.Find("A_button"));
                gameState.StartCoroutine(gameState.ShrinkTutorialText());
            }

            message = messages[1];
            stage = TutorialProgress.SecondStage;
        }
        // Last Stage
        else if (allScored && allSabotaged)
        {
            if (stage == TutorialProgress.SecondStage)
            {
                DeactivateAllTicks();
                stage = TutorialProgress.LastStage;

                gameState.StartCoroutine(gameState.ShrinkTutorialText());



            }

            message = messages[2];
            // Set on every call that reaches the last stage, not only the first one.
            tutorialOver = true;

        }

        return message;
    }

    private void DeactivateAllTicks()
    {
        foreach (var tick in ticks)
        {
            tick.SetActive(false);
        }
    }

    /// <summary>
    /// Ends the tutorial without changing stage or ticks.
    /// </summary>
    public void ForceEnd()
    {
        tutorialOver = true;
    }
}
