/*
 * Builds the end-of-round chart. Start reads the totals from the round system, finds the winner
 * and the lowest score, and works out a target top offset for each of four bars. InterpBars then
 * grows the bars and counts their labels up under a drum roll. ShowWinnerDisc then dissolves the
 * gray disc to reveal the winner's disc. The menu button stays disabled until that whole sequence
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using FMODUnity;

public class ScoreChart : MonoBehaviour {

	// ---------------- Audio ------------ //
	[EventRefAttribute] public string drumRollAud;
	[EventRefAttribute] public string victoryAud;
	private FMOD.Studio.EventInstance drumRollEvent;

    /// <summary>
    /// largestScore is the top score; lowestScore starts at 0, so it is never above 0.
    /// </summary>
    float largestScore;
    float lowestScore;
    /// <summary>
    /// Amount added to every score so the lowest becomes 0; it stays 0 when no score is negative.
    /// </summary>
    float belowZero;
    [SerializeField]
    private Button menuButton;

    public SpriteSwapper winningDisc;
    public Image grayDisc;

    int winnerIndex;

    private RoundSystem roundSystem;

    // ---------------- Components ------------ //

    private RectTransform rectTransform;
    
    // ---------------- Variables -------------- //

    public int[] finalScores = new int[4];

    public int[] finalAdjustedScores = new int[4];

    private float capHeight;

    [SerializeField]
    private float maxSize = 200;

    private RectTransform[] barTransforms = new RectTransform[4];
    private Text[] barTexts = new Text[4];
    private Vector2[] initialScales = new Vector2[4];
    private Vector2[] initialPositions = new Vector2[4];
    private Vector2[] newScales = new Vector2[4];
    private Vector2[] newPositions = new Vector2[4];
    public System.Collections.Generic.List<int> sortingList = new System.Collections.Generic.List<int>();

    #region Unity Methods ------------------------

    void Start ()
    {
		drumRollEvent = RuntimeManager.CreateInstance(drumRollAud);

        menuButton.interactable = false;

        roundSystem = FindObjectOfType<RoundSystem>();

        winningDisc = GameObject.Find("WinnerDisc").GetComponent<SpriteSwapper>();

        grayDisc = GameObject.Find("GrayDisc").GetComponent<Image>();

        grayDisc.material.SetFloat("_Cutoff", 0);

        // Without a round system, the inspector-set finalScores are used.
        if (roundSystem != null)
            finalScores = roundSystem.TotalScores;

        rectTransform = GetComponent<RectTransform>();

        maxSize = transform.GetChild(0).GetComponent<RectTransform>().rect.height;

        // Expects exactly four children, each with its label at child 0 and its bar at child 1.
        for (int i = 0; i < barTransforms.Length; ++i)
        {
            barTransforms[i] = transform.GetChild(i).GetChild(1).GetComponent<RectTransform>();

            barTexts[i] = transform.GetChild(i).GetChild(0).GetComponent<Text>();

            initialScales[i] = barTransforms[i].offsetMax;

            initialPositions[i] = barTransforms[i].position;

            // The strict comparison keeps the first of tied leaders, whatever the sign of the top
            // score.
            if (i == 0 || finalScores[i] > largestScore)
            {
                largestScore = finalScores[i];

                winnerIndex = i;
            }

            if (finalScores[i] < lowestScore)
            {
                lowestScore = finalScores[i];
            }
        }
        
        capHeight = barTransforms[0].transform.GetChild(0).GetComponent<RectTransform>().rect.height;

        if (lowestScore < 0)
            belowZero = -lowestScore;

        for (int i = 0; i < barTransforms.Length; ++i)
        {
            // Maps the shifted score onto the space between the two caps as a top offset. Example:
            // maxSize 200, capHeight 10 and scores 10, 5, 0, -5 give belowZero 5 and largest 10.
            // Score 10 gives 15/15 × 180 − 180 = 0 (full height), and score -5 gives −180, leaving
            // only the caps. When every score is the same and none is above 0, the divisor is 0;
            // it is taken as 1, so only the caps show.
            newScales[i] = new Vector2(initialScales[i].x, (((finalScores[i] + belowZero) / Mathf.Max(largestScore + belowZero, 1)) * (maxSize - (capHeight * 2))) - maxSize + (capHeight * 2));

            Debug.Log(initialScales[i].y);
            Debug.Log(newScales[i].y);

            // These positions are only read by the debug lines drawn in Update.
            newPositions[i] = new Vector2(initialPositions[i].x, initialPositions[i].y + (newScales[i].x / 60));
        }

        winningDisc.SetImage(winnerIndex);

        StartCoroutine(InterpBars(60));
    }

    void Update ()
    {
        for (int i = 0; i < initialPositions.Length; ++i)
            Debug.DrawLine(initialPositions[i], newPositions[i]);
    }

    #endregion ------------------------------------

    #region Custom Methods -----------------------

    IEnumerator InterpBars(float steps)
    {
		drumRollEvent.start();

        for (int i = 0; i <= steps; ++i)
        {
            for (int j = 0; j < finalScores.Length; ++j)
            {
                // The sine of a quarter turn eases the growth, so bars move fast at first and slow
                // into their final height. i runs from 0 to steps inclusive, so the last pass
                // lands exactly on the target.
                barTransforms[j].offsetMax = new Vector2(barTransforms[j].offsetMax.x, Mathf.Lerp(initialScales[j].y, newScales[j].y, Mathf.Sin((i / steps) * (Mathf.PI / 2))));

                // Labels count up linearly, not eased, and truncate toward zero: 30 of 60 steps
                // toward 7 shows 3.
                barTexts[j].text = ((int)Mathf.Lerp(0, finalScores[j], i / steps)).ToString();

            }

            yield return new WaitForSeconds(1.0f/60.0f);
        }
		
		drumRollEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        StartCoroutine(ShowWinnerDisc());
    }

    IEnumerator ShowWinnerDisc()
    {
		FMODUnity.RuntimeManager.PlayOneShot(victoryAud);

        float dissolveTime = 30;

        while (dissolveTime > 0)
        {
            // The cutoff takes 1/30, 1/29 and so on up to 1/1. It climbs slowly, then jumps to 1
            // on the last of the 30 frames.
            grayDisc.material.SetFloat("_Cutoff", 1 / dissolveTime);

            dissolveTime--;

            yield return new WaitForSeconds(1.0f/60.0f);
        }

        yield return new WaitForSeconds(2);

        menuButton.interactable = true;

        menuButton.Select();
    }

    void OnDestroy()
    {
        // Puts the cutoff back to 0, the value Start also sets, since the change is made on the
        // disc's material.
        grayDisc.material.SetFloat("_Cutoff", 0);
        drumRollEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        drumRollEvent.release();
    }

    #endregion ------------------------------------

}
