/*
 * Base type for abilities with a cooldown, meant to be updated each frame by its owner. Update
 * reads input through the subclass: it calls Use when the ability is ready and AlternativeUse when
 * it is cooling down. It clears the cooldown once cooldown seconds have passed since useTime, then
 * updates an optional shader fill and an optional ready indicator sprite. Subclasses set
 * onCooldown and useTime when an activation actually finishes.
 */
using UnityEngine;
using XInputDotNetPure;

namespace EvbeNia.Abilities
{
    public abstract class Ability
    {
        protected KeyCode abilityKey;
        protected ButtonState abilityButton;
        protected PlayerID playerID;
        protected string altAbilityKey;
        protected float cooldown;
        protected bool onCooldown;
        protected float useTime;
        protected GameObject cooldownDisplay;
        protected float range;
        protected float speed;
        protected Vector3 target;
        protected Transform playerTransform;
        protected string abilitySoundDir;
        protected Material cooldownShader;
        protected SpriteSwapper cooldownAlert;

        protected abstract void CooldownRumble();
        protected abstract bool CheckInput();
        protected abstract void Use();
        protected abstract void AlternativeUse();

        public void Update()
        {
            // Input is read once, so Use and AlternativeUse never both run in one frame.
            bool inputPressed = CheckInput();

            if (inputPressed && !onCooldown)
            {
                Use();
            }
            else if (inputPressed)
            {
                AlternativeUse();
            }

            // Resetting useTime to 0 keeps this check true afterwards, as long as Time.time is at
            // least cooldown.
            if (Time.time >= useTime + cooldown)
            {
                useTime = 0;
                onCooldown = false;
            }

            if (cooldownShader != null && onCooldown)
            {
                // The cutoff starts at 0.95 and falls linearly to -0.05 when the cooldown ends.
                // For example, with a cooldown of 2 seconds and 1 second elapsed, it is 0.45.
                cooldownShader.SetFloat("_Cutoff", -(Time.time - useTime) / cooldown + 0.95f);
            }

            if (cooldownAlert != null)
            {
                if (onCooldown)
                {
                    // Sprite 0 is shown while cooling down and sprite 1 when the ability is ready.
                    cooldownAlert.SetSprite(0);
                }
                else
                {
                    cooldownAlert.SetSprite(1);
                }
            }
        }

        public KeyCode AbilityKey { get => abilityKey; set => abilityKey = value; }
        public float Cooldown { get => cooldown; set => cooldown = value; }
        public bool OnCooldown { get => onCooldown; set => onCooldown = value; }
        public float Range { get => range; set => range = value; }
        public float Speed { get => speed; set => speed = value; }
        public Vector3 Target { get => target; set => target = value; }
    }
}
