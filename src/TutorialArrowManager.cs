/*
 * Keeps one guidance arrow per player, each starting at that player. It points to the nearest
 * spawned item that matches the item that player's base wants and that no other arrow has claimed.
 * Each player's phase decides the target: 0 means search for an item, 1 means point at the
 * player's own ritual base, and -1 means the arrow is finished and hidden. Phases are changed from
 * outside through the public list. NewItemCreated raises a flag, and the next Update re-runs the
 * item search for every player still in phase 0. All lists are indexed by player, and the code
 * relies on gameState.Players and ItemUtils.RitualBases using that same order.
 */
using System.Collections.Generic;
using EvbeNia;
using UnityEngine;
using UnityEngine.UI;

public class TutorialArrowManager : MonoBehaviour
{

    [SerializeField] private GameObject arrowPrefab;

    bool newItemCreated = false;
    [SerializeField] private GameObject waitingListText;
    [SerializeField] private GameObject arrowHasTargetText;
    [SerializeField] private GameObject phaseText;

    GameState gameState;

    List<TutorialArrow> tutorialArrows = new List<TutorialArrow>();
    List<int> tutorialArrowPhase = new List<int>();
    List<bool> arrowHasTarget = new List<bool>();

    public List<int> TutorialArrowPhase { get { return tutorialArrowPhase; } }

    public List<bool> ArrowHasTarget { get { return arrowHasTarget; } }


    private void Awake()
    {
        gameState = gameObject.GetComponent<GameState>();

        // Sizes the per-player lists before Start and InitArrows run, so the indices line up with
        // the arrows created there.
        for (int i = 0; i < gameState.NumberOfPlayers; i++)
        {
            tutorialArrowPhase.Add(0);
            arrowHasTarget.Add(false);

        }
    }


    private void Start()
    {
        InitArrows();


    }

    private void Update()
    {




        // The search is deferred to Update and runs once per flag raise, no matter how many items
        // were created since the last frame.
        if (newItemCreated)
        {
            for (int i = 0; i < arrowHasTarget.Count; i++)
            {
                if (tutorialArrowPhase[i] == 0)
                {
                    SearchForItemTarget(i);
                }

            }

            newItemCreated = false;
        }

        // Phase 1 arrows are re-aimed at the player's own base every frame, while the bases list
        // holds it (Nullify empties it before a scene load).
        for (int i = 0; i < arrowHasTarget .Count; i++)
        {
            if (tutorialArrowPhase[i] == 1 && i < ItemUtils.RitualBases.Count)
            {
                tutorialArrows[i].TargetObj = ItemUtils.RitualBases[i].gameObject;
            }
        }

        // Shows every phase in one line; for example, phases 0, 1, -1, 0 display as " 0 1 -1 0".
        if (phaseText != null)
        {
            string phase = string.Empty;

            for (int i = 0; i < tutorialArrowPhase.Count; i++)
            {
                phase = phase + " " + tutorialArrowPhase[i];
            }

            phaseText.GetComponent<Text>().text = phase;
        }
    }

    /// <summary>
    /// For phase 0 arrows only, clears arrowHasTarget when the target was destroyed or its item
    /// type no longer equals the base's DesiredItem. The arrow itself is not re-aimed here.
    /// </summary>
    public void CheckForLoneArrows()
    {
        for (int i = 0; i < tutorialArrows.Count; i++)
        {
            if (tutorialArrowPhase[i] == 0)
            {
                if (tutorialArrows[i].TargetObj == null)
                {
                    arrowHasTarget[i] = false;
                }
                else
                {
                    if (tutorialArrows[i].TargetObj.GetComponent<ItemPrefab>().Item.Type != ItemUtils.RitualBases[i].DesiredItem)
                    {
                        arrowHasTarget[i] = false;

                    }
                }
            }
        }

    }

    private void InitArrows()
    {
        for (int i = 0; i < gameState.NumberOfPlayers; i++)
        {
            tutorialArrows.Add((Instantiate(arrowPrefab, Vector3.zero, new Quaternion(0, 0, 0, 0)) as GameObject).GetComponent<TutorialArrow>());
            tutorialArrows[i].StartObj = gameState.Players[i].gameObject;
        }
    }

    /// <summary>
    /// Only items in occupied spawn zones, of the base's desired type and with NeededByArrow equal
    /// to -1 (unclaimed) are candidates.
    /// </summary>
    private void SearchForItemTarget(int playerIndex)
    {
        ItemType target = ItemUtils.RitualBases[playerIndex].DesiredItem;

        if (tutorialArrows[playerIndex].TargetObj != null)
            tutorialArrows[playerIndex].TargetObj.GetComponent<ItemPrefab>().NeededByArrow = -1;

        List<ItemPrefab> correctItems = new List<ItemPrefab>();

        for (int i = 0; i < ItemUtils.SpawnZones.Count; i++)
        {
            if (ItemUtils.SpawnZones[i].Occupied)
            {
                ItemPrefab itemPrefab = ItemUtils.SpawnZones[i].ZoneItem.GetComponent<ItemPrefab>();

                if (itemPrefab.Item.Type == target)
                {
                    if (itemPrefab.NeededByArrow == -1)
                    {
                        correctItems.Add(itemPrefab);
                    }
                }
            }
        }

        if (correctItems.Count > 0)
        {
            // Distance is measured from the player's ritual base, not from the player. Ties keep
            // the earlier item.
            float distance = float.PositiveInfinity;

            int closeItemNumber = 0;
            for (int j = 0; j < correctItems.Count; j++)
            {
                float distToItem = (correctItems[j].transform.position - ItemUtils.RitualBases[playerIndex].transform.position).magnitude;

                if (distToItem < distance)
                {
                    distance = distToItem;
                    closeItemNumber = j;
                }
            }

            tutorialArrows[playerIndex].gameObject.SetActive(true);
            tutorialArrows[playerIndex].TargetObj = correctItems[closeItemNumber].gameObject;
            // Claims the item with the player's index so that other arrows skip it.
            correctItems[closeItemNumber].NeededByArrow = playerIndex;
            arrowHasTarget[playerIndex] = true;


            Debug.Log(correctItems[closeItemNumber].Item.Type + " " + ItemUtils.RitualBases[playerIndex].DesiredItem);
        }
        else
        {
            // With no matching unclaimed item, the arrow is hidden, but its TargetObj keeps the
            // old reference.
            tutorialArrows[playerIndex].gameObject.SetActive(false);
        }


    }


    public void CompleteArrowTutorial(int playerIndex)
    {
        // Ignores player indices that have no arrow.
        if (tutorialArrows.Count > playerIndex)
            if (tutorialArrows[playerIndex] != null)
            {
                tutorialArrowPhase[playerIndex] = -1;
                tutorialArrows[playerIndex].gameObject.SetActive(false);
            }
    }

    public void NewItemCreated()
    {
        newItemCreated = true;


        CheckForLoneArrows();
    }
}
