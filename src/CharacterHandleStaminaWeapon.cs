using UnityEngine;
using System.Collections;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Holds the character's stamina weapon and its conviction, which the conviction abilities
	/// spend and each hit of the character gives back, and the timed buffs that abilities set.
	/// </summary>
	public class CharacterHandleStaminaWeapon : MonoBehaviour
	{
		public StaminaWeapon CurrentWeapon;
		public float Conviction;
		public float MaxConviction = 100f;
		/// conviction gained for each hit this character deals
		public float ConvictionPerHit = 5f;
		public float WeaponDamageMultiplier = 1f;
		public float StaminaRegenMultiplier = 1f;
		public int ComboPoints;

		protected bool _noConvictionForNextDamage = false;

		public bool CheckConviction(float cost)
		{
			return Conviction >= cost;
		}

		public void SpendConviction(float cost)
		{
			Conviction -= cost;
		}

		public void GainConviction(float amount)
		{
			Conviction = System.Math.Min(Conviction + amount, MaxConviction);
		}

		/// <summary>
		/// Multiplies the weapon damage for duration seconds.
		/// </summary>
		public IEnumerator BuffWeaponDamage(float multiplier, float duration)
		{
			WeaponDamageMultiplier = multiplier;
			yield return new WaitForSeconds(duration);
			WeaponDamageMultiplier = 1f;
		}

		/// <summary>
		/// Multiplies the stamina regeneration for duration seconds.
		/// </summary>
		public void ApplyStaminaRegenBuff(float multiplier, float duration)
		{
			StartCoroutine(BuffStaminaRegen(multiplier, duration));
		}

		protected IEnumerator BuffStaminaRegen(float multiplier, float duration)
		{
			StaminaRegenMultiplier = multiplier;
			yield return new WaitForSeconds(duration);
			StaminaRegenMultiplier = 1f;
		}

		public void ResetComboPoints()
		{
			ComboPoints = 0;
		}

		/// <summary>
		/// The next damage this character deals gives no conviction.
		/// </summary>
		public void NoConvictionForThisDamage()
		{
			_noConvictionForNextDamage = true;
		}

		/// <summary>
		/// Called by the target of each hit this character deals: gains ConvictionPerHit, unless
		/// NoConvictionForThisDamage was called for this hit.
		/// </summary>
		public void GainConvictionOnHit()
		{
			if (_noConvictionForNextDamage)
			{
				_noConvictionForNextDamage = false;
				return;
			}
			GainConviction(ConvictionPerHit);
		}
	}
}
