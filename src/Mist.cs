/*
 * Shows mist over a player's base and switches to a second, winning mist while that base's player
 * alone holds the top score. Awake takes the two particle systems from the first and second child,
 * stores their start colours and stops the winning mist. Update waits until the parent base
 * reports a player number, then each frame compares that player's score with the ranked scores and
 * switches which mist plays, with a one-shot sound when the winning mist starts. SacrificeColour
 * tints the visible mist green or red for 0.75 s, then restores its stored colour.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class Mist : MonoBehaviour {

    ParticleSystem mainMist;
    ParticleSystem winningMist;

    RitualBase ritualBase;
    GameState gameState;

    bool indexAssigned;
    [SerializeField]
    int index;


    [SerializeField]
    Color defaultColour = new Color();
    [SerializeField]
    Color winDefaultColour = new Color();

    [SerializeField]
    Color positiveColour = new Color();
    [SerializeField]
    Color negativeColour = new Color();

    
    [FMODUnity.EventRef]
    public string winningMistAud;

    void Awake()
    {
        ritualBase = transform.parent.GetComponent<RitualBase>();
        gameState = FindObjectOfType<GameState>();
        mainMist = transform.GetChild(0).GetComponentInChildren<ParticleSystem>();
        winningMist = transform.GetChild(1).GetComponentInChildren<ParticleSystem>();

        // These stored colours are what each tint coroutine restores afterwards.
        winDefaultColour = winningMist.startColor;
        defaultColour = mainMist.startColor;


        winningMist.Stop();

        // Any inspector values for the two tints are replaced here; only the alpha is matched to
        // the main mist, so tinting keeps its transparency.
        positiveColour = new Color(0, 255, 00);
        negativeColour = new Color(255, 00, 00);

        positiveColour.a = negativeColour.a = mainMist.startColor.a;
     


    }

    public void SacrificeColour(bool positive)
    {


        // Tints whichever mist is showing: the main mist when the winning one is stopped,
        // otherwise the winning mist. Stopping coroutines first cuts short any earlier tint, so
        // both mists get their stored colours back first.
        mainMist.startColor = defaultColour;
        winningMist.startColor = winDefaultColour;
        if (winningMist.isStopped)
        {
            StopAllCoroutines();
            StartCoroutine(Sacrifice(positive));
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(Sacrifice2(positive));
        }

    }

    IEnumerator Sacrifice(bool positive)
    {
        // Alpha is read again on every call, so later changes to the mist's transparency carry
        // into the tint.
        positiveColour.a = negativeColour.a = mainMist.startColor.a;

        if (positive)
        {
            mainMist.startColor = positiveColour;
        }
        else
        {
            mainMist.startColor = negativeColour;
        }

        yield return new WaitForSeconds(0.75F);

        mainMist.startColor = defaultColour;

    }

    IEnumerator Sacrifice2(bool positive)
    {
        positiveColour.a = negativeColour.a = winningMist.startColor.a;

        if (positive)
        {
            winningMist.startColor = positiveColour;
        }
        else
        {
            winningMist.startColor = negativeColour;
        }

        yield return new WaitForSeconds(0.75F);

        winningMist.startColor = winDefaultColour;

    }


    void Update()
    {
        AssignIndex();


        if (indexAssigned)
        {
            if (IsBaseWinning())
            {

                // The isStopped check means the swap and sound happen once per change of leader,
                // not every frame.
                if (winningMist.isStopped)
                {
                    winningMist.Play();
                    mainMist.Stop();
                    RuntimeManager.PlayOneShot(winningMistAud, this.transform.position);
                }


            }
            else
            {
                if (mainMist.isStopped)
                {
                    winningMist.Stop();
                    mainMist.Play();
                }
            }

        }

    }

    void AssignIndex()
    {

        if (!indexAssigned)
        {
            // Any exception leaves the flag false, so Update tries again next frame.
            try
            {
                index = ritualBase.PlayerID.Number;
                indexAssigned = true;
            }
            catch (System.Exception)
            {
                indexAssigned = false;
            }
        }
    }

    bool IsBaseWinning()
    {
        try
        {
            // A base wins only if its score equals the top ranked score and the second-ranked
            // score is lower: with ranked scores 5 and 3, this player on 5 wins; with 5 and 5
            // nobody wins. Any exception counts as not winning.
            if (gameState.Scores[index] == gameState.RankedScores[0] && gameState.RankedScores[0] != gameState.RankedScores[1])
            {
                return true;
            }

            return false;
        }
        catch (System.Exception)
        {
            return false;
        }

    }








}
