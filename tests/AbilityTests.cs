/*
 * Tests the player's abilities through a Scene harness. Each fact presses an input button, sends
 * the player's animation-event messages by name, steps time with Wait, and then checks movement
 * state, enemy health and condition, conviction and scroll fields. xUnit builds a new instance for
 * every fact, so the constructor's reset and fresh Scene keep state from carrying over between
 * tests. Console output is redirected into a buffer so that text the abilities print can be
 * asserted.
 */
using System.IO;
using UnityEngine;
using MoreMountains.CorgiEngine;
using Xunit;

/// <summary>
/// Each ability played as the example plays it: a button held for one frame, frames stepped and
/// animation events sent by name; then the rules that the abilities rest on.
/// </summary>
public class AbilityTests
{
	readonly Scene _scene;
	readonly StringWriter _output = new StringWriter();

	public AbilityTests()
	{
		// Globals are reset before the Scene is built. A new Scene then starts from these settings
		// and not from a previous fact's state.
		Engine.Clear();
		GlobalLevelList.Instance = new GlobalLevelList();
		// Indices 0, 2 and 3 are unlocked and index 1 stays locked. Index 0 gates the
		// Ability1Button, as the refusal test shows.
		GlobalLevelList.Instance.AbilityUnlocked[0] = true;
		GlobalLevelList.Instance.AbilityUnlocked[2] = true;
		GlobalLevelList.Instance.AbilityUnlocked[3] = true;
		GlobalLevelList.Instance.skills["abilities"] = 2;
		// The redirection replaces the process-wide console writer, so anything written after this
		// point lands in _output.
		System.Console.SetOut(_output);
		_scene = new Scene();
	}

	CharacterStates.MovementStates State { get { return _scene.Character.MovementState.CurrentState; } }

	static float HealthOf(GameObject enemy)
	{
		return enemy.GetComponent<Health>().CurrentHealth;
	}

	static CharacterStates.CharacterConditions ConditionOf(GameObject enemy)
	{
		return enemy.GetComponent<Character>().ConditionState.CurrentState;
	}

	[Fact]
	public void PrayerSpendsConvictionAndBuffsDamageForItsDuration()
	{
		// Conviction is already spent at the press, before any animation event arrives.
		_scene.Press(_scene.Input.Ability1Button);
		Assert.Equal(CharacterStates.MovementStates.Ability1, State);
		Assert.Equal(40f, _scene.Chsw.Conviction);

		_scene.Player.SendMessage("ApplyInspiringPrayer");
		Assert.Contains("+60% DMG", _output.ToString());
		// The wait stops one frame short of the buff's duration, so the multiplier is still
		// raised. One more frame restores it to 1, which shows the buff lasts its duration to
		// within a frame.
		_scene.Wait(_scene.Prayer.DamageBuffDuration - Scene.Frame);
		Assert.Equal(1.5f, _scene.Chsw.WeaponDamageMultiplier);
		_scene.Wait(Scene.Frame);
		Assert.Equal(1f, _scene.Chsw.WeaponDamageMultiplier);

		_scene.Player.SendMessage("EndInspiringPrayer");
		Assert.Equal(CharacterStates.MovementStates.Idle, State);
	}

	[Fact]
	public void ShieldSlamDamagesAndStunsTheEnemyInReachThenEnds()
	{
		// The bystander sits exactly where NearEnemy stands but keeps 100 health. So the slam
		// reaches only the enemy, not every target overlapping it.
		GameObject bystander = new GameObject();
		bystander.transform.position = _scene.NearEnemy.transform.position;
		bystander.AddComponent<BoxCollider2D>();
		bystander.AddComponent<Health>().CurrentHealth = 100f;
		bystander.AddComponent<CharacterConvictionAbilityTarget>();
		_scene.Press(_scene.Input.Ability3Button);
		_scene.Player.SendMessage("ShieldSlamApplyEffect");
		_scene.Wait(Scene.Frame);
		Assert.Equal(70f, HealthOf(_scene.NearEnemy));
		Assert.Equal(CharacterStates.CharacterConditions.Stunned, ConditionOf(_scene.NearEnemy));
		Assert.Equal(100f, HealthOf(_scene.FarEnemy));
		Assert.Equal(CharacterStates.CharacterConditions.Normal, ConditionOf(_scene.FarEnemy));
		Assert.Equal(100f, HealthOf(bystander));
		Assert.Equal(CharacterStates.MovementStates.Ability3, State);

		// Together with the earlier frame, the total time since the press equals AbilityCastTime.
		// At that point the ability ends and its stun collider is switched off.
		_scene.Wait(_scene.ShieldSlam.AbilityCastTime - Scene.Frame);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);
		Assert.False(_scene.Player.GetComponentInChildren<ImpactStun>().GetComponent<BoxCollider2D>().enabled);

		// The stun began in the first frame and counts from the next one.
		_scene.Wait(_scene.ShieldSlam.StunDuration - _scene.ShieldSlam.AbilityCastTime);
		Assert.Equal(CharacterStates.CharacterConditions.Stunned, ConditionOf(_scene.NearEnemy));
		_scene.Wait(Scene.Frame);
		Assert.Equal(CharacterStates.CharacterConditions.Normal, ConditionOf(_scene.NearEnemy));
	}

	[Fact]
	public void SmiteHitsAfterHalfItsDelayWithSkillScaledDamageAndNoConviction()
	{
		// Holding the hammer changes which ability a button starts. Here that is Smite on
		// Ability5Button, and later the hook on Ability3Button.
		_scene.Chsw.CurrentWeapon = _scene.Hammer;
		_scene.Chsw.ComboPoints = 3;
		_scene.Press(_scene.Input.Ability5Button);
		Assert.Equal(CharacterStates.MovementStates.Ability5, State);
		Assert.Equal(30f, _scene.Chsw.Conviction);
		// A second press while Smite is running spends no more conviction.
		_scene.Press(_scene.Input.Ability5Button);
		Assert.Equal(30f, _scene.Chsw.Conviction);

		_scene.Player.SendMessage("SmiteApplyEffect");
		// The enemy enters the area in the first frame; the hit lands half of InitialDelay later.
		_scene.Wait(_scene.Smite.InitialDelay / 2);
		Assert.Equal(100f, HealthOf(_scene.NearEnemy));
		_scene.Wait(Scene.Frame);
		// The expected value traces as 100 - 50 × 1.14 = 43. The check uses three decimal places
		// because the float product is not exact.
		Assert.Equal(100f - 50f * 1.14f, HealthOf(_scene.NearEnemy), 3);
		Assert.Equal(100f, HealthOf(_scene.FarEnemy));
		Assert.Equal(30f, _scene.Chsw.Conviction);
		// The hit consumes all three combo points.
		Assert.Equal(0, _scene.Chsw.ComboPoints);
	}

	[Fact]
	public void HookReportsItsHitAndEndsAfterItsCastTime()
	{
		_scene.Chsw.CurrentWeapon = _scene.Hammer;
		_scene.Press(_scene.Input.Ability3Button);
		Assert.Equal(CharacterStates.MovementStates.Ability4, State);

		_scene.Player.SendMessage("HookApplyEffect");
		Assert.Same(_scene.Hook, _scene.Player.GetComponentInChildren<HookHotpoint>().Owner);
		_scene.Wait(2 * Scene.Frame);
		Assert.True(_scene.Animator.GetBool("HookRetract"));

		// The total wait equals AbilityCastTime, after which the hook has returned to Idle with
		// nothing hooked.
		_scene.Wait(_scene.Hook.AbilityCastTime - 2 * Scene.Frame);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);
		Assert.False(_scene.Hook.hookedSomething);
	}

	[Fact]
	public void PickingUpAScrollSetsItsChargesAndCallsBack()
	{
		int calls = 0;
		_scene.UseScroll.cbGotScroll = () => calls++;
		// Three scroll kinds come with 3 charges each, and LayOnHands comes with 1. Every pickup
		// fires the callback, which gives the count of 4.
		foreach ((ScrollType kind, int charges) in new[] { (ScrollType.Lightbolt, 3), (ScrollType.SealFaith, 3), (ScrollType.SealVigor, 3), (ScrollType.LayOnHands, 1) })
		{
			_scene.UseScroll.GetScroll(kind);
			Assert.Equal(kind, _scene.UseScroll.scrollType);
			Assert.Equal(charges, _scene.UseScroll.charges);
		}
		Assert.Equal(4, calls);
	}

	/// <summary>
	/// Each use picks up, casts and fires the effect, then waits one second. Every scroll action
	/// must therefore be back in Idle within that second.
	/// </summary>
	void Use(ScrollType kind)
	{
		_scene.UseScroll.GetScroll(kind);
		_scene.Press(_scene.Input.Ability4Button);
		Assert.Equal(CharacterStates.MovementStates.Ability4, State);
		_scene.Player.SendMessage("ScrollApplyEffect");
		_scene.Wait(1f);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);
	}

	[Fact]
	public void EachScrollDoesItsEffectAndIsClearedWhenItsChargesRunOut()
	{
		_scene.Chsw.Conviction = 10f;
		Use(ScrollType.SealFaith);
		// Conviction rises from 10 to 100, and the picked-up scroll drops from 3 charges to 2.
		Assert.Equal(100f, _scene.Chsw.Conviction);
		Assert.Equal(2, _scene.UseScroll.charges);
		Use(ScrollType.SealVigor);
		Assert.Equal(1.5f, _scene.Chsw.StaminaRegenMultiplier);
		Use(ScrollType.LayOnHands);
		Assert.Equal(100f, _scene.Health.CurrentHealth);
		// LayOnHands has a single charge, so one use clears the scroll type to _COUT_.
		Assert.Equal(ScrollType._COUT_, _scene.UseScroll.scrollType);
		Use(ScrollType.Lightbolt);
		Projectile lightbolt = Object.FindObjectOfType<Projectile>();
		// The lightbolt spawns at (0, 2, 0), travels along +x and is owned by the player.
		Assert.Equal(new Vector3(0f, 2f, 0f), lightbolt.transform.position);
		Assert.Equal(new Vector3(1f, 0f, 0f), lightbolt.Direction);
		Assert.Same(_scene.Player, lightbolt.Owner);
	}

	[Fact]
	public void AmuletShowsItsAreaOnceAndHidesBothBackInIdle()
	{
		// With all three gemstones and AmuletReady set, Ability4Button shows the amulet instead of
		// using a scroll.
		GlobalLevelList.Instance.Gemstones = new[] { true, true, true };
		_scene.UseScroll.AmuletReady = true;
		_scene.Press(_scene.Input.Ability4Button);
		Assert.True(_scene.UseScroll.AmuletGO.activeSelf);

		_scene.Player.SendMessage("ApplyAmuletEffect");
		Assert.True(_scene.UseScroll.AmuletDamageArea.activeSelf);
		// The effect clears AmuletReady, so the area appears once per charge of the amulet.
		Assert.False(_scene.UseScroll.AmuletReady);

		_scene.Player.SendMessage("EndUseAmulet");
		_scene.Wait(Scene.Frame);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);
		Assert.False(_scene.UseScroll.AmuletGO.activeSelf);
		Assert.False(_scene.UseScroll.AmuletDamageArea.activeSelf);
	}

	[Fact]
	public void AbilitiesRefuseWhenTheirConditionsAreNotMet()
	{
		GlobalLevelList.Instance.AbilityUnlocked[0] = false;
		_scene.Press(_scene.Input.Ability1Button);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);

		GlobalLevelList.Instance.AbilityUnlocked[0] = true;
		_scene.Chsw.Conviction = 5f;
		_scene.Press(_scene.Input.Ability1Button);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);

		_scene.Chsw.Conviction = 50f;
		_scene.Prayer.CooldownLeft = 1f;
		_scene.Press(_scene.Input.Ability1Button);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);

		// No scroll has been picked up, so the button starts nothing.
		_scene.Press(_scene.Input.Ability4Button);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);

		// Having the gemstones alone is not enough, because AmuletReady is still false.
		GlobalLevelList.Instance.Gemstones = new[] { true, true, true };
		_scene.Press(_scene.Input.Ability4Button);
		Assert.Equal(CharacterStates.MovementStates.Idle, State);
		Assert.False(_scene.UseScroll.AmuletGO.activeSelf);

		// With the hammer, Ability3Button no longer starts the shield slam, and conviction stays
		// at 50.
		_scene.Chsw.CurrentWeapon = _scene.Hammer;
		_scene.Press(_scene.Input.Ability3Button);
		Assert.NotEqual(CharacterStates.MovementStates.Ability3, State);
		Assert.Equal(50f, _scene.Chsw.Conviction);
	}

	[Fact]
	public void ConvictionIsCappedAndNoConvictionSkipsTheNextHitOnly()
	{
		CharacterConvictionAbilityTarget target = _scene.NearEnemy.GetComponent<CharacterConvictionAbilityTarget>();
		_scene.Chsw.Conviction = 98f;
		// The flag affects only the next hit. The Smite hit leaves conviction at 98, and the
		// ShieldSlam hit after it raises conviction, but only up to the cap of 100.
		_scene.Chsw.NoConvictionForThisDamage();
		target.ProcessConvictionAbility(AbilityType.Smite, 10f, null, _scene.Player);
		Assert.Equal(98f, _scene.Chsw.Conviction);
		target.ProcessConvictionAbility(AbilityType.ShieldSlam, 10f, null, _scene.Player);
		Assert.Equal(100f, _scene.Chsw.Conviction);
		// Both hits deal damage either way: 100 - 10 - 10 = 80.
		Assert.Equal(80f, HealthOf(_scene.NearEnemy));
	}
}
