/*
 * Collects the PlayerID of every player listed by the scene's GameState when the scene starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialSettings : MonoBehaviour
{

    List<EvbeNia.PlayerID> playerIDs = new List<EvbeNia.PlayerID>();

    // Use this for initialization
    void Start()
    {
        List<PentagrabPlayer> playerData = GameObject.FindObjectOfType<GameState>().Players;

        foreach (var player in playerData)
        {
            playerIDs.Add(player.PlayerID);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
