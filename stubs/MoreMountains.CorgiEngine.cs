// Stand-in for the character layer of the 2D platformer framework (namespace
// MoreMountains.CorgiEngine), which can't be had here: only what the abilities call, with plain
// logic. No weapon attacks, sprites, audio or UI: sounds and floating texts are printed.
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	public class CharacterStates
	{
		public enum MovementStates { Idle, Hit, Ability1, Ability2, Ability3, Ability4, Ability5 }
		public enum CharacterConditions { Normal, Stunned }
	}

	/// <summary>
	/// A player or an enemy: which way it faces, its movement state and its condition.
	/// </summary>
	public class Character : MonoBehaviour
	{
		public bool IsFacingRight = true;
		public MMStateMachine<CharacterStates.MovementStates> MovementState = new MMStateMachine<CharacterStates.MovementStates>();
		public MMStateMachine<CharacterStates.CharacterConditions> ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>();
		/// the animator parameters that the abilities registered
		public HashSet<string> _animatorParameters = new HashSet<string>();
	}

	/// <summary>
	/// Base of the abilities: finds the character's parts in Initialization, which Start calls,
	/// and each Update handles the input, processes the ability and updates the animator.
	/// </summary>
	public class CharacterAbility : MonoBehaviour
	{
		public bool AbilityPermitted = true;
		/// played when the ability starts, if set
		public AudioClip AbilityStartSfx;

		protected Character _character;
		protected MMStateMachine<CharacterStates.MovementStates> _movement;
		protected InputManager _inputManager;
		protected Animator _animator;
		protected Health _health;
		protected CharacterHandleStaminaWeapon _chsw;

		protected virtual void Start()
		{
			Initialization();
		}

		protected virtual void Initialization()
		{
			_character = GetComponentInParent<Character>();
			_movement = _character.MovementState;
			_inputManager = _character.GetComponent<InputManager>();
			_animator = _character.GetComponent<Animator>();
			_health = _character.GetComponent<Health>();
			_chsw = _character.GetComponent<CharacterHandleStaminaWeapon>();
			InitializeAnimatorParameters();
		}

		protected virtual void Update()
		{
			HandleInput();
			ProcessAbility();
			UpdateAnimator();
		}

		protected virtual void HandleInput()
		{
		}

		public virtual void ProcessAbility()
		{
		}

		protected virtual void InitializeAnimatorParameters()
		{
		}

		public virtual void UpdateAnimator()
		{
		}

		public virtual string HelpBoxText()
		{
			return "";
		}

		protected virtual void RegisterAnimatorParameter(string parameterName, AnimatorControllerParameterType parameterType)
		{
			_character._animatorParameters.Add(parameterName);
		}

		protected virtual void PlayAbilityStartSfx()
		{
			if (AbilityStartSfx != null)
			{
				SoundManager.Instance.PlaySound(AbilityStartSfx, transform.position);
			}
		}

		/// this stand-in has no weapon attacks to stop
		protected virtual void StopAttack()
		{
		}

		protected virtual bool IsOurStateOkay()
		{
			return _character.ConditionState.CurrentState == CharacterStates.CharacterConditions.Normal;
		}

		/// a shake of the sprite, which this stand-in doesn't draw
		protected virtual void Jiggle()
		{
		}

		protected virtual void EndAbility()
		{
			_movement.ChangeState(CharacterStates.MovementStates.Idle);
		}
	}

	/// <summary>
	/// The buttons, whose states the host sets.
	/// </summary>
	public class InputManager : MonoBehaviour
	{
		public MMInput.Button Ability1Button = new MMInput.Button();
		public MMInput.Button Ability3Button = new MMInput.Button();
		public MMInput.Button Ability4Button = new MMInput.Button();
		public MMInput.Button Ability5Button = new MMInput.Button();
	}

	public class Health : MonoBehaviour
	{
		public float CurrentHealth;
		public float ModifiedMaximumHealth;

		public void Damage(float damage, GameObject instigator)
		{
			CurrentHealth -= damage;
		}

		/// the health bar is UI, which this stand-in doesn't draw
		public void UpdateHealthBar()
		{
		}
	}

	public class Weapon : MonoBehaviour
	{
	}

	/// <summary>
	/// Keeps what it is given; this stand-in doesn't move it.
	/// </summary>
	public class Projectile : MonoBehaviour
	{
		public Weapon SourceWeapon;
		public GameObject Owner;
		public Vector3 Direction;

		public void SetWeapon(Weapon weapon)
		{
			SourceWeapon = weapon;
		}

		public void SetOwner(GameObject owner)
		{
			Owner = owner;
		}

		public void SetDirection(Vector3 newDirection, Quaternion newRotation, bool spawnerIsFacingRight)
		{
			Direction = newDirection;
		}
	}

	public class SoundManager
	{
		public static SoundManager Instance = new SoundManager();

		public void PlaySound(AudioClip clip, Vector3 location)
		{
			System.Console.WriteLine("Sound " + clip.name + " at " + location);
		}
	}

	public class GUIManager
	{
		public static GUIManager Instance = new GUIManager();

		public void FloatingText(string text, Transform target)
		{
			System.Console.WriteLine("Floating text over " + target.name + ": " + text);
		}
	}
}
