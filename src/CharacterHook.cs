/*
 * Lets a character throw a hook. Pressing the Ability3 button puts the character into the Ability4
 * movement state, unless the ability is blocked or one of the Ability1–3 states is active.
 * HookApplyEffect is public and is not called from this class. It spawns the hook prefab as a
 * child at the anchor, mirrored when facing left, and registers this ability as the owner of the
 * hook's hotpoint. It also starts a timer that ends the ability after AbilityCastTime.
 * hookedSomething drives the retract animator bool while in Ability4 and is cleared when the hook
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	public class CharacterHook : CharacterAbility 
    {
        public GameObject HookPrefab;
        public float AbilityCastTime;
        public List<GameObject> Effects;
        public bool hookedSomething = false;
        public GameObject HookAnchor;

        protected override void Initialization()
		{
            base.Initialization();
		}

        public override void ProcessAbility()
        {
            base.ProcessAbility();
        }

        /// <summary>
        /// Called at the beginning of HandleInput.
        /// Checks for input and triggers methods based on what's been pressed, and the button's state
        /// </summary>
        protected override void HandleInput()
		{
			if (_inputManager.Ability3Button.State.CurrentState == MMInput.ButtonStates.ButtonDown)
			{
                Hook();
            }
        }

		/// <summary>
		/// Determines if the Character can use the ability, and if so, activates it
		/// </summary>
		public virtual void Hook()
		{
			// Ability4 is not in this list, so a press while already hooking calls ChangeState
			// into the same state again.
			if (!AbilityPermitted ||!IsOurStateOkay() || (_movement.CurrentState == CharacterStates.MovementStates.Ability1) || (_movement.CurrentState == CharacterStates.MovementStates.Ability2) || (_movement.CurrentState == CharacterStates.MovementStates.Ability3))
			{
				return;
			}

            _movement.ChangeState(CharacterStates.MovementStates.Ability4);
        }

        public void HookApplyEffect()
        {
            GameObject g = Instantiate(HookPrefab);
            g.transform.SetParent(transform, false);
            // This copies the anchor's localPosition, so the spawn point lines up with the anchor
            // only when the anchor is a direct child of this transform.
            g.transform.localPosition = HookAnchor.transform.localPosition;
            if (!_character.IsFacingRight)
            {
                // A scale of -1 on x mirrors the whole spawned hook, children included, so it
                // points left.
                g.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            // The prefab must have a HookHotpoint somewhere under it, or this access on a null
            // result throws.
            g.GetComponentInChildren<HookHotpoint>().Owner = this;
            PlayAbilityStartSfx();
            // The cast timer ends the ability AbilityCastTime seconds after the effect is applied,
            // not after the button press.
            StartCoroutine(AbilityCasting());
            SetParticleEffects();
        }

        IEnumerator AbilityCasting()
        {
            yield return new WaitForSeconds(AbilityCastTime);
            EndHook();
        }


        public virtual void EndHook()
        {
            base.EndAbility();
            // Clearing the flag here means the next hook starts without the retract animation.
            hookedSomething = false;
        }

        public virtual void SetParticleEffects()
        {
            if (Effects != null)
            {
                foreach (GameObject e in Effects)
                {
                    GameObject g = Instantiate(e);
                    // Parenting with worldPositionStays false makes the prefab's own position act
                    // as an offset from the Character's transform.
                    g.transform.SetParent(GetComponentInParent<Character>().gameObject.transform, false);
                    int facingRight = 1;
                    if (!GetComponentInParent<Character>().IsFacingRight)
                    {
                        facingRight = -1;
                    }
                    // This adds a world-space shift of one unit toward the facing side and one
                    // unit down. For example, when facing left, an effect at the character's
                    // position ends up at (-1, -1) from it.
                    g.transform.position = g.transform.position + new Vector3(facingRight, -1f, 0);
                }
            }
        }

        /// <summary>
        /// Adds required animator parameters to the animator parameters list if they exist
        /// </summary>
        protected override void InitializeAnimatorParameters()
		{
			RegisterAnimatorParameter ("Hook", AnimatorControllerParameterType.Bool);
			RegisterAnimatorParameter ("HookRetract", AnimatorControllerParameterType.Bool);
		}

		/// <summary>
		/// At the end of every cycle, we update the character's animator
		/// </summary>
		public override void UpdateAnimator()
		{
			MMAnimator.UpdateAnimatorBool(_animator,"Hook", (_movement.CurrentState == CharacterStates.MovementStates.Ability4),_character._animatorParameters);
			// HookRetract is true only while in Ability4 and after hookedSomething has been set,
			// so it turns off as soon as the state changes.
			MMAnimator.UpdateAnimatorBool(_animator,"HookRetract", (_movement.CurrentState == CharacterStates.MovementStates.Ability4) && hookedSomething, _character._animatorParameters);
        }
	}
}
