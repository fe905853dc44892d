/*
 * Drives one spawned item, and Initiliase must be called after instantiation to create its Item,
 * sprite, spawn-zone parenting, pickup sound and snitch extras before Update uses them. Each frame
 * Update runs the despawn timer for a stationary item whose zone is unoccupied. It also moves a
 * tossed item toward TossTarget while it slows and spins, makes an unparented item stationary, and
 * sets the scale for carried or loose display. ItemHandling reads State, Velocity and SpawnZone,
 * calls StopItem and ItemPickedUp, and destroys or respawns items through ItemUtils.
 */
using UnityEngine;
using System.Collections;
using EvbeNia;
using EvbeNia.Utilities;

public class ItemPrefab : MonoBehaviour
{
	protected Orientation orientation;
	protected Item item;
	protected SpriteRenderer myRenderer;
	protected SpawnZone spawnZone;

	/// <summary>
	/// Flight speed in units per second; Update lowers it during a toss and restores initialSpeed
	/// otherwise.
	/// </summary>
	protected float speed = 28.0f;
	protected float rotationSpeed = 1200.0f;
	/// <summary>
	/// Scale while carried; startScale is used at all other times.
	/// </summary>
	protected Vector3 parentedScale = new Vector3(0.48f, 0.48f, 1.0f);
	protected Vector3 startScale = new Vector3(1.0f, 1.0f, 1.0f);
	protected Vector3 currentScale = new Vector3(1.0f, 1.0f, 1.0f);

	protected Vector3 tossTarget;
	protected float rotationDir;

	protected float initialSpeed;
	protected float initialRotationSpeed;

	protected Vector3 velocity;
	protected Vector3 previousPos;
	protected GameObject afterImageReference;

	/// <summary>
	/// False for Bomb, Dummies and Kittens: those mirror while carried through FlipSprite, and
	/// ItemPickedUp skips its FixScale call for them.
	/// </summary>
	bool autoFlip = true;
	[SerializeField]
	protected RuntimeAnimatorController snitchAC;

	[FMODUnity.EventRef]
	public string snitchAmbientAud;

	[FMODUnity.EventRef]
	public string snitchPickupAud;

	[FMODUnity.EventRef]
	public string snitchScoreAud;

	[FMODUnity.EventRef]
	public string bombPickUpAud;

	[FMODUnity.EventRef]
	public string bombExplosionAud;

	[FMODUnity.EventRef]
	public string bombCountdownAud;

	[FMODUnity.EventRef]
	public string bombSpawnAud;
    
    [FMODUnity.EventRef]
    public string chickenAud;

	[FMODUnity.EventRef]
	public string[] pickupAuds;
	
	[FMODUnity.EventRef]
	public string throwTrailoffAud;

	string pickupAud;

	FMOD.Studio.EventInstance snitchAmbientEvent;
	FMOD.Studio.EventInstance throwTrailoffEvent;

	/// <summary>
	/// Seconds a loose item lasts; it flickers during the last 3.
	/// </summary>
	protected float despawnTime = 5.0f; 
	protected float stationaryTime;
	protected Color opaque;
	protected Color transparent;
	/// <summary>
	/// True while the pickup pop runs, which stops Update from resetting the scale.
	/// </summary>
	protected bool stolen = false;
	protected float flickerTime;

	SpriteRenderer[] spriteRenderers;
	protected int neededByArrow = -1;

	public void Initiliase(ItemType _type, ItemState _state, SpawnZone _spawnZone)
	{
		if (_type == ItemType.Bomb || _type == ItemType.Dummies ||
            _type == ItemType.Kittens)
		{
			autoFlip = false;
		}

		afterImageReference = Resources.Load("Prefabs/Prefabs/AfterImage") as GameObject;
		
		myRenderer = GetComponent<SpriteRenderer>();
		opaque = myRenderer.color;
		transparent = myRenderer.color;
		transparent.a = 0.0f;
		name = _type.ToString();
		item = new Item(_type, _state);
		myRenderer.sprite = item.Sprite;

		if (_spawnZone != null)
		{
			spawnZone = _spawnZone;
			transform.parent = spawnZone.transform;
		}

		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z -0.01f);

		// Captured from the field values so each toss starts from the same speed; a Speed set
		// before this call becomes the new baseline.
		initialSpeed = speed;
		initialRotationSpeed = rotationSpeed;

		spriteRenderers = transform.GetComponentsInChildren<SpriteRenderer>();
		TutorialArrowManager manager = FindObjectOfType<TutorialArrowManager>();
		if (manager != null)
			manager.NewItemCreated();


		if (_type == ItemType.Snitch)
		{
			InitialiseSnitch();
		}

		// pickupAuds is indexed by the item type's enum value; types past its end fall back to the
		// snitch, bomb or chicken sound.
		if ((int)Item.Type < pickupAuds.Length)
		{
			pickupAud = pickupAuds[(int)Item.Type];
		}
		else if (Item.Type == ItemType.Snitch)
		{
			pickupAud = snitchPickupAud;
		}
		else if (Item.Type == ItemType.Bomb)
		{
			pickupAud = bombPickUpAud;
		}
		else
		{
			pickupAud = chickenAud;
		}

		// Every item gets a trail-off instance, stopped and released when it is destroyed.
		throwTrailoffEvent = FMODUnity.RuntimeManager.CreateInstance(throwTrailoffAud);
	}

	void Update()
	{
		if (spawnZone != null)
		{
			// The timer is reset while the item is carried, tossed or resting in an occupied zone,
			// so the countdown starts when it lies loose; snitches and bombs never despawn this
			// way.
			if (item.State != ItemState.Stationary || (item.State == ItemState.Stationary && spawnZone.Occupied == true))
			{
				stationaryTime = Time.time;
			}
			else if (item.State == ItemState.Stationary && spawnZone.Occupied == false)
			{
				if (Item.Type != ItemType.Snitch && Item.Type != ItemType.Bomb)
				{
					DespawnItem();
				}
			}
			else if (item.Type != ItemType.Bomb)
			{
				myRenderer.color = opaque;
			}
		}

		if (item.State == ItemState.Tossed)
		{
			AfterImage.CreateAfterImage(gameObject, spriteRenderers, 12.0f, true);

			// Drag grows with the square of speed and is taken off once per frame: at speed 28 it
			// is 0.6125·784·0.004·1.17 ≈ 2.25, leaving 25.75. Rotation drag uses the same formula
			// scaled by Time.deltaTime, about 4128 per second at 1200.
			float forceMagnitude = 0.6125f * (speed * speed) * 0.004f * 1.17f;
			float rotationForceMag = 0.6125f * (rotationSpeed * rotationSpeed) * 0.004f * 1.17f;

			transform.Rotate(new Vector3(0, 0, rotationDir * rotationSpeed * Time.deltaTime));

			previousPos = transform.position;

			transform.position = Vector3.MoveTowards(transform.position, tossTarget, speed * Time.deltaTime);
			// Velocity of this frame's step, read as knockback by a player this item stuns.
			velocity = (transform.position - previousPos) / Time.deltaTime;

			Vector2 distanceToTarget = new Vector2(tossTarget.x - transform.position.x, tossTarget.y - transform.position.y);

			speed -= forceMagnitude;
			rotationSpeed -= rotationForceMag * Time.deltaTime;

			// Within 0.25 units of the target the flight ends and the item becomes Stationary.
			if (distanceToTarget.magnitude < 0.25f)
			{
				StopItem();
			}
		}
		else
		{
			// An item left without a parent, such as one dropped by a stunned player, becomes
			// Stationary.
			if (transform.parent == null)
			{
				item.State = ItemState.Stationary;
			}

			speed = initialSpeed;
			rotationSpeed = initialRotationSpeed;
		}
		
		if (stolen == false)
		{
			// FixScale runs every frame, so FlipSprite negates a fresh positive scale and the
			// mirroring never accumulates.
			FixScale();

			if (autoFlip == false)
				FlipSprite();
		}

	}

	void FlipSprite()
	{
		// Mirrors only while the parent has a Movement, and only when it faces right.
		if (transform.parent != null && transform.parent.GetComponent<Movement>() != null)
		{
			Movement movement = transform.parent.GetComponent<Movement>();
			
			Vector3 scale = transform.localScale;
			
			if (movement.Orientation == Orientation.Right)
			{
				scale.x = -scale.x;
				transform.localScale = scale;
			}
		}
	}

	void FixScale()
	{
		// Carried items are forced opaque, which also cancels any despawn flicker.
		if (item.State == ItemState.Carried)
		{
			if (myRenderer != null)
			{
				myRenderer.color = opaque;
				transform.localScale = parentedScale;
			}
		}
		else
		{
			transform.localScale = startScale;
		}
	}

	void InitialiseSnitch()
	{
		snitchAmbientEvent = FMODUnity.RuntimeManager.CreateInstance(snitchAmbientAud);
		FMOD.Studio.PLAYBACK_STATE playbackState;
		snitchAmbientEvent.getPlaybackState(out playbackState);
		if (playbackState != FMOD.Studio.PLAYBACK_STATE.PLAYING)
        {
            snitchAmbientEvent.start();
        }
		Animator anim = this.gameObject.AddComponent<Animator>();
		anim.runtimeAnimatorController = snitchAC;
		this.gameObject.AddComponent<Snitch>();
	}

	public void PickupSnitch()
	{
		snitchAmbientEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
	}

	public void SacrificeSnitch()
	{
		FMODUnity.RuntimeManager.PlayOneShot(snitchScoreAud, this.transform.position);
		snitchAmbientEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
	}

	void DespawnItem()
	{
		// From 2 s after the timer was last reset until 5 s, the sprite blinks. When transparent
		// it turns opaque and notes the time, then turns transparent again for one frame once 10%
		// of the remaining time has passed. At 2 s the remaining 3 s gives 0.3 s visible; at 4 s
		// only 0.1 s, so blinking speeds up. At 5 s the item is destroyed and a new one is
		// requested for its zone.
		if (Time.time >= stationaryTime + despawnTime)
		{
			Destroy(gameObject);

			if (Item.Type != ItemType.Snitch)
			{
				ItemUtils.InitialiseItemAlgorithm(spawnZone, ItemState.Stationary);
			}
		}
		else if (Time.time >= stationaryTime + (despawnTime - 3.0f))
		{
			if (myRenderer.color == transparent)
			{
				myRenderer.color = opaque;
				flickerTime = Time.time;
			}
			else
			{
				float flickerLength = (stationaryTime + despawnTime) - Time.time;
				if (Time.time >= flickerTime + (flickerLength * 0.1f))
				{
					myRenderer.color = transparent;
					flickerTime = 0.0f;
				}
			}	
		}
	}

	public void StopItem()
	{
		item.State = ItemState.Stationary;
	}

	public void ItemPickedUp()
	{
		// Cancels any unfinished pop before starting a new one, and silences a snitch's ambient
		// loop.
		StopAllCoroutines();
		if (autoFlip == true)
			FixScale();
		StartCoroutine(ExpandAndMinimize());
		
		if (item.Type == ItemType.Snitch)
		{
			snitchAmbientEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
	}

	void OnDestroy()
	{
		throwTrailoffEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		throwTrailoffEvent.release();
		snitchAmbientEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		snitchAmbientEvent.release();
	}

	/// <summary>
	/// The scale is set to length 2 in its own direction and shrunk by 5% per step until it falls
	/// below the original, then snapped back. For the carried scale (0.48, 0.48, 1), length about
	/// 1.21, that takes 10 steps.
	/// </summary>
	IEnumerator ExpandAndMinimize() 
	{
		stolen = true;
		Vector3 originalScale = transform.localScale;
		transform.localScale = transform.localScale.normalized * 2.0f;
	
		while (originalScale.magnitude < transform.localScale.magnitude)
		{
			transform.localScale *= 0.95f;

			if (transform.localScale.magnitude < originalScale.magnitude)
			{
				transform.localScale = originalScale;
				break;
			}

			yield return new WaitForSeconds(0.005f);
		}

		stolen = false;
	}

	void createAfterimage(float _fadeSpeed)
	{
		// Copies sprite, colour and rotation to a new after-image; its scale keeps only the sign
		// of x, so a mirrored item's trail faces the same way.
		GameObject ai = Instantiate(
			afterImageReference,
			this.transform.position,
			new Quaternion(0, 0, 0, 0)) as GameObject;

		ai.GetComponent<SpriteRenderer>().sprite = this.GetComponent<SpriteRenderer>().sprite;
		ai.GetComponent<SpriteRenderer>().color = this.GetComponent<SpriteRenderer>().color;
		ai.transform.rotation = this.transform.rotation;
		ai.GetComponent<AfterImageScript>().FadeSpeed = _fadeSpeed;
		Vector3 scale = Vector3.one;
		scale.x *= Mathf.Sign(this.transform.localScale.x);
		ai.transform.localScale = scale;
	}

	public Item Item
	{
		get
		{
			return item;
		}

		set
		{
			item = value;
		}
	}

	public SpawnZone SpawnZone
	{
		get
		{
			return spawnZone;
		}

		set
		{
			spawnZone = value;
		}
	}

	public Vector3 TossTarget
	{
		get { return tossTarget; }
		set { tossTarget = value; }
	}


	/// <summary>
	/// Last flight velocity; it is not cleared when the item stops.
	/// </summary>
	public Vector3 Velocity
	{
		get { return velocity; }
	}

	public float Speed
	{
		get { return speed; }
		set { speed = value; }
	}

	public float RotationDir
	{
		get { return rotationDir; }
		set { rotationDir = value; }
	}

	public SpriteRenderer[] SpriteRenderers
	{
		get { return spriteRenderers; }
	}

	public int NeededByArrow
	{
		get { return neededByArrow; }
		set { neededByArrow = value; }
	}

	public string PickupAud
	{
		get { return pickupAud; }
	}

	public FMOD.Studio.EventInstance ThrowTrailoffEvent
	{
		get { return throwTrailoffEvent; }
	}
}
