/*
 * Moves a player's character and keeps its animation in step with its state. Once the match has
 * begun (gameStarted or skipPreGame on GameState), each physics step does one of three things. It
 * walks the character from the PlayerID movement axes, lets Dash drive it while Dash reports
 * dashing, or slides it along a decaying knockback while stunned. Explosion triggers stun the
 * character for 0.75 s and set that knockback. After movement, UpdateAnimation sets facing,
 * carrying, walking, footsteps and mood layers from the same shared PlayerID state. The id is read
 * once in Awake, so PentagrabPlayer's PlayerID must already be set by then.
 */
using XInputDotNetPure;
using UnityEngine;
using System.Collections;

using EvbeNia;
using EvbeNia.Abilities;
using EvbeNia.Utilities;

public class Movement : MonoBehaviour
{
    /// <summary>
    /// Prefab loaded from Resources in Start; createAfterimage clones it and copies the current
    /// body sprites onto it.
    /// </summary>
    private GameObject afterImageReference;

    [SerializeField]
    private KeyCode dashButton;
    private KeyCode stealButton;
    /// <summary>
    /// Set only while a dash is running; every physics step with it on spawns a trail copy of the
    /// body and of any held item.
    /// </summary>
    public bool afterImagesEnabled;
    [FMODUnity.EventRef]
    public string dashAud;
    [FMODUnity.EventRef]
    public string stepAud;
    /// <summary>
    /// Single footstep instance created in Start; UpdateAnimation restarts it only after it has
    /// stopped, so steps never overlap.
    /// </summary>
    private FMOD.Studio.EventInstance stepEvent;
    /// <summary>
    /// Seconds left before the default face layer returns after an emotion; counted down only in
    /// non-stunned animation updates.
    /// </summary>
    private float emotionTimer;
    private Orientation orientation;
    private StoreData data;
    private PentagrabPlayer pentagrabPlayer;
    private PlayerID id;
    private ItemHandling itemHandling;
    private GameObject alertParent;

    [SerializeField]
    private float speed;
    private Vector3 newPosition;
    public string Horizontal_Axis;
    public string Vertical_Axis;
    private ControlSchemes controlSchemes;
    private static float initSpeed = 5.0f;
    private float emotionTimerMax = 3f;
	
    private PlayerEmotion emotion;

    private static Vector3 TurnLeftVec;
    private static Vector3 TurnRightVec;

    private static Vector3 TurnLeftVecDash = new Vector3(0.4f, 0.4f, 1.0f);
    private static Vector3 TurnRightVecDash = new Vector3(-0.4f, 0.4f, 1.0f);

    public Vector3 analogTarget;

    /// <summary>
    /// Applied only while stunned, and shrunk to 80% each physics step, so the push fades within a
    /// few steps.
    /// </summary>
    private Vector3 knockbackVelocity;

    /// <summary>
    /// When false, FixedUpdate moves nothing at all, including dash and knockback.
    /// </summary>
    private bool freeToMove = true;

	//Animator for player characters
	private Animator animator;

    private GameState gameState;

    private SpriteRenderer[] spriteRenderers;
    
    private Rigidbody2D rb;

    private Dash dash;

    /// <summary>
    /// Both facing scales are taken from the starting scale, so they assume the prefab starts with
    /// its unflipped x scale.
    /// </summary>
    private void Awake()
    {
        pentagrabPlayer = GetComponent<PentagrabPlayer>();
        id = pentagrabPlayer.PlayerID;
        TurnLeftVec = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        TurnRightVec = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        itemHandling = GetComponent<ItemHandling>();
        alertParent = transform.Find("Alerts").gameObject;
        
        Material mat = alertParent.transform.Find("BAlert").GetComponent<SpriteRenderer>().material;
        SpriteSwapper spriteSwapper = alertParent.transform.Find("BAlert").GetComponent<SpriteSwapper>();

        // Dash gets the BAlert child's material and SpriteSwapper, so the Alerts/BAlert children
        // must exist before Start.
        dash = new Dash(id, transform, dashAud, mat, spriteSwapper);

        afterImageReference = Resources.Load("Prefabs/Prefabs/AfterImage") as GameObject;
        // Overwrites any inspector value with the shared base speed of 5.
        speed = initSpeed;
        afterImagesEnabled = false;

		animator = gameObject.GetComponent<Animator> ();
		
        // Renderers are stored in BodyParts order; after-image copies rely on this index order
        // matching the prefab's children.
        spriteRenderers = new SpriteRenderer [SyrovanNames.BodyParts.Length];
        
        for (int i = 0; i < SyrovanNames.BodyParts.Length; i++)
        {
            spriteRenderers[i] = transform.Find(SyrovanNames.BodyParts[i]).GetComponent<SpriteRenderer>();
        }	
		
		StartAnimation();
        // GameState is looked up by object name, so a GameMaster object must be in the scene when
        // Start runs.
        gameState = GameObject.Find("GameMaster").GetComponent<GameState>();
        stepEvent = FMODUnity.RuntimeManager.CreateInstance(stepAud);
    }
	
    void FixedUpdate()
    {
        if (gameState.gameStarted || gameState.skipPreGame)
        {
            if (freeToMove)
            {
                if(id.State != PlayerState.Stunned)
                {
                    if(dash.Dashing == false)
                    {
                        if(id.State == PlayerState.Dashing)
                        {
                            // A dash that has just ended drops the Dashing state back to Normal;
                            // other states are left alone.
                            id.State = PlayerState.Normal;
                        }

                        afterImagesEnabled = false;

                        float horizontalMove = id.MovementAxes.x;
                        float verticalMove = id.MovementAxes.y;
                                
                        newPosition = new Vector3(horizontalMove, verticalMove, 0.0f);
                        
                        // Only exact ±1 on both axes is normalised, e.g. (1,1) becomes about
                        // (0.707,0.707); an analog (0.8,0.8) is left at length about 1.13.
                        if ((Mathf.Abs(horizontalMove) == 1.0f) && (Mathf.Abs(verticalMove) == 1.0f))
                        {
                            newPosition = newPosition.normalized;
                        }
                        // Horizontal speed is 1.25 times vertical: at speed 5, full right input
                        // covers 6.25 units per second and full up covers 5.
                        newPosition.x *= speed * 1.25f * Time.deltaTime;
                        newPosition.y *= speed * Time.deltaTime;

                        transform.Translate(newPosition);
                    }
                    else
                    {
                        // The state is forced to Dashing on every step the dash lasts, and
                        // movement is handed entirely to Dash.
                        id.State = PlayerState.Dashing;
                        dash.FixedUpdate();
                        afterImagesEnabled = true;
                    }
                }
                else
                {
                    // Example: a fresh knockback of 25 units per second with a 0.02 s step moves
                    // 0.5 units, then 0.4, then 0.32, and so on.
                    transform.Translate(knockbackVelocity * Time.deltaTime);
                    knockbackVelocity = new Vector3(knockbackVelocity.x * 0.8f, knockbackVelocity.y * 0.8f, 0f);
                }   
            }
        }

		// Runs even before the match starts, so facing and idle animation work during the
		// countdown.
		UpdateAnimation();

        if(afterImagesEnabled)
        {
            AfterImage.CreateAfterImage(gameObject, spriteRenderers, 5.0f, false);
            ItemPrefab itemPrefab = GetComponentInChildren<ItemPrefab>();
            if(itemPrefab != null)
            {
                AfterImage.CreateAfterImage(itemPrefab.gameObject, itemPrefab.SpriteRenderers, 5.0f, true);
            }
        }
    }

    void OnDestroy()
    {
        stepEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        stepEvent.release();
    }

    void Update()
    {
        if ((gameState.gameStarted || gameState.skipPreGame) && id.Skills.Check(id.Skills.Dashing, Application.loadedLevelName.Contains("tutorial")))
        {
            dash.Update();
        }
    }

    /// <summary>
    /// This fires on every step of overlap. The coroutine sets Stunned before its first yield, so a
    /// single explosion starts only one stun. The Bomb component has to sit on the trigger's
    /// parent.
    /// </summary>
    void OnTriggerStay2D(Collider2D collider)
    {
       if(collider.tag == "BombExplosion")
        {
            if(collider.transform.parent.GetComponent<Bomb>().Explode && id.State != PlayerState.Stunned)
            {
                StartCoroutine(StunnedExplosion(collider));
            }
        }
    }
    
    /// <summary>
    /// Knockback points from the explosion's centre to the player at length 25, e.g. a player at
    /// (2,0) hit by a blast at (0,0) gets (25,0). Matching positions normalise to zero, so that
    /// player is stunned without being pushed. After 0.75 s the state is set to Normal whatever it
    /// has become.
    /// </summary>
    private IEnumerator StunnedExplosion(Collider2D collider)
    {
        ControllerRumble.Rumble(id.Number, 1.0f, 1.0f, 0.5f);
        id.State = PlayerState.Stunned;
        knockbackVelocity = transform.position - collider.transform.position;
        knockbackVelocity.Normalize();
        knockbackVelocity *= 25.0f;
        yield return new WaitForSeconds(0.75f);
        id.State = PlayerState.Normal;
    }

    /// <summary>
    /// Copies sprites index by index, so the prefab must have at least as many SpriteRenderer
    /// children as BodyParts, in the same order.
    /// </summary>
    private void createAfterimage()
    {
        GameObject copy = (GameObject)Instantiate(afterImageReference, transform.position, new Quaternion(0, 0, 0, 0));
        SpriteRenderer[] copySRs = copy.GetComponentsInChildren<SpriteRenderer>();
        for(int i = 0; i < copySRs.Length; i++)
        {
            copySRs[i].sprite = spriteRenderers[i].sprite;
            copySRs[i].color = Color.white;
        }
        copy.transform.localScale = transform.localScale;
    }

    private void StartAnimation()
    {
    }

    // This is to set the animation state based on player movement and orientation
    // Should be called AFTER player movement logic
    private void UpdateAnimation()
    {
        // Victorious players keep whatever facing they last had.
        if(!pentagrabPlayer.Victorious)
        {
            // The ±0.001 dead zone means zero horizontal input keeps the previous facing.
            if (id.MovementAxes.x > 0.001f)
            { 
                orientation = EvbeNia.Orientation.Right;
                // Moving right flips the x scale when it is positive, so facing right means
                // negative x scale. Example: scale (1,1,1) with right input becomes (-1,1,1), and
                // further right input leaves it unchanged. The Alerts child is flipped along with
                // it.
                FlipSprites(transform.localScale.x > 0.0f);
            }
            else if (id.MovementAxes.x < -0.001f)
            {
                orientation = EvbeNia.Orientation.Left;
                FlipSprites(transform.localScale.x < 0.0f);
            }
        }

        //Handles the carrying animation
        if (itemHandling.HoldingItem)
        {
            animator.SetBool("Carrying", true);
        }
        else
        {
            animator.SetBool("Carrying", false);
        }

        //Handles the walking animation
        FMOD.Studio.PLAYBACK_STATE pb;
        // A victorious player stops the walk cycle once gameStarted is false, even while still
        // moving.
        if (pentagrabPlayer.Victorious && !gameState.gameStarted)
        {
            animator.SetBool("Walking", false);
        }
        else if (freeToMove)
        {
            if (id.MovementAxes != Vector2.zero)
            {
                stepEvent.getPlaybackState(out pb);
                if (pb == FMOD.Studio.PLAYBACK_STATE.STOPPED)
                { 
                    stepEvent.start();
                }
                animator.SetBool("Walking", true);
            }
            else
            {
                stepEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                animator.SetBool("Walking", false);
            }
        }
        else if(gameState.gameStarted)
        {
            animator.SetBool("Walking", false);
        }


        //Handles the gestures
        if(id.State == PlayerState.Stunned)
        {
            animator.SetBool("Stunned", true);
            animator.SetLayerWeight(3, 0);
            animator.SetLayerWeight(6, 1);
        }
        else
        {
            animator.SetLayerWeight(6, 0);
            animator.SetBool("Stunned", false);
            
            // Emotion is one-shot: the setter stores it, this branch applies layer 4 for Happy or
            // 5 for Angry, resets it to Normal and arms a 3 s timer. When the timer runs out,
            // layer 3 returns and layers 4 and 5 are cleared, unless the player is victorious.
            if(emotion != PlayerEmotion.Normal)
            {
                animator.SetLayerWeight(3, 0);
                if (emotion == PlayerEmotion.Happy)
                {
                    animator.SetLayerWeight(4, 1.0f);
                }
                else if (emotion == PlayerEmotion.Angry)
                {
                    animator.SetLayerWeight(5, 1.0f);
                }
                emotion = PlayerEmotion.Normal;
                emotionTimer = emotionTimerMax;
            }
            else if (emotionTimer <= 0.0f && !pentagrabPlayer.Victorious)
            {
                animator.SetLayerWeight(3, 1.0f);
                animator.SetLayerWeight(4, 0);
                animator.SetLayerWeight(5, 0);
            }
            else
            {
                emotionTimer -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Negates the x scale of both the body and the Alerts child when condition holds, and writes
    /// the scales back unchanged otherwise.
    /// </summary>
    private void FlipSprites(bool condition)
    {
        Vector3 newScale = transform.localScale;
        Vector3 newAlertScale = alertParent.transform.localScale;

        if (condition)
        {
            newScale.x *= -1;
            newAlertScale.x *= -1;
        }

        transform.localScale = newScale;
        alertParent.transform.localScale = newAlertScale;
    }

    //Getters
    public KeyCode StealButton
    {
        get
        {
            return stealButton;
        }
    }
    /// <summary>
    /// Setting this only moves the character while it is in the Stunned state.
    /// </summary>
    public Vector3 KnockbackVelocity
    {
        get
        {
            return knockbackVelocity;
        }
        set
        {
            knockbackVelocity = value;
        }
    }

    /// <summary>
    /// Write-only; the value is picked up by the next animation update and then cleared.
    /// </summary>
    public PlayerEmotion Emotion
    {
        set
        {
            emotion = value;
        }
    }

    public Orientation Orientation
    {
        get
        {
            return orientation;
        }
    }

    public FMOD.Studio.EventInstance StepEvent
    {
        get
        {
            return stepEvent;
        }
    }

    public bool FreeToMove
    {
        get
        {
            return freeToMove;
        }
        set
        {
            freeToMove = value;
        }
    }
}
