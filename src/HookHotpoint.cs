using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// On the trigger child of the hook prefab: when the trigger touches something, it tells the
	/// CharacterHook that spawned the hook.
	/// </summary>
	public class HookHotpoint : MonoBehaviour
	{
		/// the hook ability that spawned this hook
		public CharacterHook Owner;

		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			Owner.hookedSomething = true;
		}
	}
}
