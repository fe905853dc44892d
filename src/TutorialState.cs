/*
 * Runs the tutorial's closing countdown. Once the game state reports tutorial stage 3, the timer
 * counts down on screen once per second. It then shows the loading animation, fades out, stops all
 * audio events and loads the scene named by nextLevel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using EvbeNia;
using EvbeNia.SyrovanAudio;

public class TutorialState : MonoBehaviour
{
    #region Variables ------------

    [SerializeField]
    private Text timerText;

    [SerializeField]
    private int timer = 20;

    [SerializeField]
    private string nextLevel;

    private bool timerStarted;

    // # Components # //

    private GameState gameState;

    #endregion

    #region Core Methods -------------

	void Start () 
    {
        gameState = FindObjectOfType<GameState>();

	}

    void Update () 
    {
        if (gameState.TutorialState == 3 && !timerStarted)
            StartCoroutine(TutorialCountdown());
	
	}

    #endregion

    #region Other Methods ---------

    IEnumerator TutorialCountdown()
    {
        // Set before the first yield, so the next frame's Update already sees it and no second
        // countdown starts.
        timerStarted = true;

        while (timer > 0)
        {
            // Decrementing before display shows 19 down to 0 for a timer of 20, over 20 seconds.
            timer--;
            timerText.text = timer.ToString();
            yield return new WaitForSeconds(1);
        }

        ItemUtils.Nullify();

        gameState.LoadAnim.SetActive(true);

        SceneFade.BeginFade(1, .65f);

        yield return(new WaitForEndOfFrame());

        // Polls every 0.2 s, gives up after 100 polls and loads anyway.
        int failsafe = 0;
        while (!SceneFade.FadeComplete)
        {
            failsafe++;
            if (failsafe > 100)
            {
                Debug.Log("Failsafe initiated");
                break;
            }
            yield return new WaitForSeconds(.2f);
        }


        AudioUtils.StopAllEvents();

        Application.LoadLevelAsync(nextLevel);
    }
    #endregion
}
