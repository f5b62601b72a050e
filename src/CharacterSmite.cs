/*
 * Implements a delayed area strike bound to the Ability5 button and the Ability5 movement state.
 * Initialization builds a disabled child trigger box. A valid press, which needs unlock slot 3,
 * conviction, no cooldown and no other ability state, spends conviction and enters Ability5. The
 * public SmiteApplyEffect enables the box, starts the cooldown and starts a timer that ends the
 * strike after AbilityCastTime. Each target entering the box is hit after half of InitialDelay,
 * with damage scaled by the abilities skill level. ProcessAbility switches the box off whenever
 * the state leaves Ability5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	public class CharacterSmite : CharacterAbility 
    {
        public float ConvictionCost;
        public float AbilityCastTime;
        public float AbilityCooldown;
        public float CooldownLeft;

        public List<GameObject> Effects;
        public List<GameObject> EffectsOnEnemy;

        public LayerMask TargetLayerMask;

        [Header("Timing")]
        public float InitialDelay;
        [Header("Effect Area")]
        public Vector2 AreaSize = new Vector2(1, 1);
        public Vector2 AreaOffset = new Vector2(1, 0);
        public float ActiveDuration = 1f;
        protected Collider2D _damageArea;

        /// <summary>
        /// This is the base damage before the per-level bonus applied in DelayEffect.
        /// </summary>
        public float Damage = 50f;

        public override string HelpBoxText()
        {
            return "CONVICTION ABILITY - Smite (For Hammer weapon)";
        }
        protected override void Initialization()
		{
            base.Initialization();
            // The area exists from startup but stays disabled until SmiteApplyEffect.
            CreateDamageArea();
			DisableDamageArea();
		}
        protected virtual void CreateDamageArea()
        {
            GameObject newGameObject = new GameObject();
            newGameObject.name = this.name + "SmiteDamageArea";
            newGameObject.transform.position = this.transform.position;
            newGameObject.transform.rotation = this.transform.rotation;
            // The child is positioned on this transform before parenting, so it sits at local zero
            // and the collider offset places the box.
            newGameObject.transform.SetParent(this.transform);
            BoxCollider2D collider = newGameObject.AddComponent<BoxCollider2D>();
            collider.offset = AreaOffset;
            collider.size = AreaSize;
            _damageArea = collider;
            _damageArea.isTrigger = true;           
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            // If the state leaves Ability5 before the timer ends, the area is shut off here on the
            // next cycle.
            if ((_damageArea.isActiveAndEnabled) && (_movement.CurrentState != CharacterStates.MovementStates.Ability5))
            {
                DisableDamageArea();
            }
            if (_movement.CurrentState == CharacterStates.MovementStates.Ability5)
            {
                Jiggle();
            }
        }

        /// <summary>
        /// Called at the beginning of HandleInput.
        /// Checks for input and triggers methods based on what's been pressed, and the button's state
        /// </summary>
        protected override void HandleInput()
		{
			if (_inputManager.Ability5Button.State.CurrentState == MMInput.ButtonStates.ButtonDown)
			{
                Smite();
            }
            // The cooldown ticks down by frame time; values at or below zero let Smite run.
            if (CooldownLeft > 0)
            {
                CooldownLeft -= Time.deltaTime;
            }
        }

		/// <summary>
		/// Determines if the Character can use the ability, and if so, activates it
		/// </summary>
		protected virtual void Smite()
		{
            if (!GlobalLevelList.Instance.AbilityUnlocked[3])
            {
                return;
            }
            // Ability5 itself is excluded too, so a press mid-smite spends nothing.
            if (!AbilityPermitted ||!IsOurStateOkay() || (_movement.CurrentState == CharacterStates.MovementStates.Ability1) || (_movement.CurrentState == CharacterStates.MovementStates.Ability2) || (_movement.CurrentState == CharacterStates.MovementStates.Ability3) || (_movement.CurrentState == CharacterStates.MovementStates.Ability5) || !_chsw.CheckConviction(ConvictionCost) || CooldownLeft > 0)
			{
				return;
			}

            StopAttack();
            // Conviction is taken at the press, while the cooldown begins only when the effect is
            // applied.
            _chsw.SpendConviction(ConvictionCost);
			_movement.ChangeState(CharacterStates.MovementStates.Ability5);
        }

        public void SmiteApplyEffect()
        {
            // Each cast resets the cooldown to its full length.
            CooldownLeft = AbilityCooldown;
            PlayAbilityStartSfx();
            EnableDamageArea();
            StartCoroutine(AbilityCasting());
            SetParticleEffects();
            UpdateAnimator();
        }

        IEnumerator AbilityCasting()
        {
            yield return new WaitForSeconds(AbilityCastTime);            
            EndSmite();
        }

        protected virtual void EndSmite()
        {
            // This checks the previous state, not the current one, so it returns to Idle unless
            // the state before the current one was Hit.
            if(_movement.PreviousState != CharacterStates.MovementStates.Hit)
            {
                _movement.ChangeState(CharacterStates.MovementStates.Idle);
            }
            DisableDamageArea();
        }

        protected virtual void EnableDamageArea()
        {
            _damageArea.enabled = true;
        }

        protected virtual void DisableDamageArea()
        {
            _damageArea.enabled = false;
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
                    // Unlike ShieldSlam, only half the x offset is used: with AreaOffset (1, 0)
                    // facing right, the shift is (0.5, -1, 0).
                    g.transform.position = g.transform.position + new Vector3(AreaOffset.x/2 * facingRight, AreaOffset.y - 1, 0);
                }
            }
        }

        /// <summary>
        /// The body is empty, so a target is hit only once per entry into the area.
        /// </summary>
        public virtual void OnTriggerStay2D(Collider2D collider)
        {
        }

        /// <summary>
        /// When a collider enters the damage area
        /// </summary>
        /// <param name="collider">Collider.</param>
        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            Colliding(collider);
        }

        protected virtual void Colliding(Collider2D collider)
        {
            // Both this component and the area must be active, so triggers arriving while the area
            // is off are ignored.
            if (!this.isActiveAndEnabled || !_damageArea.isActiveAndEnabled)
            {
                return;
            }

            // if what we're colliding with isn't part of the target layers, we do nothing and exit
            if (!MMLayers.LayerInLayerMask(collider.gameObject.layer, TargetLayerMask))
            {
                return;
            }
            CharacterConvictionAbilityTarget _colliderTarget = collider.gameObject.GetComponentNoAlloc<CharacterConvictionAbilityTarget>();
            if (_colliderTarget != null)
            {
                // Each entering target gets its own coroutine, so several targets are hit
                // independently after the same wait; with InitialDelay 0.4 the wait is 0.2 s.
                StartCoroutine(DelayEffect(_colliderTarget, InitialDelay / 2));                
            }
        }

        IEnumerator DelayEffect(CharacterConvictionAbilityTarget _colliderTarget, float time)
        {
            // The active checks ran only on entry, so the hit still lands even if the area is
            // switched off during this wait.
            yield return new WaitForSeconds(time);
            // Both weapon calls run right before each target's damage, once per target hit.
            _chsw.NoConvictionForThisDamage();
            _chsw.ResetComboPoints();
            // Damage rises 7% of base per abilities level. For example, 50 at level 3 gives 50 ×
            // 1.21 = 60.5.
            _colliderTarget.ProcessConvictionAbility(AbilityType.Smite, Damage * (1 + 0.07f * GlobalLevelList.Instance.skills["abilities"]), EffectsOnEnemy, _chsw.gameObject);
        }

        /// <summary>
        /// Adds required animator parameters to the animator parameters list if they exist
        /// </summary>
        protected override void InitializeAnimatorParameters()
		{
			RegisterAnimatorParameter ("Smite", AnimatorControllerParameterType.Bool);
		}

		/// <summary>
		/// At the end of every cycle, we update the character's animator
		/// </summary>
		public override void UpdateAnimator()
		{
			// The animator bool mirrors the Ability5 state directly.
			MMAnimator.UpdateAnimatorBool(_animator,"Smite", (_movement.CurrentState == CharacterStates.MovementStates.Ability5),_character._animatorParameters);
        }
	}
}
