using UnityEngine;
using System.Collections;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// On a damage area: when its trigger touches a character, with a chance of ChanceToProc
	/// percent, stuns it for StunDuration seconds.
	/// </summary>
	public class ImpactStun : MonoBehaviour
	{
		public float StunDuration = 1f;
		/// the chance to stun, in percent
		public float ChanceToProc = 100f;

		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			Character character = collider.GetComponentInParent<Character>();
			if (character == null || Random.Range(0f, 100f) >= ChanceToProc)
			{
				return;
			}
			character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Stunned);
			StartCoroutine(Unstun(character));
		}

		protected virtual IEnumerator Unstun(Character character)
		{
			yield return new WaitForSeconds(StunDuration);
			character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
		}
	}
}
