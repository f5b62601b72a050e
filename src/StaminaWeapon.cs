namespace MoreMountains.CorgiEngine
{
	public enum WeaponTypes { Sword, Hammer }

	/// <summary>
	/// A weapon of the character's; its type decides which conviction abilities it allows.
	/// </summary>
	public class StaminaWeapon : Weapon
	{
		public WeaponTypes StaminaWeaponType;
	}
}
