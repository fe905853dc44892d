/*
 * Exit door that starts counting seconds down on the shared DoorTimer text once the tutorial state
 * reaches 3. When the count ends, it shows its arrows and open sprite. A player entering the
 * trigger is marked present by ID number and shown a Ready marker. That player then loses control
 * and is walked upward. Once the door is open and all four slots are marked, item state is reset
 * and the next level loads. The check runs when the countdown ends and on every later entry.
 */
using UnityEngine;
using System.Collections;
using EvbeNia;

public class Door : MonoBehaviour {

	[SerializeField] int timer;
	[SerializeField] Sprite openSprite;
	[SerializeField] string nextLevel;

	GameObject arrows;

	bool countdownStarted;
	bool open;

	GameState gameState;
	UnityEngine.UI.Text timerText;

	/// <summary>
	/// Indexed by PlayerID.Number, so player numbers must be 0 to 3.
	/// </summary>
	bool[] playersPresent = new bool[4];

	// Use this for initialization
	void Start () {
		arrows = transform.GetChild(0).gameObject;
		//Send direction values to the material instance
		arrows.transform.GetChild(0).GetComponent<SpriteRenderer>().material.SetFloat("_Direction", 1);
		arrows.transform.GetChild(1).GetComponent<SpriteRenderer>().material.SetFloat("_Direction", -1);
		arrows.SetActive(false);

		gameState = FindObjectOfType<GameState>();
        timerText = GameObject.Find("DoorTimer").GetComponent<UnityEngine.UI.Text>();
        timerText.text = "";
	}
	
	// Update is called once per frame
	void Update () {
		// The coroutine sets countdownStarted in its first step, which runs inside StartCoroutine,
		// so later frames never start a second countdown.
		if(gameState.TutorialState == 3 && !countdownStarted)
		{
            StartCoroutine( Countdown () );
		}
	}

	void OnTriggerEnter2D (Collider2D otherCollider)
	{
		// The trigger collider sits on a child of the player, so the player component is looked up
		// on the collider's parent.
		PentagrabPlayer otherPlayer = otherCollider.transform.parent.GetComponent<PentagrabPlayer>();
		if(otherPlayer != null)
		{
			playersPresent[otherPlayer.PlayerID.Number] = true;
            otherPlayer.transform.FindChild("Ready").gameObject.SetActive(true);

			//If the countdown is over, end the game!
			if(open)
			{
				CheckForAllPresent();
			}
			StartCoroutine(EnterPlayer(otherPlayer.gameObject));
		}
	}

	void OnTriggerExit2D (Collider2D otherCollider)
	{
		PentagrabPlayer otherPlayer = otherCollider.transform.parent.GetComponent<PentagrabPlayer>();
		if(otherPlayer != null)
		{
			playersPresent[otherPlayer.PlayerID.Number] = false;
            otherPlayer.transform.FindChild("Ready").gameObject.SetActive(false);
		}
	}

	void CheckForAllPresent ()
	{
		bool allPresent = true;
		for(int i = 0; i < playersPresent.Length; i++)
		{
			if(!playersPresent[i])
			{
				allPresent = false;
			}
		}
		if(allPresent)
		{
			ItemUtils.Nullify();
			Application.LoadLevel(nextLevel);
		}
	}

	IEnumerator Countdown ()
	{
		countdownStarted = true;
		// A local copy leaves the serialized timer unchanged; timer 3 shows 3, 2 and 1 for a
		// second each, then clears.
		int actualTimer = timer;
		while (actualTimer > 0) {
			timerText.text = (actualTimer).ToString();
			yield return new WaitForSeconds(1);
			actualTimer--;
		}
        timerText.text = "";
		arrows.SetActive(true);
		open = true;
		GetComponent<SpriteRenderer>().sprite = openSprite;

		CheckForAllPresent();
	}

	IEnumerator EnterPlayer(GameObject player)
	{
		player.GetComponent<Movement>().FreeToMove = false;
		// 120 frames of 0.05 move the player 6 units up in its local space.
		for(int i = 0; i < 120; i++)
		{
			player.transform.Translate(new Vector3(0, 0.05f, 0));
			yield return null;
		}
	}
}
