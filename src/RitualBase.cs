/*
 * Runs one player's altar. Each sacrifice passed to ReceiveItem is scored against a randomly
 * requested item. Correct items and the bonus item raise a per-altar multiplier, which is the
 * index into multiplierVals, and send particle bursts to the score bar. Wrong items reset the
 * multiplier and cost points. Bombs brought here, or spawned when the multiplier reaches its top
 * step, are parented to the altar. Update lets only the first child bomb be picked up. Start must
 * run before ReceiveItem, because it finds the GameState, the spawn points and the display objects
 * by name.
 */
using FMODUnity;
using EvbeNia;
using EvbeNia.SyrovanAudio;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;

public class RitualBase : MonoBehaviour
{
    [SerializeField]
    private PentagrabPlayer player;
    /// <summary>
    /// Read from the serialized player in Start; its Number picks this altar's score entry, score
    /// bar child and multiplier text.
    /// </summary>
    private PlayerID playerID;
    [SerializeField]
    private GameObject scorePopUp;
    [EventRef]
    public string correctSacrificeAud;
    [EventRef]
    public string incorrectSacrificeAud;

    private ItemType desiredItem;
    private SpriteRenderer myRenderer;
    /// <summary>
    /// Index into multiplierVals, kept between 0 and 4: 0 means x1 and 4 means x3.
    /// </summary>
    private int multiplierState;
    private static float multiplierLimit = 3.0f;
    private static int initialMultiplier = 1;
    /// <summary>
    /// A correct item scores this times the current multiplier, so 100 at x1 and 250 at x2.5. A
    /// sabotage subtracts it unchanged.
    /// </summary>
    private static int scoreValue = 100;
    /// <summary>
    /// The bonus item always adds this flat amount, whatever the multiplier.
    /// </summary>
    private static int snitchValue = 500;
    private Vector3 initialEuler;
    private Animator animator;
    private GameState gameState;
    private Transform bombSpawn;
    private Transform popUpSpawn;
    private Movement playerMovement;
    private Text multiplierDisplay;
    private Transform canvasTransform;
    [SerializeField]
    private Sprite[] multiplierSprites;
    private Mist mist;
    [SerializeField]
    private GameObject pointsBurst;
    private GameObject scoreBarParent;
    private Lightning lightning;
    [SerializeField]
    private Material burstMat;
    [SerializeField]
    private Material burstTrailMat;
    private ScoreUI scoreUI;
    [SerializeField]
    private Color[] colors = new Color[4];
    private float[] multiplierVals = new float[] { 1, 1.5f, 2, 2.5f, 3 };
    private List<GameObject> bombList = new List<GameObject>();
    private List<Bomb> bombObjectList = new List<Bomb>();

    void Start()
    {
        playerID = player.PlayerID;
        scoreUI = FindObjectOfType<ScoreUI>();
        lightning = GetComponentInChildren<Lightning>();
        mist = GetComponentInChildren<Mist>();
        initialEuler = transform.FindChild("Pentagram").localRotation.eulerAngles;
        gameState = GameObject.Find("GameMaster").GetComponent<GameState>();
        bombSpawn = transform.Find("BombSpawn");
        popUpSpawn = transform.Find("PopUpSpawn");
        myRenderer = transform.Find("RequestedItem").GetComponent<SpriteRenderer>();
        scoreBarParent = GameObject.Find("ScoreBarDisplay");
        animator = GetComponentInChildren<Animator>();
        if (GameObject.Find("MultiplierDisplays") != null)
        {
            multiplierDisplay = GameObject.Find("MultiplierDisplays").transform.GetChild(playerID.Number).GetComponent<Text>();
        }
        canvasTransform = GameObject.Find("Canvas").transform;
        playerMovement = player.gameObject.GetComponent<Movement>();
        // Picks the first request only once every lookup above has been done, since it needs
        // myRenderer.
        RandomizeRequest();
    }

    void Update()
    {
        // The list is rebuilt every frame from the current children, so a bomb that PlaceBomb
        // parents here joins the queue at once. A bomb that leaves the altar drops out of it.
        bombObjectList = GetComponentsInChildren<Bomb>().ToList();
        if(bombObjectList.Count > 0)
        {
            for(int i = 0; i < bombObjectList.Count; ++i)
            {
                // Only the first bomb found can be picked up. Each later one becomes available
                // once the bombs ahead of it are gone.
                if(i == 0)
                {
                    bombObjectList[i].GetComponent<Bomb>().EnablePickUp = true;
                }
                else
                {
                    bombObjectList[i].GetComponent<Bomb>().EnablePickUp = false;
                }
            }
        }
        // Resets the world rotation every frame, so the altar and its children never stay turned.
        transform.rotation = Quaternion.Euler(Vector3.zero);
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.B) && Debug.isDebugBuild)
        {
            ItemUtils.InitialiseBombItem(bombSpawn.position, null);
        }
        if (multiplierDisplay != null)
        {
            multiplierDisplay.text = "x" + multiplierVals[multiplierState];
        }
    }

    private void RandomizeRequest()
    {
        // The integer overload leaves out the upper bound, so the request is one of ItemType
        // values 0 through 5.
        desiredItem = (ItemType)Random.Range(0, 6);
        myRenderer.sprite = ItemSprites.ItemSpriteList[(int)desiredItem];
    }

    public Sacrifice ReceiveItem(ItemPrefab itemPrefab, PlayerID sacrificer, bool canSabotage)
    {
        Item item = itemPrefab.Item;
        if (item.Type == ItemType.Snitch)
        {
            itemPrefab.SacrificeSnitch();
            gameState.AlterScore(playerID.Number, snitchValue);
            CreateScorePopUp("+ " + snitchValue);
            if (!gameState.InLobby)
            {
                // The burst count is the multiplier rounded up, so x1.5 gives 2 bursts and x3
                // gives 3. It is read before IncrementMultiplier raises the multiplier.
                StartCoroutine(InitialiseMultipleBursts(Mathf.CeilToInt(multiplierVals[multiplierState])));
                IncrementMultiplier();
            }
            RandomizeRequest();
            return Sacrifice.Snitch;
        }
        else if (item.Type == desiredItem)
        {
            // Uses the multiplier from before this sacrifice. At state 1 the player gains 100 ×
            // 1.5 = 150, and then the state moves to 2.
            gameState.AlterScore(playerID.Number, scoreValue * multiplierVals[multiplierState]);
            CreateScorePopUp("+ " + scoreValue * multiplierVals[multiplierState]);
            if (!gameState.InLobby)
            {
                StartCoroutine(InitialiseMultipleBursts(Mathf.CeilToInt(multiplierVals[multiplierState])));
            }
            IncrementMultiplier();
            RuntimeManager.PlayOneShot(correctSacrificeAud, transform.position);
            playerMovement.Emotion = PlayerEmotion.Happy;
            RandomizeRequest();
            if (mist != null)
            {
                mist.SacrificeColour(true);
            }
            // The altar owner always gets the points. The return value only tells the caller
            // whether the owner made the sacrifice or someone else did.
            if (sacrificer == playerID)
            {
                return Sacrifice.OwnScore;
            }
            else return Sacrifice.ForeignScore;
        }
        else if(item.Type == ItemType.Bomb)
        {
            // A bomb that is already sitting on a base is not placed again. It still reports
            // Sacrifice.Bomb.
            if (!itemPrefab.gameObject.GetComponent<Bomb>().BombOnBase)
            {
                PlaceBomb(itemPrefab.gameObject, false);
            }
            
            return Sacrifice.Bomb;
        }
        else if (canSabotage)
        {
            lightning.PlayLightningAnim();
            // A wrong offering drops the multiplier straight back to x1, and the request changes.
            multiplierState = 0;
            gameState.AlterScore(playerID.Number, -scoreValue);
            CreateScorePopUp("- " + scoreValue);
            RuntimeManager.PlayOneShot(incorrectSacrificeAud, transform.position);
            playerMovement.Emotion = PlayerEmotion.Angry;
            RandomizeRequest();
            if (mist != null)
            {
                mist.SacrificeColour(false);
            }
            return Sacrifice.Sabotage;
        }
        return Sacrifice.NULL;
    }

    private void CreateScorePopUp(string popUpText)
    {
        GameObject popUp = Instantiate(scorePopUp);
        popUp.transform.SetParent(canvasTransform, false);
        popUp.transform.position = popUpSpawn.position;
        popUp.GetComponent<PopUp>().Initialize(playerID.Number, popUpText);
    }

    public void HalfScore()
    {
        if (playerID.Score > 0)
        {
            // Integer division rounds the loss down: a score of 7 loses 3. A score of 0 or less is
            // left alone and the multiplier is kept.
            int scoreLoss = playerID.Score / 2;
            multiplierState = 0;
            gameState.AlterScore(playerID.Number, -scoreLoss);
            CreateScorePopUp("- " + scoreLoss);
            scoreUI.AlterScoreBar();
        }
    }

    public void UpdateGraphics()
    {
        string[] names = new string[] { "Pentagram", "ScoreBox", "Indicator" };
        SpriteRenderer[] renderers = new SpriteRenderer[names.Length];
        for (int i = 0; i < names.Length; ++i)
        {
            renderers[i] = transform.Find(names[i]).GetComponent<SpriteRenderer>();
            // Loads each sprite by a path made from the player's colour and the child's name.
            // Every altar must therefore have children called Pentagram, ScoreBox and Indicator.
            renderers[i].sprite = Resources.Load<Sprite>("Sprites/Bases/BASE_" + player.Colour.ToString() + "_" + names[i]);
        }
    }

    private void IncrementMultiplier()
    {
        // In the lobby the multiplier never moves and no highlight plays, nor without a multiplier
        // display.
        if (!gameState.InLobby)
        {
            if (multiplierDisplay != null)
                StartCoroutine(HighLightMultiplier());
            // Stops at the last index, so the multiplier tops out at x3. A bomb spawns only on the
            // step that reaches it. Later correct items at x3 spawn no more bombs.
            if (multiplierState != multiplierVals.Length - 1)
            {
                ++multiplierState;
                if (multiplierState == multiplierVals.Length - 1 && !gameState.InLobby)
                {
                    SpawnBomb();
                }
            }  
        }
    }

    private IEnumerator HighLightMultiplier()
    {
        RectTransform multiplierTransform = multiplierDisplay.GetComponent<RectTransform>();
        Vector3 originalScale = multiplierTransform.localScale;
        // Enlarges the text to three times its size. It then shrinks by 5% every 0.01 s until it
        // falls below the original size, which takes about 22 steps (3 × 0.95²² ≈ 0.97), and then
        // snaps back to the original.
        multiplierTransform.localScale *= 3.0f;

        while (multiplierTransform.localScale.magnitude > originalScale.magnitude)
        {
            multiplierTransform.localScale *= 0.95f;
            if (multiplierTransform.localScale.magnitude < originalScale.magnitude)
            {
                multiplierTransform.localScale = originalScale;
                break;
            }
            yield return new WaitForSeconds(0.01f);
        }
    }

    private void SpawnBomb()
    {
        // Both GameState switches must be on for the multiplier to spawn a bomb.
        if (gameState.spawnBombs && gameState.spawnBombsFromMultiplier)
        {
            ItemUtils.InitialiseBombItem(bombSpawn.position, null);
        }
    }

    public void PlaceBomb(GameObject _bomb, bool interpolate)
    {
        bombList.Add(_bomb);
        // Parenting to the altar puts the bomb into the pickup queue that Update builds. The
        // back-reference lets the bomb find this altar.
        _bomb.transform.parent = transform;
        _bomb.GetComponent<Bomb>().BombOnBase = true;
        _bomb.GetComponent<ItemPrefab>().Item.State = ItemState.Stationary;
        _bomb.GetComponent<Bomb>().RitualBase = this;
        if (!interpolate)
        {
            // Without interpolation the bomb jumps straight to the altar centre.
            _bomb.transform.position = transform.position;
        }
        else
        {
            StartCoroutine(PlaceBombInterpolation(_bomb));
        }
    }

    private IEnumerator PlaceBombInterpolation(GameObject _bomb)
    {
        Vector3 startPos = _bomb.transform.position;
        float length = Vector3.Distance(startPos, transform.position);
        float startTime = Time.time;
        // Travel is in world units per second, so a bomb 17 units away arrives in 2 s. Lerp clamps
        // its fraction at 1, so the bomb ends exactly on the altar and the loop stops. If it
        // starts there, the loop never runs.
        float speed = 8.5f;
        while (_bomb.transform.position != transform.position)
        {
            float distanceCovered = (Time.time - startTime) * speed;
            float remainingLength = distanceCovered / length;
            _bomb.transform.position = Vector3.Lerp(startPos, transform.position, remainingLength);
            yield return null;
        }
    }

    private IEnumerator InitialiseMultipleBursts(int numberOfBursts)
    {
        for (int i = 0; i < numberOfBursts; ++i)
        {
            InitPointsBurst(i);
            // Bursts leave 0.1 s apart. Each burst after the first is flagged as part of a
            // multiple.
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void InitPointsBurst(int burstNumber)
    {
        // spawn burst
        GameObject initialisedParticle = Instantiate(pointsBurst, transform.position, Quaternion.Euler(Vector3.zero)) as GameObject;
        RectTransform scoreBar = scoreBarParent.transform.GetChild(playerID.Number).GetComponent<RectTransform>();
        // The end point is the score bar's screen position moved right by half the bar's screen
        // width, found through RectTransformToScreenSpace.
        Vector3 endPosOfBurst = RectTransformUtility.WorldToScreenPoint(null, scoreBar.position);
        Rect scoreBarRect = RectTransformToScreenSpace(scoreBar);
        endPosOfBurst.x += scoreBarRect.width / 2;
        initialisedParticle.GetComponent<PointsUI>().Target = endPosOfBurst;

        ParticleSystem[] burstPrompt = initialisedParticle.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in burstPrompt)
        {
            particleSystem.GetComponent<Renderer>().material = burstMat;
        }
        initialisedParticle.GetComponentInChildren<TrailRenderer>().material = burstTrailMat;

        if (burstNumber > 0)
        {
            initialisedParticle.GetComponent<PointsUI>().MultipleBursts = true;
        }

        // In the scene with that exact name every burst waves horizontally. Elsewhere, altars
        // whose object name contains 1 or 2 wave vertically.
        if (Application.loadedLevelName == "Linear(Top-Bottom)Layout")
        {
            initialisedParticle.GetComponent<PointsUI>().HorizontalWave = true;
        }
        else if (this.name.Contains("1") || this.name.Contains("2"))
        {
            initialisedParticle.GetComponent<PointsUI>().HorizontalWave = false;
        }
        else
        {
            initialisedParticle.GetComponent<PointsUI>().HorizontalWave = true;
        }
    }

    public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
        // The screen size is the rect size times the world scale. The rect is centred on the
        // transform position, so a 200×40 bar at scale 0.5 gives a 100×20 rect.
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }

    public ItemType DesiredItem
    {
        get { return desiredItem; }
        set { desiredItem = value; }
    }

    public PentagrabPlayer Player
    {
        get { return player; }
    }

    public PlayerID PlayerID
    {
        get { return playerID; }
    }

    public Vector3 InitialEuler
    {
        get { return initialEuler; }
    }
}
