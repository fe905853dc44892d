/*
 * Connects one player to the items around them. It picks up stationary items touching the grab
 * collider, and it steals from or swaps a bomb with players whose Steal-layer collider touches the
 * steal box. It is stunned by thrown items that aren't its own throw, and it hands carried items
 * to a ritual base through the deposit box. Ownership is expressed purely by parenting: Update
 * rederives holdingItem and currentItem each frame from whether an ItemPrefab sits under this
 * transform, so every transfer works by reparenting. canSteal is set in trigger callbacks, cleared
 * each FixedUpdate, and turned by Update into the light range and the A-button prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.Abilities;
using XInputDotNetPure;

public class ItemHandling : MonoBehaviour
{
	/// <summary>
	/// When true, a steal happens just by being in the Dashing state while touching another player;
	/// otherwise it needs a fresh press of the steal key or the A button.
	/// </summary>
	[SerializeField]
	private bool stealWithDash;

	private PlayerID id;
	[SerializeField] private bool holdingItem;

	[FMODUnity.EventRef]
	public string throwAud;

	[FMODUnity.EventRef]
	public string stealAud;

	[FMODUnity.EventRef]
	public string stunnedAud;

	Collider2D grabCollider;
	Collider2D hitbox;
	Collider2D depositBox;
	Collider2D stealBox;

	Transform itemHold;
	Throw throwABL;

	/// <summary>
	/// Body, head and arm renderers, whose colour is reset when a stun ends.
	/// </summary>
	SpriteRenderer[] bodyPartSprites = new SpriteRenderer[3];
	Animator aButtonAnim;

	TutorialArrowManager tutArrowManager;

	/// <summary>
	/// The item parented under this player, or null; rebuilt from the children every Update.
	/// </summary>
	ItemPrefab currentItem = null;
	bool canSteal = false;

	/// <summary>
	/// Set when this player exits a ritual base trigger and cleared on entering any trigger; a bomb
	/// picked up while this is false has its BombOnBase flag cleared shortly afterwards.
	/// </summary>
	public bool leavingBase = false;

	bool oneOfEach = false;

	[SerializeField] private bool pickUpWithButton;
	[SerializeField] private bool enableItemDrop;
	/// <summary>
	/// Item the grab check ignores; cleared 0.25 s after that item leaves this player's triggers.
	/// </summary>
	ItemPrefab droppedItem = null;

	bool inTutorial;

	/// <summary>
	/// A button state from the last Update, compared with the current one in AttemptSteal to detect
	/// a new press.
	/// </summary>
	ButtonState previousState;

	void Start()
	{
		// Relies on the order of the two Collider2D components on this object: the first is the
		// grab area, the second the hitbox. The Deposit, StealBox, ItemHold, Alerts/XAlert, Body,
		// Head and Arm children must exist.
		grabCollider = GetComponents<Collider2D>()[0];
		hitbox = GetComponents<Collider2D>()[1];
		depositBox = transform.FindChild("Deposit").GetComponent<Collider2D>();
		stealBox = transform.FindChild("StealBox").GetComponent<Collider2D>();

		itemHold = this.transform.Find("ItemHold");

		id = this.GetComponent<PentagrabPlayer>().PlayerID;
		holdingItem = false;

		GameObject alerts = transform.Find("Alerts").gameObject;
		Material xMat = alerts.transform.Find("XAlert").GetComponent<SpriteRenderer>().material;
		SpriteSwapper xAlertSwapper = alerts.transform.Find("XAlert").GetComponent<SpriteSwapper>();
		// Throw needs the player id, so it is built only after id is read above.
		throwABL = new Throw(id, this.transform, throwAud, xMat, xAlertSwapper);

		bodyPartSprites[0] = this.transform.Find("Body").GetComponent<SpriteRenderer>();
		bodyPartSprites[1] = this.transform.Find("Head").GetComponent<SpriteRenderer>();
		bodyPartSprites[2] = this.transform.Find("Arm").GetComponent<SpriteRenderer>();

		tutArrowManager = FindObjectOfType<TutorialArrowManager>();
		StartAnimation();

		inTutorial = Application.loadedLevelName.Contains("tutorial");
	}

	void Update()
	{
		// Any ItemPrefab under this player means it is holding something; this overrides whatever
		// HoldingItem was set to elsewhere since the last frame.
		if(GetComponentsInChildren<ItemPrefab>().Length == 0)
		{
			holdingItem = false;
			currentItem = null;
		}
		else if (GetComponentsInChildren<ItemPrefab>().Length > 0)
		{
			holdingItem = true;
			currentItem = GetComponentInChildren<ItemPrefab>();
		}

		// Throwing input only runs while the Throwing skill check passes, with the tutorial flag
		// passed along.
		if (id.Skills.Check(id.Skills.Throwing, inTutorial))
		{
			throwABL.Update();
		}

		UpdateAnimation();

		// canSteal comes from this step's trigger callbacks, so the wider light shows only while a
		// stealable player is in reach.
		if (canSteal)
		{
			GetComponentInChildren<Light>().range = 6.0f;
		}
		else
		{
			GetComponentInChildren<Light>().range = 3.0f;
		}

		// Recorded last so the next frame's AttemptSteal sees this frame's state as the previous
		// one.
		previousState = id.GpState.Buttons.A;
		id.PreviousGpState = id.GpState;
	}

	void FixedUpdate()
	{
		// Physics trigger callbacks follow FixedUpdate, so clearing here keeps canSteal true only
		// while CollisionWithPlayers keeps finding a target in each step.
		canSteal = false;
	}

	/// <summary>
	/// Keeps the dropped item ungrabbable for a quarter second after it leaves, then allows it
	/// again.
	/// </summary>
	IEnumerator ReactivateItem()
	{
		yield return new WaitForSeconds(0.25f);
		droppedItem = null;
	}
	
	void OnTriggerStay2D(Collider2D collider)
	{
		CollisionWithPlayers(collider);
		CollisionWithItems(collider);
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.gameObject.GetComponent<RitualBase>() != null)
		{
			// Delivery only counts when the base touches the deposit box itself; the deposit
			// object is disabled while the base processes the item and re-enabled afterwards.
			if (collider.IsTouching(depositBox))
			{
				depositBox.gameObject.SetActive(false);
				CollisionWithBases(collider);
				depositBox.gameObject.SetActive(true);
			}
		}

		// Entering any trigger, not only a base, clears leavingBase.
		leavingBase = false;
	}

	void OnTriggerExit2D(Collider2D collider)
	{
		if (collider.GetComponent<ItemPrefab>() != null)
		{
			if (collider.GetComponent<ItemPrefab>() == droppedItem)
			{
				StartCoroutine(ReactivateItem());
			}
		}

		if (collider.GetComponent<RitualBase>() != null)
		{
			leavingBase = true;
		}
	}

	void CollisionWithItems(Collider2D collider)
	{
		if (collider.gameObject.GetComponent<ItemPrefab>() != null)
		{
			ItemPrefab itemPrefab = collider.gameObject.GetComponent<ItemPrefab>();
			ItemState instanceState = itemPrefab.Item.State;

			// Stunned players ignore every item.
			if (id.State != PlayerState.Stunned)
				switch (instanceState)
				{
					case ItemState.Stationary:
						if (collider.IsTouching(grabCollider) && itemPrefab != droppedItem)
						{
							// Keyboard checks the steal key as held (GetKey) and controller checks
							// A as currently pressed, so holding the button picks up whatever is
							// touched next; without pickUpWithButton, touching is enough.
							if (pickUpWithButton)
							{
								if (id.ControlType == ControlType.Keyboard)
								{
									if (Input.GetKey(id.ActionKeys[ButtonIndices.Steal]))
									{
										PickupItem(collider, itemPrefab);
									}
								}
								else if (id.ControlType == ControlType.Controller)
								{
									if (id.GpState.Buttons.A == ButtonState.Pressed)
										PickupItem(collider, itemPrefab);
								}
							}
							else
							{
								PickupItem(collider, itemPrefab);
							}

						}
						break;
					case ItemState.Carried:
						if (holdingItem == false)
						{

						}
						break;
					case ItemState.Tossed:
						// Any tossed item other than the one referenced by this player's Throw
						// stuns, so a player is not hit by its own throw.
						if (itemPrefab != throwABL.ItemPrefab)
						{
							FMODUnity.RuntimeManager.PlayOneShot(stunnedAud, this.transform.position);
							StartCoroutine(StunPlayer(0.75f, itemPrefab));
						}

						break;
				}
		}
	}

	/// <summary>
	/// Stuns for threshold seconds (0.75 from the caller). The held item is dropped by unparenting;
	/// ItemPrefab.Update then marks it Stationary and this player's Update clears holdingItem. The
	/// hitting item's flight velocity becomes the knockback.
	/// </summary>
	IEnumerator StunPlayer(float threshold, ItemPrefab itemPrefab)
	{
		ControllerRumble.Rumble(id.Number, 1.0f, 1.0f, 0.5f);

		if (GetComponentInChildren<ItemPrefab>() != null)
		{
			GetComponentInChildren<ItemPrefab>().transform.parent = null;
		}

		id.State = PlayerState.Stunned;
		GetComponent<Movement>().KnockbackVelocity = itemPrefab.Velocity;
		// A non-bomb projectile is removed and a fresh stationary item is requested for its zone;
		// Destroy takes effect at frame end, so SpawnZone is still readable. A bomb is only halted
		// and stays in play.
		if (itemPrefab.Item.Type != ItemType.Bomb)
		{
			Destroy(itemPrefab.gameObject);
			ItemUtils.InitialiseItemAlgorithm(itemPrefab.SpawnZone, ItemState.Stationary);
		}
		else
		{
			itemPrefab.StopItem();
		}

		yield return new WaitForSeconds(threshold);

		id.State = PlayerState.Normal;
		for (int i = 0; i < bodyPartSprites.Length; i++)
		{
			bodyPartSprites[i].color = new Color(255.0f, 255.0f, 255.0f);
		}
	}

	void CollisionWithBases(Collider2D collider)
	{
		if (GetComponentInChildren<ItemPrefab>() != null)
		{
			RitualBase ritualBase = collider.gameObject.GetComponent<RitualBase>();
			ItemPrefab carriedItem = GetComponentInChildren<ItemPrefab>();
			// Only an item still in the Carried state is offered, and the base decides the
			// outcome. NULL means refused and the player keeps it. Bomb leaves the object alone;
			// Snitch destroys it without respawning. Any other result destroys and respawns it,
			// and Sacrifice.OwnScore also completes this player's arrow tutorial.
			if (carriedItem.Item.State == ItemState.Carried)
            {
                bool ability = id.Skills.Check(id.Skills.Sabotaging, inTutorial);
                Sacrifice sacrifice = ritualBase.ReceiveItem(carriedItem, id, ability);
                TutorialLobbyEvents lobbyEvents = FindObjectOfType<GameState>().LobbyEvents;
                if (lobbyEvents != null && (sacrifice == Sacrifice.OwnScore && !lobbyEvents.AllScored ||
                    sacrifice == Sacrifice.Sabotage && lobbyEvents.AllScored && ritualBase.PlayerID != id))
                {
                    lobbyEvents.UpdateTutorialProgress(id.Number);
                }
                if (sacrifice != Sacrifice.NULL)
                {
                    holdingItem = false;
                    if (sacrifice != Sacrifice.Bomb)
                    {
                        Destroy(carriedItem.gameObject);
                        if (sacrifice != Sacrifice.Snitch)
                        {
                            ItemUtils.InitialiseItemAlgorithm(carriedItem.SpawnZone, ItemState.Stationary);
                            if (sacrifice == Sacrifice.OwnScore)
                            {
                                if (tutArrowManager != null)
                                {
                                    tutArrowManager.CompleteArrowTutorial(id.Number);
                                }
                            }
                        }
                    }
                }
			}
		}
    }

	void CollisionWithPlayers(Collider2D collider)
	{
		// The collider's parent is taken to be the other player. A bomb holder tries to swap and a
		// holder of any other item does nothing. An empty-handed player lights the prompt and
		// tries to steal whatever the other carries.
		if (collider.IsTouching(stealBox) && collider.gameObject.layer == LayerMask.NameToLayer("Steal"))
		{
			if (currentItem != null)
			{
				if (currentItem.Item.Type == ItemType.Bomb)
				{
					SwapItem(collider);
				}
			}
			else if (collider.transform.parent.GetComponentInChildren<ItemPrefab>() != null)
			{
				canSteal = true;
				ItemPrefab item = collider.transform.parent.GetComponentInChildren<ItemPrefab>();
				StealItem(collider, item);	
			}
		}
	}

	void PickupItem(Collider2D collider, ItemPrefab itemPrefab)
	{
		// Refused if anything is already carried. A bomb needs EnablePickUp; if it sits on a base
		// and the player has not just left one, its BombOnBase flag is cleared 0.35 s later.
		if (holdingItem == false && currentItem == null)
		{
			if (itemPrefab.Item.Type == ItemType.Bomb)
			{
				Bomb bomb = itemPrefab.gameObject.GetComponent<Bomb>();
				if (!itemPrefab.GetComponent<Bomb>().EnablePickUp)
				{
					return;
				}

				if (bomb.BombOnBase == true && leavingBase == false)
				{
					StartCoroutine(PickUpBomb(bomb));
				}
			}

            // The zone is marked unoccupied, so once this item lies loose again ItemPrefab.Update
            // starts its despawn countdown. Reparenting is what makes this player's Update count
            // it as held.
            itemPrefab.Item.State = ItemState.Carried;
            if (itemPrefab.SpawnZone != null)
                itemPrefab.SpawnZone.Occupied = false;
            collider.gameObject.transform.parent = transform;

            GrabItem(collider.GetComponent<ItemPrefab>(), false);
            if (tutArrowManager != null && itemPrefab.NeededByArrow == id.Number)
                tutArrowManager.TutorialArrowPhase[id.Number] = 1;
            FMODUnity.RuntimeManager.PlayOneShot(itemPrefab.PickupAud, this.transform.position);
		}
	}

	IEnumerator PickUpBomb(Bomb bomb)
	{
		yield return new WaitForSeconds(0.35f);
		bomb.BombOnBase = false;
	}

	/// <summary>
	/// Only an empty-handed player whose Stealing skill check passes can steal. The victim's
	/// HoldingItem is cleared at once and its controller rumbles.
	/// </summary>
	void StealItem(Collider2D collider, ItemPrefab itemPrefab)
	{
		if (holdingItem == false && id.Skills.Check(id.Skills.Stealing, inTutorial))
		{
			bool stealing = AttemptSteal();
			if (stealing == true)
			{
				ItemHandling otherIH = collider.gameObject.transform.parent.GetComponent<ItemHandling>();
				otherIH.HoldingItem = false;
				itemPrefab.transform.parent = this.transform;
                ControllerRumble.Rumble(otherIH.id.Number, 0.7f, 0.7f, 0.5f);
				GrabItem(itemPrefab, true);
				FMODUnity.RuntimeManager.PlayOneShot(stealAud, this.transform.position);
			}
		}
	}

	/// <summary>
	/// currentItem is the bomb here. If the other player holds something, the two items trade
	/// parents and both snap to their new hold points; otherwise the bomb is just handed over.
	/// </summary>
	void SwapItem(Collider2D collider)
	{
		bool stealing = AttemptSteal();
		if (stealing == true)
		{
			ItemPrefab otherItem = collider.transform.parent.GetComponentInChildren<ItemPrefab>();
			ItemHandling otherIH = collider.gameObject.transform.parent.GetComponent<ItemHandling>();

			if (otherItem != null)
			{
				otherItem.transform.parent = this.transform;
				currentItem.transform.parent = otherIH.transform;
                GrabItem(otherItem, true);
				otherIH.GrabItem(currentItem, true);
			}
			else
			{
				currentItem.transform.parent = otherIH.transform;
				holdingItem = false;
			}
		}
	}

	/// <summary>
	/// With stealWithDash, being in the Dashing state is enough, so it succeeds every physics step
	/// of a dash. Otherwise keyboard uses GetKeyDown, and the controller needs A Pressed now and
	/// Released at the last Update, so holding A cannot steal repeatedly.
	/// </summary>
	bool AttemptSteal()
	{
		bool stealing = false;
		if (stealWithDash)
		{
			stealing = (id.State == PlayerState.Dashing);
		}
		else
		{
			if (id.ControlType == ControlType.Keyboard)
				stealing = Input.GetKeyDown(id.ActionKeys[ButtonIndices.Steal]);
			else
				stealing = id.GpState.Buttons.A == ButtonState.Pressed && previousState == ButtonState.Released;
		}

		return stealing;
	}

	/// <summary>
	/// Snaps the item to this player's hold point, marks the player as holding and starts the
	/// item's pickup pop; a swap also calls it on the other player.
	/// </summary>
	public void GrabItem(ItemPrefab itemPrefab, bool stealing)
	{
		itemPrefab.transform.position = itemHold.position;
		holdingItem = true;
		itemPrefab.ItemPickedUp();
	}
	
	/// <summary>
	/// The A-button prompt is optional; without an AAlert child, UpdateAnimation does nothing.
	/// </summary>
	void StartAnimation()
	{
		if (transform.Find("AAlert") != null)
		{
			aButtonAnim = transform.Find("AAlert").gameObject.GetComponent<Animator>();
		}
	}

	void UpdateAnimation()
	{
		if (aButtonAnim != null)
		{
			if (canSteal == true)
			{
				aButtonAnim.SetBool("Active", true);
			}
			else
			{
				aButtonAnim.SetBool("Active", false);
			}
		}
	}

	/// <summary>
	/// Written by other players when they steal; Update overwrites it from the children each frame.
	/// </summary>
	public bool HoldingItem
	{
		get { return holdingItem; }
		set { holdingItem = value; }
	}
}
