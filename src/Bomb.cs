/*
 * Timed bomb item with a 6-second fuse. If it spawned in a spawn zone, its blinking and countdown
 * wait until the zone is no longer occupied; otherwise the fuse and countdown sound start at once.
 * Update runs the timer, drives the material flash, notices when the bomb is pulled off a ritual
 * base, and lets a tossed bomb land on a base it touches. At zero it shakes the camera, stops the
 * item and halves its base's score. Explosion then frees the spawn zone and destroys the object a
 * second later.
 */
using UnityEngine;
using System.Collections;
using EvbeNia;
using FMODUnity;
using FMOD.Studio;

public class Bomb : MonoBehaviour {

	bool countDownStarted;

	/// <summary>
	/// Seconds left on the fuse. It only runs down when there is no spawn zone or the zone is
	/// unoccupied.
	/// </summary>
	float timer = 6f;
	Explode explodeBomb;

	bool explode;
	bool bombOnBase;

	[SerializeField] bool enablePickUp = true;

	bool thrown;
	bool enablePlacement;

	//radiusCheck
	[SerializeField] Collider2D radiusCollider;

	//disable Script on carry and enable when the item is tossed.
	ItemPrefab itemPrefab;

	public RitualBase ritualBase;
	Material material;

	public Animator animator;

    /// <summary>
    /// Created once in Start, started when the fuse is lit, and stopped immediately and released
    /// at the explosion.
    /// </summary>
    FMOD.Studio.EventInstance countDownEvent ;
    /// <summary>
    /// Set while the parent is a ritual base. The first frame with another parent (a player) clears
    /// it and starts RemoveFromBase once.
    /// </summary>
    bool bombRemoved;

	void Start ()
	{
		explodeBomb = GetComponentInChildren<Explode>();
		itemPrefab = GetComponent<ItemPrefab>();

        RuntimeManager.PlayOneShot(itemPrefab.bombSpawnAud, transform.position);

		material = GetComponent<SpriteRenderer>().material;

		animator = GetComponent<Animator>();
        countDownEvent = RuntimeManager.CreateInstance(itemPrefab.bombCountdownAud);

		//This condition of the function starts the countdown once the SpawnZone manager is not nullified
		if(itemPrefab.SpawnZone != null)
		{
			// Speed 0 freezes the blink animation while the bomb waits in its spawn zone.
			animator.speed = 0;
			explodeBomb.Fuse(false);
		}else
		{
			explodeBomb.Fuse(true);
            countDownEvent.start();
		}
	}
	
	void Update () 
	{
		//If the parent is not null
		if(transform.parent != null)
		{
			//Check that the parent is not a base (make sure its a player)
			if(transform.parent.GetComponent<RitualBase>() == null)
			{
				//If the bomb was removed from a ritualBase...
				if(bombRemoved)
				{
					bombRemoved = false;
					StartCoroutine(RemoveFromBase());
				}
			}else
			{
				bombRemoved = true;
			}
		}

		if(timer > 0) 
		{
			// With no spawn zone the timer always runs. With one, it runs only once the zone
			// reports not Occupied.
			if(itemPrefab.SpawnZone == null)
			{
				timer -= Time.deltaTime;
			}else if(!itemPrefab.SpawnZone.Occupied)
			{
				//Checks per if a bomb is already blinking before setting its speed once again. (Never changes the length of the FadeInOut animation)
				if(animator.speed != 1) 
				{
					animator.speed = 1;
				}

				//Starts the countDown once the spawn zone is no longer occupied.
				if(!countDownStarted)
				{
					explodeBomb.Fuse(true);
                    countDownEvent.start();
					countDownStarted = true;
				}
				timer -= Time.deltaTime;
			}
		}else
		{
			// The explode flag makes this branch run once, although timer stays at or below zero
			// on every later frame.
			if (!explode) 
			{
				//artificial bomb explosion
				explode = true;
                
                // Shakes for 0.55 seconds with an offset radius of 0.25 units.
                CameraFunctionality.StartScreenShake(0.55f, 0.25f);
                itemPrefab.StopItem();

				//Lower Score
				if(ritualBase != null)
				{
					// Only the base still linked to this bomb loses half its score. RemoveFromBase
					// unlinks it once the bomb is carried more than 2 units away.
					ritualBase.HalfScore();
				}
				StartCoroutine(Explosion());
			}
		}

		//control the material's flash property
		material.SetFloat("_Flash", Mathf.Pow(timer % 1, 2));
		DepositByThrowing();
	}

	IEnumerator RemoveFromBase()
	{
		enablePickUp = true;
		//the secondss the base has to collect the bomb is set here.
		float waitTime = 1f;
		// Steps of 1/60 s starting from one step cover about one second, the time the base has to
		// keep the bomb.
		float frameTime = waitTime/60;
		float counter = frameTime;
		while(counter < waitTime)
		{
			if(ritualBase != null)
			{
					float dist = Vector2.Distance(transform.position, ritualBase.transform.position);
					// Beyond 2 units the bomb counts as taken, so the link to the base and its
					// pending removal are dropped.
					if(dist > 2)
						{
							bombRemoved = false;
							ritualBase = null;
							break;
						}
				}
				counter += frameTime;
				yield return new WaitForSeconds(frameTime);
		}
	}

	void DepositByThrowing ()
	{
		//Sets thrown boolean to make sure the bomb is not placed immediatly while standing on the base
		BombThrown();

		// Only tossed bombs deposit, and only after EnablePlacement sets the flag 0.1 s into the
		// toss.
		if(itemPrefab.Item.State == ItemState.Tossed)
		{
			if(enablePlacement)
			{
				foreach (RitualBase ritualBase in ItemUtils.RitualBases) {

					if(radiusCollider != null)
					{
						// The first base whose collider touches the radius collider gets the bomb.
						// bombOnBase stops it from being placed again.
						if(radiusCollider.IsTouching(ritualBase.GetComponent<Collider2D>()))
						{
							if(!bombOnBase)
							{
								ritualBase.PlaceBomb(this.gameObject, true);
		                        break;
							}
						}
					}
				}
			}
		}
	}

	void BombThrown ()		//Hmmm, met moeilijke naam... maar werkt in ieder geval goed.
	{
		// thrown latches once per toss, so the delay coroutine starts once. Being carried again
		// clears it and withdraws placement.
		if(itemPrefab.Item.State == ItemState.Tossed)
		{
			if(!thrown)
			{
				thrown = true;
				StartCoroutine(EnablePlacement());
			}
		}
		if(itemPrefab.Item.State == ItemState.Carried)
		{
			if(thrown)
			{
				thrown = false;
				enablePlacement = false;
			}
		}
	}

	IEnumerator EnablePlacement ()
	{
		yield return new WaitForSeconds(0.1f);
		enablePlacement = true;
	}

	public void StopBombMotion (Vector3 playerPos)
    {
	}

	IEnumerator Explosion ()
	{
		//Play the explosion sound!
        RuntimeManager.PlayOneShot(itemPrefab.bombExplosionAud, transform.position);
        
        countDownEvent.stop (STOP_MODE.IMMEDIATE);
        countDownEvent.release();

		// Detaching frees the bomb from whichever player or base holds it.
		transform.parent = null;
		//Check if the bomb has effects attached
		if(GetComponentInChildren<ParticleSystem>() != null)
		{
			explodeBomb.PlayExplosion();
            
            // The sprite is made transparent before the renderer is removed, so it vanishes the
            // same frame.
            Color transparent = GetComponent<SpriteRenderer>().color;
            transparent.a = 0;
            GetComponent<SpriteRenderer>().color = transparent;
			//Destroy this objects' sprite so the player no longer has it
			Destroy(GetComponent<SpriteRenderer>());

			if(itemPrefab.SpawnZone != null)
			{
				// Clearing the zone's item and restarting the item algorithm let a new item spawn
				// there.
				itemPrefab.SpawnZone.ZoneItem = null;
				ItemUtils.InitialiseItemAlgorithm(itemPrefab.SpawnZone, ItemState.Stationary);
			}
			// The radius collider goes off after 0.25 s and the object is destroyed 0.75 s later.
			yield return new WaitForSeconds(0.25f);
			this.radiusCollider.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.75f);
			Destroy(this.gameObject);
		}else
		{
			Debug.LogWarning("No particle effect");
			yield return null;
		}
	}

	public bool Explode
    {
		get{return explode;}
    }

	public bool BombOnBase 
    {
        set { bombOnBase = value; }
		get { return bombOnBase; }
	}

	public Collider2D RadiusCollider {
		get {
			return radiusCollider;
		}
		set {
			radiusCollider = value;
		}
	}

	public RitualBase RitualBase {
		get {
			return ritualBase;
		}
		set{
			ritualBase = value;
		}
	}	

	public bool EnablePickUp {
		get{ return enablePickUp; }
		set { enablePickUp = value; }
	}
}
