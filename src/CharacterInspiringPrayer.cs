/*
 * Implements a buff ability bound to the Ability1 button. The press path checks unlock slot 0,
 * permission, state, available conviction and cooldown. If all pass, it stops any attack, spends
 * the conviction and enters Ability1. ApplyInspiringPrayer and EndInspiringPrayer are public and
 * are not called from this class; they apply the effect and return the character to Idle. The
 * cooldown is set when the effect is applied and counts down each input cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	public class CharacterInspiringPrayer : CharacterAbility 
    {
        public float ConvictionCost;
        public float AbilityCastTime;
        public float AbilityCooldown;
        /// <summary>
        /// This holds the remaining seconds before the ability can be used again; any value above
        /// zero blocks InspiringPrayer.
        /// </summary>
        public float CooldownLeft;

        public float DamageBuff = 1.5f;
        public float DamageBuffDuration = 10f;
        public string BuffText = "+50% DMG";

        public List<GameObject> Effects;

        public override string HelpBoxText()
        {
            return "CONVICTION ABILITY - Inspiring Prayer, generic Battle Cleric ability";
        }
        /// <summary>
        /// Called at the beginning of HandleInput.
        /// Checks for input and triggers methods based on what's been pressed, and the button's state
        /// </summary>
        protected override void HandleInput()
		{
			if (_inputManager.Ability1Button.State.CurrentState == MMInput.ButtonStates.ButtonDown)
			{
                InspiringPrayer();
            }

            // The countdown subtracts frame time and may dip slightly below zero, which the > 0
            // checks treat as ready. For example, a 5-second cooldown at 0.02 s per frame clears
            // after about 250 frames.
            if(CooldownLeft > 0)
            {
                CooldownLeft -= Time.deltaTime;
            }
        }

		/// <summary>
		/// Determines if the Character can use the ability, and if so, activates it
		/// </summary>
		protected virtual void InspiringPrayer()
		{
            // Index 0 of the global unlock list gates this ability before any other check runs.
            if (!GlobalLevelList.Instance.AbilityUnlocked[0])
            {
                return;
            }
            if (!AbilityPermitted ||!IsOurStateOkay() || (_movement.CurrentState == CharacterStates.MovementStates.Ability1) || (_movement.CurrentState == CharacterStates.MovementStates.Ability2) || (_movement.CurrentState == CharacterStates.MovementStates.Ability3) || !_chsw.CheckConviction(ConvictionCost) || CooldownLeft > 0)
			{
				return;
			}

            StopAttack();
            // Conviction is spent at the press, while the cooldown starts only in
            // ApplyInspiringPrayer.
            _chsw.SpendConviction(ConvictionCost);
			_movement.ChangeState(CharacterStates.MovementStates.Ability1);
            
        }

        public void ApplyInspiringPrayer()
        {
            CooldownLeft = AbilityCooldown;
            PlayAbilityStartSfx();
            SetParticleEffects();
            // The shown percentage comes from the abilities skill level, not from DamageBuff or
            // BuffText. At level 2 it reads "+60% DMG".
            GUIManager.Instance.FloatingText("+" + (50 + 5 * GlobalLevelList.Instance.skills["abilities"]) + "% DMG", _character.transform);
            // The buff coroutine runs on this component, so deactivating its GameObject stops it
            // early.
            StartCoroutine(_chsw.BuffWeaponDamage(DamageBuff, DamageBuffDuration));
        }
        public void EndInspiringPrayer()
        {
            // This returns to Idle unconditionally, unlike the other abilities, which first check
            // for a Hit state.
            _movement.ChangeState(CharacterStates.MovementStates.Idle);
        }

        public virtual void SetParticleEffects()
        {
            if (Effects != null)
            {
                foreach (GameObject e in Effects)
                {
                    GameObject g = Instantiate(e);
                    g.transform.SetParent(GetComponentInParent<Character>().gameObject.transform, false);
                    int facingRight = 1;
                    if (!GetComponentInParent<Character>().IsFacingRight)
                    {
                        facingRight = -1;
                    }
                    // Effects are shifted one unit toward the facing side and one unit up.
                    g.transform.position = g.transform.position + new Vector3(facingRight, 1f, 0);
                }
            }
        }

        /// <summary>
        /// Adds required animator parameters to the animator parameters list if they exist
        /// </summary>
        protected override void InitializeAnimatorParameters()
		{
			RegisterAnimatorParameter ("InspiringPrayer", AnimatorControllerParameterType.Bool);
		}

		/// <summary>
		/// At the end of every cycle, we update the character's animator
		/// </summary>
		public override void UpdateAnimator()
		{
			// The animator bool follows the Ability1 state alone, so it also turns on for any
			// other ability that uses Ability1.
			MMAnimator.UpdateAnimatorBool(_animator,"InspiringPrayer", (_movement.CurrentState == CharacterStates.MovementStates.Ability1),_character._animatorParameters);
        }
	}
}
