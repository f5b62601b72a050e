/*
 * Handles a consumable scroll and an amulet, both bound to the Ability4 button and the Ability4
 * movement state. Once all gemstones are held, the button uses the amulet; otherwise it uses the
 * current scroll. GetScroll sets the scroll type and its charges. A press spends one charge and
 * enters Ability4, and ScrollApplyEffect applies the type's effect and starts a timer that returns
 * to Idle and clears an emptied scroll. The amulet path needs AmuletReady, shows AmuletGO, and
 * enables AmuletDamageArea when ApplyAmuletEffect runs. Both amulet objects are hidden whenever
 * the state is not Ability4. Scroll and amulet presses share one internal cooldown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	public class CharacterUseScroll : CharacterAbility 
    {
        public ScrollType scrollType = ScrollType._COUT_;
        public int charges;
        public float AbilityCastTime;
        public List<GameObject> Effects;

        public GameObject LightboltProjectile;

        public System.Action cbGotScroll;
        /// <summary>
        /// This holds the seconds before another scroll or amulet press is accepted; each press
        /// sets it to 1.
        /// </summary>
        float internalCooldown;

        /// <summary>
        /// This decides which animator bool plays during Ability4: amulet or scroll.
        /// </summary>
        bool _usingAmulet = false;
        public GameObject AmuletGO;
        /// <summary>
        /// Only ApplyAmuletEffect assigns this in the class, and it sets it to false, so it must be
        /// set true from elsewhere before the amulet can be used again.
        /// </summary>
        public bool AmuletReady = false;
        public AudioClip AmuletStartSfx;
        public AudioClip AmuletUsedSfx;
        public GameObject AmuletUsedEffect;
        public GameObject AmuletDamageArea;

        public override string HelpBoxText()
        {
            return "USE SCROLL ABILITY";
        }
        /// <summary>
        /// Called at the beginning of HandleInput.
        /// Checks for input and triggers methods based on what's been pressed, and the button's state
        /// </summary>
        protected override void HandleInput()
		{
			if (_inputManager.Ability4Button.State.CurrentState == MMInput.ButtonStates.ButtonDown)
			{
                // Once all gemstones are held, this button never uses a scroll, even if one is
                // carried.
                if (GlobalLevelList.Instance.HasAllGemstones())
                {
                    UseAmulet();
                } else
                {
                    UseScroll();
                }
            }
            if (internalCooldown > 0)
            {
                internalCooldown -= Time.deltaTime;
            }
            // This runs every input cycle, so the amulet visual and its damage area last only
            // while the state is Ability4.
            if(_movement.CurrentState != CharacterStates.MovementStates.Ability4)
            {
                AmuletGO.SetActive(false);
                AmuletDamageArea.SetActive(false);
            }
        }

        /// <summary>
        /// Determines if the Character can use the ability, and if so, activates it
        /// </summary>
        protected virtual void UseScroll()
        {
            // A scroll type of _COUT_ means no scroll is held. Ability4 itself is not excluded,
            // but the one-second internal cooldown blocks an immediate repeat.
            if (!AbilityPermitted ||!IsOurStateOkay() || (_movement.CurrentState == CharacterStates.MovementStates.Ability1) || (_movement.CurrentState == CharacterStates.MovementStates.Ability2) || (_movement.CurrentState == CharacterStates.MovementStates.Ability3) || scrollType == ScrollType._COUT_ || internalCooldown > 0)
            {
                return;
            }
            StopAttack();
            _usingAmulet = false;
            // The charge is spent at the press. For example, 3 becomes 2, and the scroll type is
            // cleared only in EndUseScroll once charges reach zero.
            charges--;
            internalCooldown = 1;
            _movement.ChangeState(CharacterStates.MovementStates.Ability4);
        }
        
        public void GetScroll(ScrollType st)
        {
            scrollType = st;
            // Types not listed here keep whatever charge count they had before.
            switch (scrollType)
            {
                case ScrollType.Lightbolt:
                    charges = 3;
                    break;
                case ScrollType.SealFaith:
                    charges = 3;
                    break;
                case ScrollType.SealVigor:
                    charges = 3;
                    break;
                case ScrollType.LayOnHands:
                    charges = 1;
                    break;
            }
            // Invoking a null delegate throws, so a listener must be attached before GetScroll
            // runs.
            cbGotScroll();
        }
        public void ScrollApplyEffect()
        {
            PlayAbilityStartSfx();

            switch (scrollType)
            {
                case ScrollType.SealFaith:
                    // The maximum conviction is truncated to an int before being granted.
                    _chsw.GainConviction((int)_chsw.MaxConviction);
                    GUIManager.Instance.FloatingText("Max Conviction", transform);
                    break;
                case ScrollType.SealVigor:
                    _chsw.ApplyStaminaRegenBuff(1.5f, 60f);
                    GUIManager.Instance.FloatingText("+50% Stamina Regen", transform);
                    break;
                case ScrollType.LayOnHands:
                    // Health is assigned directly, and the bar is then refreshed explicitly.
                    _health.CurrentHealth = _health.ModifiedMaximumHealth;
                    _health.UpdateHealthBar();
                    GUIManager.Instance.FloatingText("Fully healed", transform);
                    break;
                case ScrollType.Lightbolt:
                    // The lightbolt spawns two units above the character's position.
                    SpawnProjectile(transform.position + (Vector3.up) * 2);
                    break;
            }
            
            StartCoroutine(AbilityCasting());
            SetParticleEffects();
        }

        IEnumerator AbilityCasting()
        {
            yield return new WaitForSeconds(AbilityCastTime);            
            EndUseScroll();
        }

        protected virtual void EndUseScroll()
        {
            // This clamps charges and clears the type together. For example, a LayOnHands scroll
            // with 1 charge drops to 0 at the press and is cleared here after the cast, so later
            // presses are refused.
            if(charges <= 0)
            {
                charges = 0;
                scrollType = ScrollType._COUT_;
            }
            // This checks the previous state, so it returns to Idle unless the state before the
            // current one was Hit.
            if (_movement.PreviousState != CharacterStates.MovementStates.Hit)
            {
                _movement.ChangeState(CharacterStates.MovementStates.Idle);
            }
        }
        public void UseAmulet()
        {
            // Besides the shared gates, the amulet needs AmuletReady; it spends no charges.
            if (!AbilityPermitted ||!IsOurStateOkay() || (_movement.CurrentState == CharacterStates.MovementStates.Ability1) || (_movement.CurrentState == CharacterStates.MovementStates.Ability2) || (_movement.CurrentState == CharacterStates.MovementStates.Ability3) || internalCooldown > 0 || !AmuletReady)
            {
                return;
            }
            StopAttack();
            _usingAmulet = true;
            // The amulet object is shown at the press and hidden by HandleInput once the state
            // leaves Ability4.
            AmuletGO.SetActive(true);
            internalCooldown = 1;
            _movement.ChangeState(CharacterStates.MovementStates.Ability4);
            
            if (AmuletStartSfx != null) SoundManager.Instance.PlaySound(AmuletStartSfx, transform.position);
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
                    // Effects are shifted one unit toward the facing side and one unit down.
                    g.transform.position = g.transform.position + new Vector3(facingRight, -1f, 0);
                }
            }
        }

        public void ApplyAmuletEffect()
        {
            if (AmuletUsedSfx != null) SoundManager.Instance.PlaySound(AmuletUsedSfx, transform.position);
            if(AmuletUsedEffect != null) Instantiate(AmuletUsedEffect, transform);
            // The damage area stays on only until the state leaves Ability4, when HandleInput
            // deactivates it.
            AmuletDamageArea.SetActive(true);
            // Readiness is consumed when the effect fires, not at the press.
            AmuletReady = false;
        }

        public void EndUseAmulet()
        {
            // The amulet path ends through EndAbility rather than EndUseScroll, so scroll charges
            // and type are untouched.
            EndAbility();
        }

        /// <summary>
        /// Adds required animator parameters to the animator parameters list if they exist
        /// </summary>
        protected override void InitializeAnimatorParameters()
		{
			RegisterAnimatorParameter ("UseScroll", AnimatorControllerParameterType.Bool);
			RegisterAnimatorParameter ("UseScrollLightbolt", AnimatorControllerParameterType.Bool);
			RegisterAnimatorParameter ("UseAmulet", AnimatorControllerParameterType.Bool);
		}

		/// <summary>
		/// At the end of every cycle, we update the character's animator
		/// </summary>
		public override void UpdateAnimator()
		{
			// At most one of the three bools is true: the amulet flag excludes both scroll bools,
			// and the Lightbolt type separates the two scroll bools.
			MMAnimator.UpdateAnimatorBool(_animator,"UseScroll", (_movement.CurrentState == CharacterStates.MovementStates.Ability4) && scrollType != ScrollType.Lightbolt && !_usingAmulet,_character._animatorParameters);
            MMAnimator.UpdateAnimatorBool(_animator, "UseScrollLightbolt", (_movement.CurrentState == CharacterStates.MovementStates.Ability4) && scrollType == ScrollType.Lightbolt && !_usingAmulet, _character._animatorParameters);
            MMAnimator.UpdateAnimatorBool(_animator, "UseAmulet", (_movement.CurrentState == CharacterStates.MovementStates.Ability4) && _usingAmulet, _character._animatorParameters);
        }

        /// <summary>
        /// This spawns a fresh instance rather than taking one from a pool, yet it still requires a
        /// PoolableObject component and throws without one. The return value is the spawned object,
        /// or null if the instantiation result is null.
        /// </summary>
        public virtual GameObject SpawnProjectile(Vector3 spawnPosition, bool triggerObjectActivation = true)
        {
            /// we spawn the projectile and set its position
            GameObject nextGameObject = Instantiate(LightboltProjectile);
            if (nextGameObject == null)
            {
                return null;
            }
            if (nextGameObject.GetComponent<PoolableObject>() == null)
            {
                throw new System.Exception(gameObject.name + " is trying to spawn objects that don't have a PoolableObject component.");
            }
            nextGameObject.transform.position = spawnPosition;
            // A prefab without a Projectile component is only positioned and activated; weapon,
            // owner and direction are skipped.
            Projectile projectile = nextGameObject.GetComponent<Projectile>();
            if (projectile != null)
            {
                projectile.SetWeapon(_chsw.CurrentWeapon);
                projectile.SetOwner(gameObject);
            }
            // SetWeapon and SetOwner run before activation, and SetDirection runs after it.
            nextGameObject.SetActive(true);

            if (projectile != null)
            {
                // The direction is this transform's right vector, flipped when the character faces
                // left.
                projectile.SetDirection(transform.right * (_character.IsFacingRight ? 1 : -1), transform.rotation, _character.IsFacingRight);
            }

            // we trigger the projectile spawn complete event, to let other classes know about it
            if (triggerObjectActivation)
            {
                // The spawn-complete event fires only when triggerObjectActivation is true, which
                // is the default.
                if (nextGameObject.GetComponent<PoolableObject>() != null)
                {
                    nextGameObject.GetComponent<PoolableObject>().TriggerOnSpawnComplete();
                }
            }
            return nextGameObject;
        }
    }
}
