/*
 * Runs one round from scene setup to the next scene through a chain of coroutines. Awake prepares
 * the shared helpers and sorts the players by Number, and Start finds the UI, builds the stage
 * rectangle, creates the music instances and begins the request reveal. After that, control passes
 * from SpawnRequests to WaitForTutorial, which holds until tutorialState reaches 3, then to
 * Countdown, then GameTimer, then EndGame. On a tie for first place, EndGame adds overtime and
 * restarts GameTimer; otherwise the winner sequence runs SlowTime, ShowWinner, BlowUpWinDisc and
 * BackToMenu. Every frame, Update reads the shared timer to queue bombs and spawn zones, and all
 * score changes go through AlterScore, which keeps rankedScores current.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using EvbeNia;
using EvbeNia.SyrovanAudio;

public class GameState : MonoBehaviour
{
	[FMODUnity.EventRef] public string startCountdownAud;
	[FMODUnity.EventRef] public string gameMusicAud;
	[FMODUnity.EventRef] public string victoryChantAud;
	[FMODUnity.EventRef] public string victoryMusicAud;
	[FMODUnity.EventRef] public string introAud;
	[FMODUnity.EventRef] public string introWithTutorialAud;
	/// <summary>
	/// Created once in Start and started by Countdown. The same instance keeps playing as the round
	/// music, and GameTimer and EndGame drive its "15 Second Timer", "Sudden Death" and "Round
	/// Finish" parameters.
	/// </summary>
	FMOD.Studio.EventInstance countdownGameMusicEvent;
	FMOD.Studio.EventInstance victoryMusicEvent;
	
	/// <summary>
	/// Seconds remaining. GameTimer lowers it one whole second at a time, and Update reads it every
	/// frame to schedule bombs, zones and the red countdown pulse.
	/// </summary>
	public float timer = 120f;
	[SerializeField] float overtime = 10f;
	[SerializeField] float countdownTime = 1f;
	[SerializeField] float countdownTimeFinal = 0.8f;
	
	/// <summary>
	/// Handed to ItemUtils.Init in Awake. SpawnBombInItems appends true to it to request a bomb.
	/// </summary>
	List<bool> bombQueue = new List<bool>();
	[SerializeField] bool spawnSnitches;
	public bool spawnBombs;
	public bool spawnBombsFromMultiplier;
	GameObject snitch;
	bool snitchSpawned;
	/// <summary>
	/// The round's starting length. Update uses it to open the bomb window, and the zone schedule
	/// only recognises 90 or 120 here.
	/// </summary>
	float initialTimer;
	bool lastTenSeconds;
	List<GameObject> victoryDisplays = new List<GameObject>();
	List<Text> scoreDisplays = new List<Text>();
	[SerializeField] bool disableNegativeScores;
	
	//Scoring
	List<PentagrabPlayer> players = new List<PentagrabPlayer>();
	/// <summary>
	/// Shared by every instance. Start sizes scores to this count and reads this many score texts.
	/// </summary>
	static int numberOfPlayers = 4;
	[HideInInspector] public bool gameStarted;
	
	bool startCountdown;
	
	public bool skipPreGame;

	/// <summary>
	/// Holds 0 until SpawnRequests finishes revealing requests. Outside code moves it through the
	/// TutorialState property, and WaitForTutorial only proceeds once it leaves 1 and 2.
	/// </summary>
	int tutorialState;
		// 1 - Create bombs and wait for tutorial intro screens
		// 2 - go through tutorial
		// 3 - Complete, go to normal gameplay

	//GUI
	[SerializeField] bool inLobby;
	public List<bool> bombQueueDebugList = new List<bool>();
	Text timerDisplay;
	Vector3 timerScale;
	GameObject displaysParent;
	GameObject countdownUIObj;
	GameObject tutorialTextParent;
	RectTransform tutorialTextTransform;
	Text tutorialText;
	TutorialLobbyEvents lobbyEvents;
	EndRoundConfetti confettiManager;
	GameObject loadingAnim;
	
	//Temporary Debug
	List<int> scores;
	[SerializeField] List<int> rankedScores;
	public List<int> tempScores = new List<int>();
	GameObject scoresParent;
	GameObject basesParent;
	RoundSystem roundSystem;
	
	[SerializeField] GameObject[] tickObjects;
	GameObject stageRectObject;
	Rect stageRect;
	[SerializeField] Canvas canvas;
	/* A reference for the in-game camera - this is required for instantiating Menus using Menu.Init() */
	[SerializeField] Camera myCamera;
	
	ScoreUI scoreUI;
	[SerializeField] private Sprite[] countdownSprites;

	/// <summary>
	/// Records the slowed time scale and fixed step reached by SlowTime before they are reset to
	/// normal.
	/// </summary>
	float slowTimeScale;
	float slowFixedDelta;

	// Use this for initialization
	void Awake()
	{
		// Runs before any Start, so ItemUtils holds this bombQueue and every player is initialised
		// before the round coroutines begin.
		ItemUtils.Init(bombQueue);
		ItemSprites.Init();
		AudioUtils.Init();
		ControlUtils.NumberOfControllers();
		
		players = FindObjectsOfType(typeof(PentagrabPlayer)).Cast<PentagrabPlayer>().ToList();
		// Sorting by Number makes list index i line up with scores[i], score text child i, victory
		// disc child i and victory text child i.
		players.Sort((a, b) => a.Number.CompareTo(b.Number));
		for(int i = 0; i < players.Count; i++)
		{
			players[i].Init();
		}
		
		// Left null when the scene has no RoundSystem, in which case BackToMenu loads scene 0
		// instead.
		if(FindObjectOfType<RoundSystem>() != null)
			roundSystem = FindObjectOfType<RoundSystem>();
		
		loadingAnim = GameObject.Find("LoadingAnim");
		if(loadingAnim != null)
			loadingAnim.SetActive(false);

		snitch = Resources.Load("Prefabs/Gameplay/SpecialSpawnZone") as GameObject;
		
	}
	
	/// <summary>
	/// Set for two seconds by SpawnBombInItems so the per-frame bomb check queues only one bomb per
	/// matching second.
	/// </summary>
	bool bombSpawned;

	
	void Start()
	{
		initialTimer = timer;
		basesParent = GameObject.Find("RitualBases");
		CreateStageRect ();
		
		canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		
		// Four zeros, ranked at once so rankedScores has at least two entries before EndGame
		// compares them.
		scores = Enumerable.Repeat(0, numberOfPlayers).ToList();
		RankScores();
		
		// The lobby has no score or timer UI, so these references stay null there; the countdown
		// and timer paths are only entered outside the lobby.
		if(!inLobby)
		{
			scoresParent = GameObject.Find ("ScoreDisplays");
			countdownUIObj = GameObject.Find ("CountDownSprite");
			
			scoreUI = FindObjectOfType<ScoreUI>();
			
			for(int i = 0; i < numberOfPlayers; i++)
			{
				// Child i of ScoreDisplays is player i's score text.
				Text score = scoresParent.transform.GetChild(i).GetComponent<Text>();				
				scoreDisplays.Add(score);
			}
			
			timerDisplay = GameObject.Find("Time").GetComponent<Text>();
			timerScale = timerDisplay.transform.localScale;
		}
		else
		{
			lobbyEvents = new TutorialLobbyEvents(tickObjects, this);
			tutorialTextParent = GameObject.Find("TutorialTextParent");
			tutorialText = tutorialTextParent.GetComponentInChildren<Text>();
			tutorialTextTransform = tutorialText.GetComponent<RectTransform>();
			StartCoroutine(lobbyEvents.InitialiseText(tutorialTextTransform));
		}
		
		confettiManager = FindObjectOfType<EndRoundConfetti>();
		
		countdownGameMusicEvent = FMODUnity.RuntimeManager.CreateInstance(startCountdownAud);
		victoryMusicEvent = FMODUnity.RuntimeManager.CreateInstance(victoryMusicAud);
		
		StartCoroutine(SpawnRequests());
	}
	
	IEnumerator SpawnRequests()
	{
		// With no TutorialPanel the plain intro plays. With a panel, the tutorial intro plays
		// unless skipPreGame is set, in which case no intro sound plays.
		if(FindObjectOfType<TutorialPanel>() == null)
		{
			FMODUnity.RuntimeManager.PlayOneShot(introAud);
		}
		else
		{
			if(!skipPreGame)
				FMODUnity.RuntimeManager.PlayOneShot(introWithTutorialAud);
		}
		if(!inLobby)
		{
			// Hidden here so the countdown image stays invisible until Countdown makes it opaque.
			Image countdownSprite = countdownUIObj.GetComponent<Image>();
			Color transparent = countdownSprite.color;
			transparent.a = 0f;
			countdownSprite.color = transparent;
		}	

		yield return new WaitForSeconds(0.5f);
		
		// Reveals each base's requested item one at a time, 0.5 s apart. With four bases the
		// reveal ends about 2.5 s after Start, and each shrink animation runs alongside.
		for(int i = 0; i < basesParent.transform.childCount; i++)
		{
			GameObject baseObj = basesParent.transform.GetChild(i).gameObject;
			SpriteRenderer requestRenderer = baseObj.transform.FindChild("RequestedItem").GetComponent<SpriteRenderer>();
			
			Color semiTransparent = requestRenderer.color;
			semiTransparent.a = 0.925f;
			
			StartCoroutine(MinimizeRequest (requestRenderer.gameObject));
			requestRenderer.color = semiTransparent;
			yield return new WaitForSeconds(0.5f);
		}
		
		tutorialState = 1;
		
		// Without the tutorial, bombs and zones are switched on and the round is forced to 120 s,
		// with initialTimer kept in step so the 120 s zone schedule applies.
		if(!UseTutorial.withTutorial)
		{
			tutorialState = 3;
			spawnBombs = true;
			spawnSnitches = true;
			
			timer = 120f;
			initialTimer = timer;
		}
		
		//If we don't want a pre-game tutorial
		if(FindObjectOfType<TutorialPanel>() == null || skipPreGame)
			tutorialState = 3;
		
		// tutorialState is now 1 when an in-game tutorial must run first, or 3 to go straight to
		// the countdown.
		StartCoroutine(WaitForTutorial());
	}
	
	IEnumerator WaitForTutorial()
	{
		// Polls once per frame. In the lobby there is no countdown, so play starts as soon as the
		// tutorial finishes.
		while(tutorialState == 1 || tutorialState == 2)
		{
			yield return null;
		}
		
		if(!inLobby)
		{
			StartCoroutine(Countdown());
		}
		else
		{
			gameStarted = true;
		}
	}
	
	public IEnumerator ShrinkTutorialText()
	{
		tutorialTextParent.SetActive(true);
		
		Vector3 originalScale = tutorialTextTransform.localScale;
		Vector3 originalPos = tutorialTextTransform.position;
		
		// The text starts at ten times its scale and 10 units lower, then each step closes a
		// fraction elapsedTime of the remaining gap.
		tutorialTextTransform.localScale *= 10f;
		tutorialTextTransform.position = new Vector3(tutorialTextTransform.position.x, tutorialTextTransform.position.y - 10f, tutorialTextTransform.position.z);
		
		// Each step is 3/120 = 0.025 s and raises elapsedTime by 0.025, so the first step does not
		// move at all and the second closes 2.5 % of the gap. Once elapsedTime passes 1, a step
		// overshoots the target, which satisfies both checks and snaps the text into place.
		float waitTime = 3f;
		float iterationTime = waitTime/120f;
		float elapsedTime = 0f;
		
		while(elapsedTime < waitTime)
		{
			//Shrink the tutorial text sprite
			tutorialTextTransform.localScale -= (tutorialTextTransform.localScale - originalScale) * elapsedTime;
			tutorialTextTransform.position -= (tutorialTextTransform.position - originalPos) * elapsedTime;
			
			if(tutorialTextTransform.localScale.magnitude <= originalScale.magnitude)
				if(tutorialTextTransform.position.y >= originalPos.y)
				{
				tutorialTextTransform.localScale = originalScale;
				tutorialTextTransform.position = originalPos;
				
				yield return new WaitForSeconds(0.2f);
				break;
			}		
			
			elapsedTime += iterationTime;
			yield return new WaitForSeconds(iterationTime);
		}
		
		if(!gameStarted)
		{
			gameStarted = true;
		}
		
	}
	
	IEnumerator MinimizeRequest(GameObject request)
	{
		// The request is blown up to 5x and eased back 10 % of the way each step. It stops within
		// 1/50 of the excess: from 5m it halts below 1.08m, about 38 steps, since 0.9^38 ≈ 0.02.
		// The scale is left slightly above the original.
		Vector3 initialScale = request.transform.localScale;
		request.transform.localScale *= 5;
		float initialMagnitude = request.transform.localScale.magnitude;
		
		while(request.transform.localScale.magnitude > (initialMagnitude - initialScale.magnitude)/50 + initialScale.magnitude)
		{
			request.transform.localScale = Vector3.Lerp(request.transform.localScale, initialScale, 0.1f);
			yield return new WaitForSeconds(0.005f);
		}
		yield return null;
	}
	
	IEnumerator Countdown()
	{
		//Set the canvas to the front of everything
		int order = canvas.sortingOrder;
		canvas.sortingOrder = 1000;
		
		//Start the countdown music event
		countdownGameMusicEvent.start();
		
		Image countdownSprite = countdownUIObj.GetComponent<Image>();
		
		//Set the image to opaque
		Color opaque = countdownSprite.color;
		opaque.a = 1f;
		countdownSprite.color = opaque;
		
		// Every sprite shows for countdownTime except the last, which shows for
		// countdownTimeFinal. With four sprites that is 3 × 1 + 0.8 = 3.8 s.
		for(int i = 0; i < countdownSprites.Length; ++i)
		{		
			countdownSprite.sprite = countdownSprites[i];
			
			if(i < countdownSprites.Length - 1)
			{
				yield return new WaitForSeconds(countdownTime);
			}
			else
			{
				yield return new WaitForSeconds(countdownTimeFinal);
			}
		}

		canvas.sortingOrder = order;
		
		gameStarted = true;
		countdownUIObj.SetActive(false);
		
		// Started by name, so the method name must stay GameTimer.
		StartCoroutine("GameTimer");
	}
	
	void CreateStageRect()
	{
		stageRectObject = GameObject.Find("StageRect");
		// Child 1 gives the lower-left corner, and the size is built from absolute distances. For
		// example, child 1 at (-8, -4.5), child 2 at x 8 and child 0 at y 4.5 give a rectangle
		// from -8 to 8 by -4.5 to 4.5.
		Vector2 start = new Vector2(stageRectObject.transform.GetChild(1).position.x, stageRectObject.transform.GetChild(1).position.y);
		Vector2 end = new Vector2(Mathf.Abs(start.x) + Mathf.Abs(stageRectObject.transform.GetChild(2).position.x), Mathf.Abs(start.y) + Mathf.Abs(stageRectObject.transform.GetChild(0).position.y));
		stageRect = new Rect(start, end);
	}
	
	IEnumerator SpawnBombInItems()
	{
		if(!bombSpawned)
		{
			bombQueue.Add(true);
			bombSpawned = true;
		}
		
		yield return new WaitForSeconds(2f);
		bombSpawned = false;
	}
	
	void Update ()
	{
		// A debug-build shortcut from the lobby into a level, available only after the tutorial
		// state reaches 3.
		if(inLobby
			&& tutorialState == 3)
		{
			if(Input.GetKey(KeyCode.LeftShift)
				&& Input.GetKeyDown(KeyCode.L)
				&& Debug.isDebugBuild)
			{
				ItemUtils.Nullify();
				Application.LoadLevel("(2) Catacombs");
			}
		}
		
		// Bombs are requested only between 20 s after the start and the final 10 s, on seconds
		// divisible by 9. For a 120 s round that is 99, 90, 81 … 18, ten bombs. The check repeats
		// every frame of a matching second, and bombSpawned limits it to one bomb.
		if(timer < initialTimer-20 && timer > 10)
		{
			if((int)timer%9 == 0)
			{
				if(spawnBombs)
					StartCoroutine(SpawnBombInItems());
			}
		}

		if(lobbyEvents != null)
		{
			lobbyEvents.AllScored = lobbyEvents.CheckIfAllTrue(lobbyEvents.Scored);
			lobbyEvents.AllSabotaged = lobbyEvents.CheckIfAllTrue(lobbyEvents.Sabotaged);
			tutorialText.text = lobbyEvents.UpdateTutorialStages();
			if(lobbyEvents.TutorialOver)
			{
				StartCoroutine(ExitTutorial());
				lobbyEvents = null;
			}
		}

		if(Input.GetKeyDown(KeyCode.P))
		{
			Pause();	
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha8) && Debug.isDebugBuild)
		{
			StartCoroutine(SlowTime(1));	
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			EscapeToMenu();
		}

		// startCountdown makes this frame check fire only once; GameTimer starts the same pulse
		// again each second.
		if(timer <= 10 && !startCountdown)
		{
			StartCoroutine(EmphasizeCountdown());
			startCountdown = true;
		}
		
		if(gameStarted == true)
		{
			//Update the score, first player is the left side
			for(int i = 0; i < numberOfPlayers; i++)
			{
				// Score texts are refreshed only once ItemUtils reports one ritual base per
				// player.
				if(ItemUtils.RitualBases.Count == numberOfPlayers && !inLobby)
					scoreDisplays[i].text = scores[i].ToString();
			}
		
		}
		
		if(spawnSnitches == true)
		{
			if(Input.GetKey(KeyCode.LeftShift)
				&& Input.GetKeyDown(KeyCode.Return)
				&& Debug.isDebugBuild)
			{
				//Create snitch at a random position on the stage
				Vector3 position = new Vector3(UnityEngine.Random.Range(stageRect.xMin * 0.6f, stageRect.xMax * 0.7f),
				                               UnityEngine.Random.Range(stageRect.yMin * 0.6f, stageRect.yMax * 0.7f), 0);
				Instantiate(snitch, position, Quaternion.Euler(Vector3.zero));
			}
			
			// For a 90 s round zones appear at 75, 50 and 25; for a 120 s round at 90, 60 and 30.
			// The start value and 0 are excluded, and snitchSpawned keeps repeated frames of one
			// second to a single zone.
			if((int)initialTimer == 90)
			{	
				if((int)timer%25 == 0 && (int)timer != 90 && (int)timer != 0)
					StartCoroutine(SpawnSnitch());
			}
			else if((int)initialTimer == 120)
			{
				if((int)timer%30 == 0 && (int)timer != 120 && (int)timer != 0)
					StartCoroutine(SpawnSnitch());
			}
		}
	}
	
	IEnumerator EmphasizeCountdown()
	{
		RectTransform timerTransform = timerDisplay.gameObject.GetComponent<RectTransform>();
		
		// The target is the text's resting scale from Start, so a call doubles the text only when
		// no pulse has it enlarged, and then lerps back over 60 steps with a growing fraction i/60.
		// The tiny wait resumes once per frame, so the pulse lasts about 60 frames.
		Vector3 originalScale = timerScale;
		timerDisplay.color = new Color(1f, 0.2f, 0.2f);
		
		if(timerTransform.localScale.magnitude <= originalScale.magnitude)
		{
			timerTransform.localScale = originalScale;
			timerTransform.localScale *= 2;
		}
		
		for(int i = 0; i < 60; i++)
		{
			timerTransform.localScale = Vector3.Lerp(timerTransform.localScale, originalScale, i/60f);
			yield return new WaitForSeconds(1f/60f * Time.fixedDeltaTime);
		}
			
	}
	
	void RankScores()
	{
		// A copy sorted from high to low: [0] is the lead score and [1] the runner-up, so equal
		// values mean a tie for first.
		rankedScores = new List<int>(scores);
		rankedScores.Sort ();
		rankedScores.Reverse ();
	}
	
	public void Pause()
	{
		// Pauses only from exactly 1. Any other scale, for example mid-slowdown, takes the resume
		// branch and is set back to 1.
		if(Time.timeScale == 1f)
		{
			CameraFunctionality.PauseGame(true);
			AudioUtils.PauseInverseIgnoreBus(true);
			Time.timeScale = 0f;
		}
		else
		{
			CameraFunctionality.PauseGame(false);
			AudioUtils.PauseInverseIgnoreBus(false);
			Time.timeScale = 1f;
		}
		
	}
	
	IEnumerator SpawnSnitch()
	{
		if(snitchSpawned == false)
		{
			// Lands within 60 % of the stage's minimum and 70 % of its maximum. On a -8 to 8
			// stage, x falls between -4.8 and 5.6.
			Vector3 snitchOrigin = new Vector3(UnityEngine.Random.Range(stageRect.xMin * 0.6f, stageRect.xMax * 0.7f),
				                               UnityEngine.Random.Range(stageRect.yMin * 0.6f, stageRect.yMax * 0.7f), 0);
			Instantiate(snitch, snitchOrigin, Quaternion.Euler(Vector3.zero));
			
			snitchSpawned = true;
		}
		yield return new WaitForSeconds(2f);
		
		snitchSpawned = false;
	}
	
	void EndGame()
	{	
		// On a tie the timer (now 0) gains overtime, 10 s by default, and GameTimer runs again;
		// this repeats until the lead is unique.
		if(rankedScores[0] == rankedScores[1])
		{
			// Overtime
			timer = timer + overtime;
			gameStarted = true;
			
			countdownGameMusicEvent.setParameterValue("Sudden Death", 1f);
			StartCoroutine(GameTimer());
		}
		else
		{
			//Sound Events
			countdownGameMusicEvent.setParameterValue("Round Finish", 1f);
			countdownGameMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			FMODUnity.RuntimeManager.PlayOneShot(victoryChantAud, transform.position);
			victoryMusicEvent.start();
			
			FancyEndGame();
		}
		
		
	}
	
	void FancyEndGame()
	{
		tempScores = new List<int>(scores);
		tempScores.Sort();
		
		// EndGame only calls this without a tie, so the highest score belongs to one player, and
		// the first index holding it is that player.
		int high = tempScores[tempScores.Count - 1];

		int winIndex = 0;
		
		for(int j = 0; j < scores.Count; j++)
		{
			if(scores[j] == high)
			{
				winIndex = j;
				break;
			}
		}
		
		StartCoroutine (SlowTime(winIndex));
	}
	
	IEnumerator SlowTime(int _winIndex)
	{
		float timeframe = 1.5f;
		float timeSlowStep = 0.01f;
		
		// Lowers the scale by 0.01 per step, with the physics step scaled along, until the next
		// step would reach 0.1. From 1 that is 89 steps, ending at 0.11. A scale of 0 (paused)
		// skips the loop entirely.
		while(Time.timeScale != 0f)
		{
			if(Time.timeScale - timeSlowStep <= 0.1f)
			{
				break;	
			}
			Time.timeScale -= timeSlowStep;
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
			yield return new WaitForSeconds(timeSlowStep * .5f);
		}
		
		slowTimeScale = Time.timeScale;
		slowFixedDelta = Time.fixedDeltaTime;
		// Normal speed is restored before the celebration so the following coroutines animate at
		// full rate.
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f;
		
		gameStarted = false;
		
		StartCoroutine(ShowWinner(_winIndex));
	}
	
	/*Coroutine chain for winner*/
	IEnumerator ShowWinner(int _winIndex)
	{
		PentagrabPlayer winner = players[_winIndex];
		
		//Set of every player to celebrate their victory - they may lose bases during this event, although this has not been decided.
		{
			// Any item the winner holds is removed, and every player loses buttons, movement and
			// colliders so no input or touch changes the result during the celebration.
			if(winner.GetComponentInChildren<ItemPrefab>() != null)
				Destroy (winner.GetComponentInChildren<ItemPrefab>().gameObject);
			
			foreach(PentagrabPlayer _player in players)
			{
				_player.DisplayButtons(false);
				_player.GetComponent<Movement>().FreeToMove = false;
				foreach(Collider2D c in _player.GetComponentsInChildren<Collider2D>())
					c.enabled = false;
			}
				
			//Must disable every player from using their buttons, to avoid any unintended bugs.
			
		}

		//Set the emotion to happy - code is set in player movement, to display a happy sprite.
		{
			winner.GetComponent<Movement>().Emotion = PlayerEmotion.Happy;			
				
			//Set the sprite layer to foreground, so not to conflict with the background effect.
			{
				winner.Victorious = true;
					
				SpriteRenderer[] sprites = winner.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer s in sprites) 
				{
					s.sortingLayerName = "ForegroundUI";
				}
			}
				
			Vector3 finalPos = new Vector3(1f, 0f, 0f);
			Vector3 finalScale = new Vector3(10f, 10f, 1f);
			// Mirroring by the winner's facing sign keeps the sprite turned the same way while it
			// moves to x = ±1 and grows to 10x.
			finalPos.x *= Mathf.Sign (winner.transform.localScale.x);
			finalScale.x *= Mathf.Sign (winner.transform.localScale.x);
				
			float elapsedTime = 0f;
			// elapsedTime rises by deltaTime/1.15 and doubles as the lerp fraction, so the move
			// speeds up and ends after about 0.92 s.
			float rate = 1/1.15f;
				
			while(elapsedTime < 0.8f)
			{
				elapsedTime += Time.deltaTime * rate;
				winner.transform.position = Vector3.Lerp(winner.transform.position, finalPos, elapsedTime);
				winner.transform.localScale = Vector3.Lerp(winner.transform.localScale, finalScale, elapsedTime);
				yield return new WaitForEndOfFrame();
			}
		}
		
		StartCoroutine(BlowUpWinDisc(_winIndex));
	}
	
	/*Second Chain coroutine - enlarge the victory disc to highlight the winner*/
	IEnumerator BlowUpWinDisc(int _winIndex)
	{
		GameObject victoryDiscs = GameObject.Find("VictoryDiscs");
		// Disc child i matches player i by the sort in Awake. The whole disc parent grows toward
		// 32x over about 0.85 s.
		GameObject disc = victoryDiscs.transform.GetChild(_winIndex).gameObject;
		disc.GetComponent<Image>().enabled = true;
		
		Vector3 finalScale = new Vector3(32, 32, 1);
		float elapsedTime = 0f;
		float rate = 1/0.85f;
		
		while(elapsedTime < 1f)
		{
			elapsedTime += Time.deltaTime * rate;
			victoryDiscs.transform.localScale = Vector3.Lerp(victoryDiscs.transform.localScale, finalScale, elapsedTime);
			
			yield return new WaitForEndOfFrame();
		}
		
		confettiManager.FireConfetti(_winIndex);
		
		GameObject winText = GameObject.Find("VictoryTexts").transform.GetChild(_winIndex).gameObject;
		winText.GetComponent<Image>().enabled = true;
		
		elapsedTime = 0f;
		rate = 1/0.65f;
		float slowRate = 1.0f;
		
		// The win text slides toward x = 0 and stops early once it passes -5, so text starting
		// right of -5 stops after the first step.
		Vector3 finalPos = winText.GetComponent<RectTransform>().localPosition;
		finalPos.x = 0;
		
		while(elapsedTime < 1f)
		{
			elapsedTime += Time.deltaTime * rate;
			winText.GetComponent<RectTransform>().localPosition = Vector3.Lerp(winText.GetComponent<RectTransform>().localPosition, finalPos, elapsedTime);
		
			if(winText.GetComponent<RectTransform>().localPosition.x > -5)
				break;
			yield return new WaitForEndOfFrame();
		}
		
		// Scrolling starts only after the slide, and the scene change follows through BackToMenu.
		winText.GetComponent<SlowScroll>().BeginScroll = true;
		
		StartCoroutine(BackToMenu());
		
	}
	
	void OldEndGame()
	{
		tempScores = new List<int>(scores);
		tempScores.Sort();
		
		int high = tempScores[tempScores.Count - 1];

		int i = 0;
		
		for(int j = 0; j < scores.Count; j++)
		{
			if(scores[j] == high)
			{
				i = j;
				break;
			}
		}
	}
	
	void EscapeToMenu()
	{
		if(Time.timeScale == 0f)
			Pause();
		// ItemUtils.Nullify runs before every scene load in this class.
		ItemUtils.Nullify();
		Application.LoadLevel(0);
	}
	
	void OnDestroy()
	{
		// However the scene is left, Escape included, the round's music stops and both instances
		// are freed.
		countdownGameMusicEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		countdownGameMusicEvent.release();
		victoryMusicEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		victoryMusicEvent.release();
	}
	
	IEnumerator BackToMenu()
	{
		// Leaves 3.3 s for the celebration, then fades out.
		yield return new WaitForSeconds(3.3f);
		if(loadingAnim != null)
			loadingAnim.SetActive(true);
		
		ItemUtils.Nullify();

		victoryMusicEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		SceneFade.BeginFade(1, 0.65f);
		yield return new WaitForEndOfFrame();
		
		// Gives up after 100 polls of 0.2 s, about 20 s, if the fade never reports completion.
		int failsafe = 0;
		while(!SceneFade.FadeComplete)
		{
			failsafe++;
			if(failsafe > 100)
			{
				Debug.Log("Failsafe initiated");
				break;
			}	
			
			yield return new WaitForSeconds(0.2f);
		}
		
		if(roundSystem != null)
		{
			roundSystem.NextScene();
		}
		else
			Application.LoadLevelAsync(0);
	}
	
	void ShowScores()
	{
		for(int i = 0; i < scoresParent.transform.childCount; i++)
		{
			GameObject score = scoresParent.transform.GetChild(i).gameObject;
			
			Color scoreColour = score.GetComponent<Image>().color;
			SetToOpaque(ref scoreColour);
			score.GetComponent<Image>().color = scoreColour;
			
			scoreColour = score.transform.GetComponentInChildren<Text>().color;
			SetToOpaque(ref scoreColour);
			score.transform.GetComponentInChildren<Text>().color = scoreColour;
		}
	}
	
	void SetToOpaque(ref Color _colour)
	{
		_colour.a = 255f;
	}
	
	public void AlterScore(int playerNumber, float amount)
	{
		// The cast truncates toward zero, so 2.7 adds 2 and -1.5 subtracts 1. playerNumber indexes
		// both scores and the sorted players list.
		scores[playerNumber] += (int)amount;
		
		if(disableNegativeScores)
		{
			if(scores[playerNumber] < 0)
			{
				scores[playerNumber] = 0;
			}
		}
		
		players[playerNumber].PlayerID.Score = scores[playerNumber];
		
		// The score bar is told only about losses, and the ranking is refreshed so EndGame always
		// compares current scores.
		if(scoreUI != null)
		{
			if(amount < 0)
				scoreUI.AlterScoreBar();
		}
		
		RankScores();
	}
	
	IEnumerator GameTimer()
	{
		// Runs one iteration per whole second of timer, keeping any fraction. For example, 120
		// shows 119 down to 0 and then calls EndGame after the last one-second wait.
		int timerConst = (int)timer;
		
		for(int t = timerConst; t > 0; t--)
		{
			timer -= 1f;
			timerDisplay.text = ((int)timer).ToString();
			
			//Set the music audio parameter when the timer reaches 10 seconds
			if(timer == 10)
			{
				countdownGameMusicEvent.setParameterValue("15 Second Timer", 1f);
			}
			
			// From 10 down, each tick restarts the enlarge-and-shrink pulse on the timer text.
			if(timer <= 10)
			{
				StartCoroutine(EmphasizeCountdown());
			}
			
			yield return new WaitForSeconds(1f);
		}
		
		EndGame();
	}
	
	
	
	#region TutorialFunctions
	IEnumerator ExitTutorial()
	{
		yield return new WaitForSeconds(5f);
		ItemUtils.Nullify();
		Application.LoadLevel("Linear(Top-Bottom)Layout");
	}
	#endregion
	#region Accessors
	public Rect StageRect { get{ return stageRect; } set{ stageRect = value; } }
	public List<int> Scores { get { return scores; } }
	public List<int> RankedScores { get { return rankedScores; } }
	public int NumberOfPlayers { get { return numberOfPlayers; } }
	public List<PentagrabPlayer> Players { get { return players; } }
	public bool InLobby { get{ return inLobby; } set { inLobby = value; } }
	public Text TutorialText { get { return tutorialText; } set { tutorialText = value; } }
	public TutorialLobbyEvents LobbyEvents { get { return lobbyEvents; } }
	/// <summary>
	/// Outside code sets this to 3 to release WaitForTutorial and start the countdown.
	/// </summary>
	public int TutorialState { get { return tutorialState; } set { tutorialState = value; } }
	public List<bool> BombQueue{ get { return bombQueue; } set { bombQueue = value; } }
	public GameObject LoadAnim{ get { return loadingAnim; } set { loadingAnim = value; } }
	public Canvas Canvas { get { return canvas; } }
	public Camera MyCamera { get { return myCamera; } }
	#endregion
}
