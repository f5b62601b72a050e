namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The kinds of scroll; _COUT_ means no scroll.
	/// </summary>
	public enum ScrollType { Lightbolt, SealFaith, SealVigor, LayOnHands, _COUT_ }
}
