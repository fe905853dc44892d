/*
 * Goat that chases a player it re-picks every 5 seconds. Each pick adds 1 to its speed, up to 7,
 * and chooses a new target. The choice is random when all scores are equal; otherwise it is
 * weighted towards the highest score, and the current target is left out after the first pick.
 * Every frame the goat then moves straight at its target and flips its sprite to face the way it
 * moved.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeNia;

public class ExplosiveGoat : MonoBehaviour 
{
	GameState gameState;

	[SerializeField] PentagrabPlayer target;
	[SerializeField] List<PentagrabPlayer> players = new List<PentagrabPlayer>();

	float speed = 1f;
	static float maxSpeed = 7f;

	float previousX;

	float targetCooldown = 5f;
	/// <summary>
	/// targetTime starts at 0, so the first pick comes when Time.time reaches 5. Until then target
	/// is null and the goat stays still.
	/// </summary>
	float targetTime;

	public List<int> testList = new List<int>();
	// Use this for initialization
	void Start () {
        gameState = FindObjectOfType<GameState>();
        players = gameState.Players;
        target = null;
    }
	
	//Choose a target based on the score of the players
	//Function that walks towards the target until the target has been reached or a new target has been chosen.

	// Update is called once per frame
	void Update () {
		if(Time.time >= targetTime + targetCooldown)
		{
			Debug.Log("Find new target");	
			GetNextTarget();
		}

		// Saved before moving so FlipSprite can compare this frame's horizontal movement.
		previousX = transform.position.x;
		
		if(target != null)
		{
			SeekPlayer();
		}

		FlipSprite();
	}

	void SeekPlayer()
	{
		var seek = ((target.transform.position - transform.position));
		// z is zeroed to keep the chase in the 2D plane. Normalising makes speed a number of units
		// per second.
		seek.z = 0;
		seek.Normalize();
		transform.position += seek * speed * Time.deltaTime;
	}

    void GetNextTarget()
    {
		// From 1, the first pick raises speed to 2, and it reaches 7 after six picks.
		if(speed < maxSpeed)
		{
			speed += 1;
		}
		targetTime = Time.time;

		if(EqualScores())
		{
			if(target == null)
			{
				ChooseTargetRandom(false);
			}else
			{
				ChooseTargetRandom(true);
			}
		}else
		{
				//Goat must first initially choose the player with the highest score.
			if(target == null)
			{
				ChooseTarget(false);
			}else
			{
				ChooseTarget(true);
			}
		}
	}

	//Flip sprite along the x-axis
	void FlipSprite ()
	{
		// This reduces to position.x < previousX: moving left keeps scale.x positive and moving
		// right makes it negative.
		if(((transform.position.x - previousX) + transform.position.x) < previousX)
		{
			Vector3 scale = transform.localScale;
			if(scale.x < 0)
			{
				this.transform.localScale = new Vector3(scale.x*-1, scale.y, scale.z);
			}
		}else if(((transform.position.x - previousX) + transform.position.x) > previousX)
		{
			Vector3 scale = transform.localScale;
			if(scale.x > 0)
			{
				this.transform.localScale = new Vector3(scale.x*-1, scale.y, scale.z);
			}
		}
	}

	void ChooseTarget (bool removeTarget)
    {
		List<PentagrabPlayer> orderedPlayers = new List<PentagrabPlayer>(players);
		if(removeTarget)
		{
			orderedPlayers.Remove(target);
		}
		// Ascending score order puts the highest-scoring player last.
		orderedPlayers.Sort((PentagrabPlayer first, PentagrabPlayer second) => {
			return first.PlayerID.Score.CompareTo(second.PlayerID.Score);
		});
		PrioritizeHigherScore(orderedPlayers);
	}

	void ChooseTargetRandom (bool removeTarget)
	{
	 	//Deze function gets called wanneer de players een gelijke score hebben.
		int randomTarget;
		List<PentagrabPlayer> orderedPlayers = new List<PentagrabPlayer>(players);
		if(removeTarget)
		{
			orderedPlayers.Remove(target);
		}
		randomTarget = Random.Range(0, orderedPlayers.Count);
		target = orderedPlayers[randomTarget];
	}

	void PrioritizeHigherScore(List <PentagrabPlayer> sortedList)
    {
		// Each of the first list places takes a 10% band of percent (0 to 99), and the rest goes
		// to the last place. With four players that is 10%, 10%, 10% and 70% for the leader; with
		// three, 10%, 10% and 80%.
		int percent = Random.Range(0, 100);

		int percentageDisplacement = 10;
		target = null;
		for(int i = 0; i < sortedList.Count; i++)
		{
			if(percent < percentageDisplacement)
			{
				target = sortedList[i];
				break;
			}else
			{
				percentageDisplacement += 10;
			}
		}

		if (target == null)
		{
			target = sortedList[sortedList.Count - 1];
		}
	}

	bool EqualScores ()
	{
		bool equal = true;
		// Every score is compared with the first one, and the first mismatch returns false.
		int score = gameState.Scores[0];
		foreach(int scoreInstance in gameState.Scores)
		{
			if(score == scoreInstance)
			{
				score = scoreInstance;
			}else
			{
				equal = false;
				break;
			}
		}
		return equal;	
	}
}
