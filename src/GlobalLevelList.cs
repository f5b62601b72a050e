using System.Collections.Generic;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The player's saved progress: the conviction abilities unlocked, the skills by name and the
	/// gemstones held. Nothing is unlocked or held at first.
	/// </summary>
	public class GlobalLevelList
	{
		public static GlobalLevelList Instance = new GlobalLevelList();

		/// one slot per conviction ability: 0 prayer, 2 shield slam, 3 smite
		public bool[] AbilityUnlocked = new bool[4];
		public Dictionary<string, int> skills = new Dictionary<string, int> { { "abilities", 0 } };
		/// one slot per gemstone, true once it is held
		public bool[] Gemstones = new bool[3];

		public bool HasAllGemstones()
		{
			foreach (bool held in Gemstones)
			{
				if (!held)
				{
					return false;
				}
			}
			return true;
		}
	}
}
