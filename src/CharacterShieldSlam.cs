/*
 * Implements a sword-only area stun ability bound to the Ability3 button and the Ability3 movement
 * state. Initialization builds a child trigger box with an ImpactStun and leaves it disabled. A
 * valid press, which needs unlock slot 2, a Sword weapon, conviction and no cooldown, spends
 * conviction and enters Ability3. The public ShieldSlamApplyEffect then enables the box and starts
 * a timer that ends the slam after AbilityCastTime. While the box is active, targets on
 * TargetLayerMask that have a CharacterConvictionAbilityTarget are hit once each time they enter
 * it. ProcessAbility switches the box off whenever the state leaves Ability3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	[AddComponentMenu("Corgi Engine/Character/Abilities/CharacterShieldSlam")] 
	public class CharacterShieldSlam : CharacterAbility 
    {
        public float ConvictionCost;
        public float AbilityCastTime;
        public float AbilityCooldown;
        public float CooldownLeft;

        public List<GameObject> Effects;
        public List<GameObject> EffectsOnEnemy;

        /// the layers the damage area will hit
        public LayerMask TargetLayerMask;

        [Header("Timing")]
        public float InitialDelay;
        [Header("Effect Area")]
        public Vector2 AreaSize = new Vector2(1, 1);
        public Vector2 AreaOffset = new Vector2(1, 0);
        public float ActiveDuration = 1f;
        protected Collider2D _damageArea;
        /// <summary>
        /// This is copied into the ImpactStun once at creation; edits made after Initialization do
        /// not reach it.
        /// </summary>
        public float StunDuration = 3f;
        public int Damage = 50;

        public override string HelpBoxText()
        {
            return "CONVICTION ABILITY - Shield Slam (For Sword weapon)";
        }

        protected override void Initialization()
		{
            base.Initialization();
            // The area is created up front but disabled, so it hits nothing until
            // ShieldSlamApplyEffect enables it.
            CreateDamageArea();
			DisableDamageArea();
		}
        protected virtual void CreateDamageArea()
        {
            GameObject newGameObject = new GameObject();
            newGameObject.name = this.name + "ShieldSlamDamageArea";
            newGameObject.transform.position = this.transform.position;
            newGameObject.transform.rotation = this.transform.rotation;
            // The position is set to this transform's position before parenting, which keeps world
            // position, so the child sits at local zero and AreaOffset alone places the box.
            newGameObject.transform.SetParent(this.transform);
            BoxCollider2D collider = newGameObject.AddComponent<BoxCollider2D>();
            collider.offset = AreaOffset;
            collider.size = AreaSize;
            _damageArea = collider;
            _damageArea.isTrigger = true;
            ImpactStun stun = newGameObject.AddComponent<ImpactStun>();
            stun.StunDuration = StunDuration;
            stun.ChanceToProc = 100f;
            
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            // This is a safety net: if the state leaves Ability3 early, for example through a hit,
            // the area is switched off without waiting for the timer.
            if ((_damageArea.isActiveAndEnabled) && (_movement.CurrentState != CharacterStates.MovementStates.Ability3))
            {
                DisableDamageArea();
            }
            if(_character.MovementState.CurrentState == CharacterStates.MovementStates.Ability3)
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
			if (_inputManager.Ability3Button.State.CurrentState == MMInput.ButtonStates.ButtonDown)
			{
                ShieldSlam();
            }

            // The cooldown ticks down by frame time each input cycle; any value above zero blocks
            // ShieldSlam.
            if (CooldownLeft > 0)
            {
                CooldownLeft -= Time.deltaTime;
            }
        }

		/// <summary>
		/// Determines if the Character can use the ability, and if so, activates it
		/// </summary>
		protected virtual void ShieldSlam()
		{
            if (!GlobalLevelList.Instance.AbilityUnlocked[2])
            {
                return;
            }
            // The weapon check reads CurrentWeapon directly, so a weapon must be equipped for this
            // gate to evaluate.
            if (!AbilityPermitted ||!IsOurStateOkay() || (_movement.CurrentState == CharacterStates.MovementStates.Ability1) || (_movement.CurrentState == CharacterStates.MovementStates.Ability2) || (_movement.CurrentState == CharacterStates.MovementStates.Ability3) || _chsw.CurrentWeapon.StaminaWeaponType != WeaponTypes.Sword || !_chsw.CheckConviction(ConvictionCost) || CooldownLeft > 0)
			{
				return;
			}

            StopAttack();
            _chsw.SpendConviction(ConvictionCost);
			_movement.ChangeState(CharacterStates.MovementStates.Ability3);
        }

        public void ShieldSlamApplyEffect()
        {
            // The cooldown starts when the effect is applied, not when the button is pressed.
            CooldownLeft = AbilityCooldown;
            PlayAbilityStartSfx();
            EnableDamageArea();
            StartCoroutine(AbilityCasting());
            SetParticleEffects();
            // The animator is refreshed immediately instead of waiting for the end of the cycle.
            UpdateAnimator();
        }

        IEnumerator AbilityCasting()
        {
            yield return new WaitForSeconds(AbilityCastTime);
            EndShieldSlam();
        }

        protected virtual void EndShieldSlam()
        {
            // A character already in Hit stays there, but the area is switched off in both cases.
            if (_movement.CurrentState != CharacterStates.MovementStates.Hit)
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
                    // This uses the area's offset mirrored on x and lowered by one unit. With
                    // AreaOffset (1, 0) facing left, the shift is (-1, -1, 0).
                    g.transform.position = g.transform.position + new Vector3(AreaOffset.x * facingRight, AreaOffset.y - 1, 0);
                }
            }
        }

        /// <summary>
        /// The body is empty, so a target that stays inside the area is not hit again; only entry
        /// counts.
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
            // Triggers can reach this method while the area is off, so both this component and the
            // area must be active for a hit to count.
            if (!this.isActiveAndEnabled || !_damageArea.isActiveAndEnabled)
            {
                return;
            }

            // if what we're colliding with isn't part of the target layers, we do nothing and exit
            if (!MMLayers.LayerInLayerMask(collider.gameObject.layer, TargetLayerMask))
            {
                return;
            }
            // The target component is looked up on the collider's own GameObject; a collider
            // without one is ignored.
            CharacterConvictionAbilityTarget _colliderTarget = collider.gameObject.GetComponentNoAlloc<CharacterConvictionAbilityTarget>();
            if (_colliderTarget != null)
            {
                // Damage, enemy effects and the attacker object are passed in a single call, so
                // each entry applies the hit immediately.
                _colliderTarget.ProcessConvictionAbility(AbilityType.ShieldSlam, Damage, EffectsOnEnemy, _chsw.gameObject);
            }
        }

        /// <summary>
        /// Adds required animator parameters to the animator parameters list if they exist
        /// </summary>
        protected override void InitializeAnimatorParameters()
		{
			RegisterAnimatorParameter ("ShieldSlam", AnimatorControllerParameterType.Bool);
		}

		/// <summary>
		/// At the end of every cycle, we update the character's animator
		/// </summary>
		public override void UpdateAnimator()
		{
			// The bool also requires a Sword, so switching weapons mid-slam turns the animation
			// off even though the state stays Ability3.
			MMAnimator.UpdateAnimatorBool(_animator,"ShieldSlam", (_movement.CurrentState == CharacterStates.MovementStates.Ability3) && (_chsw.CurrentWeapon.StaminaWeaponType == WeaponTypes.Sword),_character._animatorParameters);
        }
	}
}
