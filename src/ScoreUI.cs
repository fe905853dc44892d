/*
 * Keeps a horizontal strip of per-player score bars whose widths share out the strip in proportion
 * to each player's score. Start collects the ritual bases by player number, the bar children of
 * "ScoreBarDisplay" and the banner sprites. InitScoreTData then gives every bar a quarter share,
 * and AlterScoreBar sizes the bars for the current scores. Each later AlterScoreBar call starts
 * from the last targets, animates the bars toward the new ones and reports the leader to the light
 * colour code. Without a "ScoreBarDisplay" object the bars are never touched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScoreUI : MonoBehaviour 
{
    #region Variables -----------------

    // ------------ Inspector Variables ------------ //
    // ===================================
    [SerializeField]
    private bool scoreIndicators;

    // ------------ Non-Inspector Variables ------------ //
    // ========================================

    private List<PentagrabPlayer> players = new List<PentagrabPlayer>();

    /// <summary>
    /// One bar per player, in the display's child order; bar i is matched to score i.
    /// </summary>
    private List<RectTransform> scoreBarTransforms = new List<RectTransform>();

    // ------------ Components ------------ //
    // ========================================

    private GameState gameState;

    private RitualBase[] ritualBases;

    private SpriteRenderer[] pentagramSprites;

    private GameObject scoreBarParent;

    private Image scoreBanner;

    private Sprite[] banners;

    private SpriteSwapper bannerSpriteSwapper;


    // ------------ Non-Inspector Variables ------------ //
    // ========================================


    private Vector3 scoreBarPos;
    private Vector3 scoreBarScale;

    private float barWidth;

    private float barLossy;

    private Vector3[] newScoreScales;
    private Vector3[] newScorePositions;

    #endregion ------------------

    #region Core Methods ------------------

    void Start () 
    {
        gameState = FindObjectOfType<GameState>();
        players = gameState.Players;

        RitualBase[] rBases = FindObjectsOfType<RitualBase>();
        ritualBases = new RitualBase[rBases.Length];
        pentagramSprites = new SpriteRenderer[rBases.Length];

        scoreBarParent = GameObject.Find("ScoreBarDisplay");

        for (int i = 0; i < rBases.Length; ++i)
        {
            // Indexed by player number, so the numbers must run from 0 to one less than the number
            // of bases.
            ritualBases[rBases[i].PlayerID.Number] = rBases[i];
            pentagramSprites[rBases[i].PlayerID.Number] = rBases[i].transform.Find("Pentagram").GetComponent<SpriteRenderer>();
        }

        if (scoreBarParent != null)
        {
            RectTransform scoreBarRectTransform
                 = scoreBarParent.GetComponent<RectTransform>();
            for (int i = 0; i < gameState.NumberOfPlayers; i++)
            {
                scoreBarTransforms.Add(scoreBarRectTransform.GetChild(i) as RectTransform);
            }
            // The first bar's world position is the left edge from which all bars are laid end to
            // end.
            scoreBarPos = scoreBarTransforms[0].position;
            scoreBarScale = scoreBarTransforms[0].lossyScale;

            scoreBanner = scoreBarParent.GetComponent<Image>();

            banners = new Sprite[gameState.NumberOfPlayers + 1];

            for(int i = 0; i < gameState.NumberOfPlayers + 1; ++i)
            {
                // Banner sprites are loaded for indices 0 to NumberOfPlayers inclusive.
                banners[i] = Resources.Load<Sprite>("Sprites/UI Sprites/SCORE_Banner_" + i);
            }

            bannerSpriteSwapper = scoreBarRectTransform.GetComponent<SpriteSwapper>();

            // Width in canvas units that a bar's anchors span. InterpScoreDisplay subtracts its
            // sizeDelta from this width: a 0.25 scale on a 400-wide span gives −300, leaving 100.
            barWidth = scoreBarTransforms[0].anchorMax.x - scoreBarTransforms[0].anchorMin.x;
            barWidth *= scoreBarRectTransform.rect.width;
            // Converts canvas units to world units when bars are positioned.
            barLossy = scoreBarTransforms[0].lossyScale.x;
        }

        // Order matters: AlterScoreBar reads newScoreScales and newScorePositions as its starting
        // state, so they must be filled first.
        InitScoreTData();
        AlterScoreBar();
    }

    #endregion ---------------------------

    #region Other Methods ------------------

    // ------------ Score Methods ------------ //
    // ========================================

    IEnumerator InterpScoreDisplay(List<RectTransform> transforms, Vector3[] oldScoreScales = null, Vector3[] newScoreScales = null, Vector3[] oldScorePositions = null, Vector3[] newScorePositions = null, int iter = 20)
    {
        // Blends scale and position linearly over iter frames, 1/60 s apart. With the default 20,
        // the last blended frame is at 19/20, so the loop after it snaps to the exact targets.
        // Only the x of each scale is used, as a fraction of barWidth.
        for (int i = 0; i < iter; ++i)
        {
            for (int j = 0; j < transforms.Count; ++j)
            {
                Vector3 interpScale = oldScoreScales[j] + (newScoreScales[j] - oldScoreScales[j]) * ((float)i / iter);
                Vector3 interpPosition = oldScorePositions[j] + (newScorePositions[j] - oldScorePositions[j]) * ((float)i / iter);

                transforms[j].sizeDelta = new Vector2(-barWidth * (-interpScale.x + 1), 0);
                transforms[j].position = interpPosition;
            }
            yield return new WaitForSeconds(1.0f / 60.0f);
        }
        for (int i = 0; i < transforms.Count; ++i)
        {
            transforms[i].position = newScorePositions[i];
            transforms[i].sizeDelta = new Vector2(-barWidth * (-newScoreScales[i].x + 1), 0);
        }
    }

    /// <summary>
    /// Initializes the newScoreScales and newScorePositions arrays
    /// </summary>
    public void InitScoreTData()
    {
        newScoreScales = new Vector3[gameState.Scores.Count];
        newScorePositions = new Vector3[gameState.Scores.Count];

        if (scoreBarTransforms.Count > 0)
        {
            for (int i = 0; i < newScoreScales.Length; ++i)
            {
                // Every bar starts with a quarter of the strip, whatever the player count.
                newScoreScales[i] = new Vector3(0.25f, 1, 1);
                newScorePositions[i] = scoreBarTransforms[i].position;
            }
        }
    }

    /// <summary>
    /// Alters the transforms of the score bars based on current score
    /// </summary>
    public void AlterScoreBar()
    {
        
        if (scoreBarParent != null)
        {
            Vector3[] oldScoreScales = new Vector3[gameState.Scores.Count];
            Vector3[] oldScorePositions = new Vector3[gameState.Scores.Count];

            for (int i = 0; i < oldScoreScales.Length; ++i)
            {
                // The previous targets become the start of the new animation, so a bar always
                // moves from where the last call aimed it.
                oldScoreScales[i] = newScoreScales[i];
                oldScorePositions[i] = newScorePositions[i];
            }

            float[] Fscores = System.Array.ConvertAll<int, float>(gameState.Scores.ToArray(), item => item);

            // get the highest score and use that for lighting
            int playerScoreIndex = 0;
            int sameScoreChecker = (int)Fscores[0];
            bool draw = false;
            // Finds the first index holding the highest score; later equal scores don't replace
            // it.
            for (int i = 1; i < Fscores.Length; i++)
            {
                if (Fscores[i] > sameScoreChecker)
                {
                    sameScoreChecker = (int)Fscores[i];
                    playerScoreIndex = i;
                }
            }
            // draw ends true only when some other index shares that top score; otherwise it is
            // false.
            for (int i = 0; i < Fscores.Length; i++)
            {
                if (Fscores[i] == sameScoreChecker)
                {
                    if (i != playerScoreIndex)
                    {
                        draw = true;
                        break;
                    }
                    else
                        draw = false;
                }

            }
			
            float min = Mathf.Min(Fscores);

            // Shifts all scores up so the lowest is 0, which keeps every share non-negative.
            if (min < 0)
            {
                float negativeOffset = -min;
                for (int i = 0; i < Fscores.Length; ++i)
                {
                    Fscores[i] += negativeOffset;
                }
            }

            float total = 0;
            for (int i = 0; i < Fscores.Length; ++i)
            {
                total += Fscores[i];
            }

			for (int i = 0; i < Fscores.Length; i++) 
			{
				// Adds a twentieth of the total to each score, so players with 0 still get a
				// visible sliver. The total grows by the same amount per player, so the shares
				// still sum to 1. Example: 3, 1, 0, 0 give a total of 4; adding 0.2 each gives a
				// total of 4.8 and shares of about 0.67, 0.25, 0.04 and 0.04.
				Fscores [i] += total / 20;
			}
			total += (total / 20) * Fscores.Length;

            float totalScaleX = 0;

            for (int i = 0; i < Fscores.Length; i++)
            {
                // The total is 0 only when every shifted score is 0, and then the strip is split
                // evenly.
                if(total != 0)
                    newScoreScales[i] = new Vector3(Fscores[i] / total, 1, 1);
                else
                    newScoreScales[i] = new Vector3(1f /Fscores.Length, 1, 1);
                
                // Each bar starts where the previous bars' shares end, converted to world units.
                newScorePositions[i] = scoreBarPos + new Vector3((totalScaleX * barWidth) * barLossy, 0, 0);
                totalScaleX += newScoreScales[i].x;
            }
            
            StartCoroutine(InterpScoreDisplay(scoreBarTransforms, oldScoreScales, newScoreScales, oldScorePositions, newScorePositions));

			// Passes the leading index and the tie flag worked out above.
			ChangeLightColour.UpdateLightColour(playerScoreIndex, draw);
        }
    }

    #endregion ---------------------------
}
