/*
 * Holds one player's identity and per-frame input data. Init builds the PlayerID from the
 * serialized colour and number. A player stored as Keyboard takes one of two shared keyboard slots;
 * otherwise it chooses a controller if that pad is connected, otherwise a keyboard slot, otherwise
 * no control. Once Init has run, Update stores the XInput pad state for the player's index and a
 * velocity estimate from movement. UpdateGraphics loads colour-specific sprites and animator, and
 * DisplayButtons toggles the alert sprites.
 */
using XInputDotNetPure;
using UnityEngine;
using EvbeNia;

public class PentagrabPlayer : MonoBehaviour
{	
    private PlayerID playerID;
    [SerializeField]
    private PlayerType colour;
    [SerializeField]
    private int number;

    StoreData data;
    private ControlSchemes controls;
    private string HorizontalAxis;
    private string VerticalAxis;
    private string Ltrigger;
    private string Rtrigger;
    /// <summary>
    /// Slots hold the dash, throw and steal buttons, in that order, as filled by ControllerConfig.
    /// </summary>
    private KeyCode[] actionKeys = new KeyCode[3];

    /// <summary>
    /// Starts at the origin, so the first velocity after Init measures from there: a player at
    /// (3,0,0) with a 0.02 s frame reads (150,0,0) once.
    /// </summary>
    private Vector3 previousPos;
    private Vector3 velocity;

    private bool initialised;

    private bool victorious;

    public void Init()
    {
        if(GameObject.Find("StoreData") != null)
        {
            data = GameObject.Find("StoreData").GetComponent<StoreData>();
        }
        else
        {
            data = null;
        }
        
        // The tutorial flag comes from a case-sensitive match of "tutorial" in the loaded scene's
        // name.
        bool tutorial = Application.loadedLevelName.Contains("tutorial");
        controls = new ControlSchemes();
        SetControlConfiguration();
        playerID = new PlayerID(colour, number, Ltrigger, Rtrigger, tutorial, PlayerControlType());
        initialised = true;
    }

    void Update()
    {
        if(initialised)
        {
            //Store the gamepad state
            playerID.GpState = GamePad.GetState((PlayerIndex)playerID.Number);

            //Stores velocity for this player
            velocity = (transform.position - previousPos) / Time.deltaTime;
            previousPos = transform.position;
        }
    }

    /// <summary>
    /// KeyboardSpots is a static counter shared by all players and is not lowered in this code.
    /// Example: if two players without pads take the keyboard, a third player without a pad gets
    /// None. A player whose stored choice is Keyboard takes a keyboard slot even with its pad
    /// connected.
    /// </summary>
    private ControlType PlayerControlType()
    {
        ControlType cType = ControlType.None;
        if (ControlUtils.Connected[number] && (data == null || data.ControlConfigs[number] != ControlType.Keyboard))
        {
            cType = ControlType.Controller;
        }
        else if (ControlUtils.KeyboardSpots < ControlUtils.MaxKeyboardSpots)
        {
            cType = ControlType.Keyboard;
            ControlUtils.KeyboardSpots++;
        }
        return cType;
    }

    /// <summary>
    /// Without a StoreData object, the keyboard layout is always used.
    /// </summary>
    private void SetControlConfiguration()
    {
        if(data != null)
        {
            if (data.ControlConfigs[number] == ControlType.Keyboard)
            {
                KeyboardConfig();
            }
            else
            {
                ControllerConfig();
            }
        }
        else
        {
            KeyboardConfig();
        }
    }

    private void KeyboardConfig()
    {
        // Only player 3's keyboard layout sets trigger names, taken from the first TriggerControls
        // entry.
        if (number == 3)
        {
            Ltrigger = controls.TriggerControls[0].Strings[ButtonIndices.Dash];
            Rtrigger = controls.TriggerControls[0].Strings[ButtonIndices.Throw];
        }
    }

    /// <summary>
    /// Each per-player table is indexed by number, so every one needs an entry for it.
    /// </summary>
    private void ControllerConfig()
    {
        HorizontalAxis = controls.ControllerSchemes[number].Strings[0];
        VerticalAxis = controls.ControllerSchemes[number].Strings[1];
        actionKeys[ButtonIndices.Dash] = controls.ControllerDashButtons[number];
        actionKeys[ButtonIndices.Throw] = controls.ControllerThrowButtons[number];
        actionKeys[ButtonIndices.Steal] = controls.ControllerStealButtons[number];
        Ltrigger = controls .TriggerControls[number].Strings[ButtonIndices.Dash];
        Rtrigger = controls.TriggerControls[number].Strings[ButtonIndices.Throw];
    }

    public void UpdateGraphics()
    {
        SpriteRenderer[] spriteRenderers = new SpriteRenderer[SyrovanNames.BodyParts.Length];
        for (int i = 0; i < SyrovanNames.BodyParts.Length; i++)
        {
            //Find spriterenderer component
            spriteRenderers[i] = transform.Find(SyrovanNames.BodyParts[i]).GetComponent<SpriteRenderer>();
            
            if (SyrovanNames.BodyParts[i] != "Eyes")
            {
                // Example path for colour Purple and a part named P:
                // Spritesheets/Characters/Purple/SPR_Idle_Purple_P_1024x1024. Eyes use a shared
                // sprite instead, with a separate one for Purple.
                spriteRenderers[i].sprite = Resources.Load<Sprite>("Spritesheets/Characters/" + this.colour.ToString() + "/SPR_Idle_" + this.colour.ToString() + "_" + SyrovanNames.BodyParts[i] + "_1024x1024");
            }
            if (SyrovanNames.BodyParts[i] == "Eyes")
            {
                if(this.colour != PlayerType.Purple)
                    spriteRenderers[i].sprite = Resources.Load<Sprite>("Spritesheets/Characters/Eyes/" + "SPR_Idle_" + "Eyes_1024x1024");
                else
                    spriteRenderers[i].sprite = Resources.Load<Sprite>("Spritesheets/Characters/Eyes/SPR_Purple_Idle_Eyes_1024x1024");
            }
        }
       Animator animator = gameObject.GetComponent<Animator>();
       // The controller is loaded as Animators/ followed by the colour name and Player_AC, so each
       // colour needs its own asset there.
       animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/" + colour.ToString() + "Player_AC");
    }

    /// <summary>
    /// Only direct children of Alerts are visited, and children without a SpriteRenderer are
    /// skipped.
    /// </summary>
    public void DisplayButtons(bool display)
    {
        //Gameobject for the alerts
        GameObject alertParent = transform.Find("Alerts").gameObject;

        //Go through each button alert and enable/disable depending on if the player is playing
        for (int i = 0; i < alertParent.transform.childCount; i++)
        {
            if (alertParent.transform.GetChild(i).GetComponent<SpriteRenderer>() != null)
            {
                alertParent.transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = display;
            }
        }
    }

    //Getters/Setters
    public PlayerID PlayerID
    {
        get
        {
            return playerID;
        }
        set
        {
            playerID = value;
        }
    }

    public Vector3 Velocity
    {
        get
        {
            return velocity;
        }
        // Any value written here is replaced by the next Update once the player is initialised.
        set
        {
            velocity = value;
        }
    }

    public PlayerType Colour
    {
        get
        {
            return colour;
        }
    }

    public int Number
    {
        get
        {
            return number;
        }
    }

    /// <summary>
    /// Movement reads this to freeze facing and, outside a running match, the walk cycle.
    /// </summary>
    public bool Victorious
    {
        get
        {
            return victorious;
        }
        set
        {
            victorious = value;
        }
    }
}
