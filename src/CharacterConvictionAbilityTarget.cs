using UnityEngine;
using System.Collections.Generic;

namespace MoreMountains.CorgiEngine
{
	public enum AbilityType { ShieldSlam, Smite }

	/// <summary>
	/// On an enemy, so that conviction abilities can hit it.
	/// </summary>
	public class CharacterConvictionAbilityTarget : MonoBehaviour
	{
		/// <summary>
		/// Spawns each effect at this target, takes the damage from its Health and credits the
		/// instigator's conviction for the hit.
		/// </summary>
		public void ProcessConvictionAbility(AbilityType type, float damage, List<GameObject> effects, GameObject instigator)
		{
			if (effects != null)
			{
				foreach (GameObject e in effects)
				{
					Instantiate(e, transform);
				}
			}
			GetComponent<Health>().Damage(damage, instigator);
			instigator.GetComponent<CharacterHandleStaminaWeapon>().GainConvictionOnHit();
		}
	}
}
