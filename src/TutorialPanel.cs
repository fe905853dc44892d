/*
 * Runs a series of tutorial panels while the game is paused. Each panel advances when all four
 * check marks are set or its countdown runs out. Update watches GameState.TutorialState and, at 1,
 * starts the coroutine, which sets the state to 2, pauses the game and shows the check sprites.
 * Each frame the coroutine counts down in real time and ticks a player's check on a fresh A press.
 * After the last panel it sets state 3, calls Pause again and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FMOD;
using FMODUnity;
using UnityEngine.UI;
using EvbeNia.SyrovanAudio;

public class TutorialPanel : MonoBehaviour {

    [FMODUnity.EventRef]
    public string acceptAud;
    [FMODUnity.EventRef]
    public string newPanelAud;
    [FMODUnity.EventRef]
    public string endAud;

    [SerializeField]
    bool skipWithOneController;


    [SerializeField]
    float timer = 10f;


    float actualTimer;

    float prevTime;


    [SerializeField]
    GameObject[] panels;
    int currentPanel = -1;

    Text timerText;

    Transform checkP;
    /// <summary>
    /// Four check slots, one per possible player, filled from the first four children of
    /// CheckSprites.
    /// </summary>
    SpriteSwapper[] checkSprites = new SpriteSwapper[4];
    bool[] checks = new bool[4];

    GameState gameState;
    List<PentagrabPlayer> players;

    /// <summary>
    /// Last seen A-button state per player, so a press counts only on the change from Released to
    /// Pressed.
    /// </summary>
    XInputDotNetPure.ButtonState[] previousState = new XInputDotNetPure.ButtonState[] { XInputDotNetPure.ButtonState.Released,
                                                                                        XInputDotNetPure.ButtonState.Released,
                                                                                        XInputDotNetPure.ButtonState.Released,
                                                                                        XInputDotNetPure.ButtonState.Released};
    // Use this for initialization
    void Start () {
        gameState = FindObjectOfType<GameState>();
        players = gameState.Players;

        checkP = transform.Find("CheckSprites");

        // The countdown text is the sixth child of CheckSprites.
        timerText = checkP.GetChild(5).GetComponent<Text>();

        checkP.gameObject.SetActive(false);


        for (int i = 0; i < checks.Length; i++)
        {
            checkSprites[i] = checkP.GetChild(i).GetChild(0).GetComponent<SpriteSwapper>();
        }
	}
	
	// Update is called once per frame
	void Update () {

        if (gameState.TutorialState == 1 )
        {
            StartCoroutine(TutorialPanels());
        }
    }

    IEnumerator TutorialPanels()
    {

        AudioUtils.StopInverseIgnoreBus();

        gameState.Pause();


        // Setting state 2 before the first yield stops Update from starting a second coroutine on
        // the next frame.
        gameState.TutorialState = 2;

        checkP.gameObject.SetActive(true);

        panels[0].SetActive(true);
        currentPanel = 0;

        actualTimer = timer;

        // Time.realtimeSinceStartup ignores Time.timeScale, so the countdown keeps running while
        // the game is paused.
        prevTime = Time.realtimeSinceStartup;



        while (gameState.TutorialState == 2)
        {
            // Example: with timer 10, after 10.2 s of real time actualTimer is -0.2 and the panel
            // advances; the text counts down through the rounded-up values 10 to 0.
            actualTimer -= (Time.realtimeSinceStartup - prevTime);
            prevTime = Time.realtimeSinceStartup;

            timerText.text = Mathf.CeilToInt(actualTimer).ToString();


            for (int i = 0; i < players.Count; i++)
            {

                // The S key sets every check at once without changing the tick sprites.
                if (Input.GetKeyDown(KeyCode.S))
                {
                    checks = new bool[] { true, true, true, true };

                }

                bool skipped = false;

                if (skipWithOneController)
                {
                    // With skipWithOneController on, the first player's fresh A press sets all
                    // four checks, and that press shows no tick.
                    if (players[0].PlayerID.GpState.Buttons.A == XInputDotNetPure.ButtonState.Pressed && previousState[0] == XInputDotNetPure.ButtonState.Released)
                    {
                        checks = new bool[] { true, true, true, true };
                        skipped = true;
                    }
                }
               
                // !checks[i] keeps a second press from replaying the sound. Slots without a player
                // are only set by the S key or a skip, so with fewer than four players the panel
                // otherwise waits for the timer.
                if (!skipped && players[i].PlayerID.GpState.Buttons.A == XInputDotNetPure.ButtonState.Pressed && previousState[i] == XInputDotNetPure.ButtonState.Released && !checks[i])
                {
                    checks[i] = true;
                    checkSprites[i].SetImage(1);
                    RuntimeManager.PlayOneShot(acceptAud);
                }

                previousState[i] = players[i].PlayerID.GpState.Buttons.A;
            }

            bool allChecked = true;

            for (int i = 0; i < checks.Length; i++)
            {
                if (checks[i] != true)
                {
                   allChecked = false;
                }
            }

            // The countdown falling below zero advances even if some checks are missing.
            if (allChecked || actualTimer < 0)
            {
                if (currentPanel + 1 == panels.Length)
                {
                    gameState.TutorialState = 3;
                    // The same Pause call as at the start is made again when leaving the tutorial.
                    gameState.Pause();
                    RuntimeManager.PlayOneShot(endAud);

                    // Destroying the object also ends this coroutine.
                    Destroy(this.gameObject);
                }
                else
                {
                    SetPanel(currentPanel + 1);
                }
            }

            yield return null;
        }

    }

    void SetPanel(int index)
    {

        // Each new panel gets the full countdown again, and all checks and ticks are cleared
        // below.
        actualTimer = timer;

        panels[currentPanel].SetActive(false);
        panels[index].SetActive(true);

        currentPanel = index;

        for (int i = 0; i < checks.Length; i++)
        {
            checks[i] = false;
            checkSprites[i].SetImage(0);
        }

        RuntimeManager.PlayOneShot(newPanelAud);


    }

}
