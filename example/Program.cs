/*
 * Runs the conviction abilities through a scripted sequence on the stub engine. Main first writes
 * saved progress into GlobalLevelList.Instance. The Scene constructor then builds the player, its
 * weapons, the ability components, their inactive prefabs and two enemies. Each ability is
 * exercised in turn: a Press holds a button for one Engine.Step, a SendMessage stands in for the
 * animation event, and a Wait runs whole frames. Report then prints the shared state.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

/// <summary>
/// The host's part, as the game's scene, input and animations do it: builds a player with all five
/// abilities and the prefabs they spawn, and two enemies, one within reach in front of the player
/// and one out of reach; presses buttons, steps frames and prints what the abilities did.
/// </summary>
public class Scene
{
	/// the length of a frame, in seconds
	public const float Frame = 0.25f;
	/// <summary>
	/// Enemies go on this layer, and the abilities' mask holds only its bit: 1 &lt;&lt; 8 = 256.
	/// </summary>
	public const int EnemyLayer = 8;

	public GameObject Player;
	public Character Character;
	public InputManager Input;
	public Animator Animator;
	public Health Health;
	public CharacterHandleStaminaWeapon Chsw;
	public StaminaWeapon Sword;
	public StaminaWeapon Hammer;
	public CharacterInspiringPrayer Prayer;
	public CharacterShieldSlam ShieldSlam;
	public CharacterSmite Smite;
	public CharacterHook Hook;
	public CharacterUseScroll UseScroll;
	public GameObject NearEnemy;
	public GameObject FarEnemy;

	public Scene()
	{
		Player = new GameObject();
		Player.name = "Player";
		Character = Player.AddComponent<Character>();
		Input = Player.AddComponent<InputManager>();
		Animator = Player.AddComponent<Animator>();
		Health = Player.AddComponent<Health>();
		Health.ModifiedMaximumHealth = 100f;
		Health.CurrentHealth = 40f;
		Chsw = Player.AddComponent<CharacterHandleStaminaWeapon>();
		Chsw.Conviction = 50f;
		// Both weapons sit on the player, and GetComponent<StaminaWeapon> would return the first
		// added, the sword, so CurrentWeapon is set explicitly and later switched to the hammer.
		Sword = Player.AddComponent<StaminaWeapon>();
		Sword.StaminaWeaponType = WeaponTypes.Sword;
		Hammer = Player.AddComponent<StaminaWeapon>();
		Hammer.StaminaWeaponType = WeaponTypes.Hammer;
		Chsw.CurrentWeapon = Sword;
		// One inactive effect prefab is shared by every ability's list; Instantiate copies it as
		// active.
		List<GameObject> effects = new List<GameObject> { Prefab("Effect") };
		LayerMask enemies = new LayerMask { value = 1 << EnemyLayer };

		Prayer = Player.AddComponent<CharacterInspiringPrayer>();
		Prayer.ConvictionCost = 10f;
		Prayer.AbilityCooldown = 5f;
		Prayer.DamageBuffDuration = 2f;
		Prayer.Effects = effects;
		Prayer.AbilityStartSfx = new AudioClip { name = "Prayer" };

		ShieldSlam = Player.AddComponent<CharacterShieldSlam>();
		ShieldSlam.ConvictionCost = 15f;
		ShieldSlam.AbilityCastTime = 0.5f;
		ShieldSlam.AbilityCooldown = 2f;
		ShieldSlam.StunDuration = 1.5f;
		ShieldSlam.Damage = 30;
		ShieldSlam.TargetLayerMask = enemies;
		ShieldSlam.Effects = effects;
		ShieldSlam.EffectsOnEnemy = effects;

		Smite = Player.AddComponent<CharacterSmite>();
		Smite.ConvictionCost = 20f;
		Smite.AbilityCastTime = 1f;
		Smite.AbilityCooldown = 1f;
		Smite.InitialDelay = 1f;
		Smite.TargetLayerMask = enemies;
		Smite.Effects = effects;

		Hook = Player.AddComponent<CharacterHook>();
		Hook.AbilityCastTime = 0.75f;
		Hook.Effects = effects;
		// The player stays at the origin, so the anchor's world position is (1, 0, 0).
		Hook.HookAnchor = Child(Player, "HookAnchor", 1f);
		Hook.HookPrefab = Prefab("Hook");
		// Being the child of an inactive prefab, this trigger is ignored by the frame until an
		// active copy is instantiated; Engine reports contacts only where at least one box is a
		// trigger.
		GameObject hotpoint = Child(Hook.HookPrefab, "HookHotpoint", 0f);
		hotpoint.AddComponent<BoxCollider2D>().isTrigger = true;
		hotpoint.AddComponent<HookHotpoint>();

		UseScroll = Player.AddComponent<CharacterUseScroll>();
		UseScroll.AbilityCastTime = 0.5f;
		UseScroll.Effects = effects;
		UseScroll.LightboltProjectile = Prefab("Lightbolt");
		// FindObjectOfType searches active objects only, so it finds a spawned copy and never this
		// prefab.
		UseScroll.LightboltProjectile.AddComponent<Projectile>();
		UseScroll.LightboltProjectile.AddComponent<PoolableObject>();
		UseScroll.AmuletGO = Child(Player, "Amulet", 0f);
		UseScroll.AmuletDamageArea = Child(Player, "AmuletDamageArea", 1f);
		UseScroll.AmuletGO.SetActive(false);
		UseScroll.AmuletDamageArea.SetActive(false);
		UseScroll.AmuletUsedEffect = effects[0];
		UseScroll.AmuletUsedSfx = new AudioClip { name = "Amulet" };
		UseScroll.cbGotScroll = () => System.Console.WriteLine("Picked up a scroll: " + UseScroll.scrollType);

		// Enemy boxes are 1×1 at their centres, so a 1×1 box at the anchor's x = 1 overlaps the
		// near one, since |1 − 1.2| × 2 = 0.4 < 2, but not the far one, since |1 − 6| × 2 = 10.
		NearEnemy = Enemy("Near enemy", 1.2f);
		FarEnemy = Enemy("Far enemy", 6f);
	}

	/// <summary>
	/// Holds the button down for one frame.
	/// </summary>
	public void Press(MMInput.Button button)
	{
		// Scripts see ButtonDown only during this one Step, so a press lasts exactly one frame. A
		// script's first Step also calls its Start before Update.
		button.State.ChangeState(MMInput.ButtonStates.ButtonDown);
		Engine.Step(Frame);
		button.State.ChangeState(MMInput.ButtonStates.Off);
	}

	/// <summary>
	/// Steps frames for that many seconds.
	/// </summary>
	public void Wait(float seconds)
	{
		// Runs whole frames until the time is covered: 2 s is 8 frames, 0.75 s is 3, and 0 s runs
		// none.
		for (float t = 0f; t < seconds; t += Frame)
		{
			Engine.Step(Frame);
		}
	}

	public void Report(string title)
	{
		System.Console.WriteLine(title + ": " + Character.MovementState.CurrentState + ", conviction " + Chsw.Conviction
			+ ", damage x" + Chsw.WeaponDamageMultiplier + ", stamina regen x" + Chsw.StaminaRegenMultiplier
			+ ", health " + Health.CurrentHealth + ", scroll " + UseScroll.scrollType + " x" + UseScroll.charges
			+ "; " + Describe(NearEnemy) + "; " + Describe(FarEnemy));
	}

	static string Describe(GameObject enemy)
	{
		return enemy.name + " health " + enemy.GetComponent<Health>().CurrentHealth + ", " + enemy.GetComponent<Character>().ConditionState.CurrentState;
	}

	static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject();
		prefab.name = name;
		// Because the prefab is inactive, Engine skips it and its children.
		prefab.SetActive(false);
		return prefab;
	}

	static GameObject Child(GameObject parent, string name, float x)
	{
		GameObject child = new GameObject();
		child.name = name;
		// SetParent keeps the world position, which is the origin for a new object, so
		// localPosition is set afterwards to place the child relative to its parent.
		child.transform.SetParent(parent.transform);
		child.transform.localPosition = new Vector3(x, 0f, 0f);
		return child;
	}

	static GameObject Enemy(string name, float x)
	{
		GameObject enemy = new GameObject();
		enemy.name = name;
		enemy.layer = EnemyLayer;
		enemy.transform.position = new Vector3(x, 0f, 0f);
		// This box is not a trigger, so it registers contacts only with triggers such as the hook
		// hotpoint.
		enemy.AddComponent<BoxCollider2D>();
		enemy.AddComponent<Character>();
		Health health = enemy.AddComponent<Health>();
		health.ModifiedMaximumHealth = 100f;
		health.CurrentHealth = 100f;
		// Lets a hit reduce this Health and credit the instigator 5 conviction, capped at 100; for
		// example, 50 becomes 55.
		enemy.AddComponent<CharacterConvictionAbilityTarget>();
		return enemy;
	}
}

public class Program
{
	public static void Main()
	{
		// The progress that the game would have loaded.
		GlobalLevelList.Instance.AbilityUnlocked[0] = true;
		// Together with slot 0, this unlocks prayer, shield slam and smite; slot 1 stays locked.
		GlobalLevelList.Instance.AbilityUnlocked[2] = true;
		GlobalLevelList.Instance.AbilityUnlocked[3] = true;
		GlobalLevelList.Instance.skills["abilities"] = 2;
		Scene scene = new Scene();
		scene.Report("Start");

		scene.Press(scene.Input.Ability1Button);
		scene.Report("Prayer pressed");
		// Step never calls this method itself. SendMessage calls it by name on each of the
		// player's scripts and skips any script that lacks it.
		scene.Player.SendMessage("ApplyInspiringPrayer");
		scene.Report("Prayer applied");
		scene.Wait(scene.Prayer.DamageBuffDuration);
		scene.Player.SendMessage("EndInspiringPrayer");
		scene.Report("Prayer ended, its buff over");

		scene.Press(scene.Input.Ability3Button);
		scene.Player.SendMessage("ShieldSlamApplyEffect");
		// Objects spawned by the message get their Start and trigger contacts only in a later
		// Step.
		scene.Wait(Scene.Frame);
		scene.Report("Shield slam with a sword");
		scene.Wait(scene.ShieldSlam.StunDuration);
		scene.Report("Shield slam over, stun worn off");

		scene.Chsw.CurrentWeapon = scene.Hammer;
		scene.Press(scene.Input.Ability5Button);
		scene.Player.SendMessage("SmiteApplyEffect");
		scene.Wait(scene.Smite.AbilityCastTime);
		scene.Report("Smite with a hammer");

		scene.Press(scene.Input.Ability3Button);
		scene.Player.SendMessage("HookApplyEffect");
		scene.Wait(2 * Scene.Frame);
		scene.Report("Hook thrown, hooked something " + scene.Hook.hookedSomething + ", retracting " + scene.Animator.GetBool("HookRetract"));
		scene.Wait(scene.Hook.AbilityCastTime);
		scene.Report("Hook over, hooked something " + scene.Hook.hookedSomething);

		// CheckConviction passes only when conviction is at least the cost, so 15 against Smite's
		// cost of 20 fails.
		scene.Press(scene.Input.Ability5Button);
		scene.Report("Smite pressed with too little conviction");

		foreach (ScrollType kind in new[] { ScrollType.SealFaith, ScrollType.SealVigor, ScrollType.LayOnHands, ScrollType.Lightbolt })
		{
			scene.UseScroll.GetScroll(kind);
			scene.Press(scene.Input.Ability4Button);
			scene.Player.SendMessage("ScrollApplyEffect");
			scene.Wait(1f);
			scene.Report(kind + " scroll used");
		}
		Projectile lightbolt = Object.FindObjectOfType<Projectile>();
		System.Console.WriteLine("Lightbolt at " + lightbolt.transform.position + ", direction " + lightbolt.Direction);

		GlobalLevelList.Instance.Gemstones = new[] { true, true, true };
		// HasAllGemstones is true only when all three slots are true.
		scene.UseScroll.AmuletReady = true;
		scene.Press(scene.Input.Ability4Button);
		scene.Report("Amulet raised " + scene.UseScroll.AmuletGO.activeSelf);
		scene.Player.SendMessage("ApplyAmuletEffect");
		scene.Report("Amulet applied, area on " + scene.UseScroll.AmuletDamageArea.activeSelf + ", ready " + scene.UseScroll.AmuletReady);
		scene.Player.SendMessage("EndUseAmulet");
		scene.Wait(Scene.Frame);
		scene.Report("Amulet over, shown " + scene.UseScroll.AmuletGO.activeSelf + ", area on " + scene.UseScroll.AmuletDamageArea.activeSelf);
	}
}
