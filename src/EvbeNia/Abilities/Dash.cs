/*
 * A dash that snaps the player toward a point range units away along the movement input. Update on
 * the base class calls Use, which picks the target, sets the dashing flag and plays a sound.
 * FixedUpdate then moves the transform toward that target at speed. When it arrives, it ends the
 * dash and starts the cooldown there, not at activation.
 */
using XInputDotNetPure;
using UnityEngine;
using EvbeNia.Abilities;
using EvbeNia;

namespace EvbeNia.Abilities
{ 
    public class Dash : Ability
    {
        bool dashing;

        Vector2 playerInput;

        public Dash(PlayerID _id, Transform _playerTransform, string _abilitySoundDir, Material _cooldownShader, SpriteSwapper _cooldownAlert)
        {
            playerID = _id;
            // Only keyboard and mouse players get a key; gamepad players are read from the B
            // button in CheckInput.
            if (playerID.ControlType == ControlType.Keyboard)
            {
                abilityKey = _id.ActionKeys[ButtonIndices.Dash];
            }
            altAbilityKey = _id.GetLTrigger;
            // A dash covers 4.5 units at 24 units per second, which takes about 0.19 seconds, and
            // a 2 second cooldown follows arrival.
            cooldown = 2.0f;
            range = 4.5f;
            speed = 24.0f;
            playerTransform = _playerTransform;
            abilitySoundDir = _abilitySoundDir;
            cooldownShader = _cooldownShader;
            cooldownAlert = _cooldownAlert;
        }

        protected override void Use()
        {
            // Ignored while the player's state is Stunned or Dashing. With no movement input there
            // is no direction, so nothing happens.
            if (playerTransform.GetComponent<PentagrabPlayer>().PlayerID.State != PlayerState.Stunned &&
                playerTransform.GetComponent<PentagrabPlayer>().PlayerID.State != PlayerState.Dashing)
            {
                if (playerID.MovementAxes.magnitude != 0)
                {
                    //Calculating the target to dash to
                    target = Targetting.CalculateTarget(range, playerTransform.position, playerID.MovementAxes);                 
                    dashing = true;
                    FMODUnity.RuntimeManager.PlayOneShot(abilitySoundDir, playerTransform.position);
                }
            }
        }

        protected override bool CheckInput()
        {
            bool returnVal;
            if (playerID.ControlType == ControlType.Keyboard)
            {
                // The keyboard triggers only on the frame the key goes down, while the gamepad
                // reports true every frame B is held.
                returnVal = Input.GetKeyDown(playerID.ActionKeys[ButtonIndices.Dash]);
            }
            else
            {
                returnVal = playerID.GpState.Buttons.B == ButtonState.Pressed;
            }
            return returnVal;
        }

        protected override void CooldownRumble()
        {
            ControllerRumble.Rumble(playerID.Number, 0, 1, 0.5f);
        }

        protected override void AlternativeUse()
        {
        }

        public void FixedUpdate()
        {
            //Moving the player towards the target location
            playerTransform.position = Vector3.MoveTowards(playerTransform.position, target, speed * Time.deltaTime);

            // Arrival is checked in X and Y only, within 0.1 units. The cooldown clock starts
            // here, at arrival.
            if ((new Vector2(target.x - playerTransform.position.x, target.y - playerTransform.position.y)).magnitude < 0.1f)
            {
                dashing = false;
                useTime = Time.time;
                onCooldown = true;
            }
        }
        public bool Dashing { get => dashing; set => dashing = value; }
    }
}
