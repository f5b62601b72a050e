// Stand-in for the tools of the 2D platformer framework (namespace MoreMountains.Tools), which can't
// be had here: only what the abilities call, with plain logic. No object pooling.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// A current state and the one before it.
	/// </summary>
	public class MMStateMachine<T>
	{
		public T CurrentState;
		public T PreviousState;

		public void ChangeState(T newState)
		{
			PreviousState = CurrentState;
			CurrentState = newState;
		}
	}

	public static class MMInput
	{
		public enum ButtonStates { Off, ButtonDown }

		/// <summary>
		/// A button whose state the host sets: ButtonDown for the frame it is pressed.
		/// </summary>
		public class Button
		{
			public MMStateMachine<ButtonStates> State = new MMStateMachine<ButtonStates>();
		}
	}

	public static class MMAnimator
	{
		/// <summary>
		/// Sets the animator's bool, if that parameter was registered.
		/// </summary>
		public static void UpdateAnimatorBool(Animator animator, string parameterName, bool value, HashSet<string> parameterList)
		{
			if (parameterList.Contains(parameterName))
			{
				animator.SetBool(parameterName, value);
			}
		}
	}

	public static class MMLayers
	{
		public static bool LayerInLayerMask(int layer, LayerMask layerMask)
		{
			return ((1 << layer) & layerMask.value) != 0;
		}
	}

	public static class MMGameObjectExtensions
	{
		public static T GetComponentNoAlloc<T>(this GameObject gameObject) where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	/// <summary>
	/// Marks an object that a pool may hand out; this stand-in has no pool.
	/// </summary>
	public class PoolableObject : MonoBehaviour
	{
		public void TriggerOnSpawnComplete()
		{
		}
	}
}
