/*
 * Throws the item a player is carrying. When the throw input fires, Use picks a point up to range
 * units away, which Targetting clamps to the arena, gives it to the held ItemPrefab, marks the
 * item Tossed and starts the cooldown. The aim follows the movement input, or the side the player
 * faces when there is none. The held item is found as a child of the player transform, so an item
 * counts as carried only while it is parented under the player.
 */
using UnityEngine;

namespace EvbeNia.Abilities
{
    public class Throw : Ability
    {
        private ItemPrefab itemPrefab;

        public Throw(PlayerID _id, Transform _playerTransform, string _abilitySoundDir, Material _cooldownShader, SpriteSwapper _cooldownAlert) : base()
        {
            playerID = _id;
            // Only keyboard players get a throw key; gamepad players are read through GpState in
            // CheckInput.
            if (playerID.ControlType == ControlType.Keyboard)
            {
                abilityKey = _id.ActionKeys[ButtonIndices.Throw];
            }
            altAbilityKey = _id.GetRTrigger;
            cooldown = 2.5f;
            range = 9f;
            speed = 16f;
            playerTransform = _playerTransform;
            abilitySoundDir = _abilitySoundDir;
            cooldownShader = _cooldownShader;
            cooldownAlert = _cooldownAlert;
        }

        protected override void Use()
        {
            if (playerTransform.GetComponentInChildren<ItemPrefab>() != null)
            {
				itemPrefab = playerTransform.GetComponentInChildren<ItemPrefab>();
				// Snitch items are never thrown, and the cooldown does not start for them.
				if (itemPrefab.Item.Type != ItemType.Snitch) {

					
					itemPrefab.RotationDir = Mathf.Sign(playerTransform.localScale.x);
					
					if (playerID.MovementAxes.magnitude == 0f)
					{
						
						// With no input, the direction is the negated x of the normalized scale
						// along transform.right; e.g. scale (1,1,1) gives about -0.577, which
						// CalculateTarget normalizes to a target 9 units to the left.
						Vector3 playerDir = playerTransform.localScale.normalized;
						float playerDirX = -playerDir.x;
						target = Targetting.CalculateTarget(range, playerTransform.position, playerTransform.right * playerDirX);
					}
					else
					{
						target = Targetting.CalculateTarget(range, playerTransform.position, playerID.MovementAxes);
					}

					ThrowItem();
					onCooldown = true;
					useTime = Time.time;
				}
            }
        }

        protected override void AlternativeUse()
        {
            // Drops the carried item where it is by unparenting it, without giving it a toss
            // target or the Tossed state.
            if (playerID.PreviousGpState.Buttons.X == XInputDotNetPure.ButtonState.Released && playerTransform.GetComponentInChildren<ItemPrefab>() != null)
            {
                playerTransform.GetComponentInChildren<ItemPrefab>().transform.parent = null;
            }
        }

        protected override bool CheckInput()
        {
            bool input;

            if (playerID.ControlType == ControlType.Keyboard)
            {
                input = Input.GetKeyDown(playerID.ActionKeys[ButtonIndices.Throw]);
            }
            else
            {
                // True on every frame X is held, whereas GetKeyDown is true only on the frame the
                // key goes down.
                input = playerID.GpState.Buttons.X == XInputDotNetPure.ButtonState.Pressed;
            }

            return input;
        }

        protected override void CooldownRumble()
        {
            ControllerRumble.Rumble(playerID.Number, 1f, 0f, 0.75f);
        }

        private void ThrowItem()
        {
            Item _item = itemPrefab.Item;
            itemPrefab.TossTarget = target;
            _item.State = ItemState.Tossed;
            // Unparenting frees the item from the player's transform so it no longer moves with
            // the player.
            itemPrefab.transform.parent = null;
            FMODUnity.RuntimeManager.PlayOneShot(abilitySoundDir, playerTransform.position);
            itemPrefab.ThrowTrailoffEvent.start();
        }

        public ItemPrefab ItemPrefab
        {
            get
            {
                return itemPrefab;
            }

            set
            {
                itemPrefab = value;
            }
        }
    }
}
