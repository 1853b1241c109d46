/// <summary>
/// Skin item actions: unlock, use, or cancel.
/// </summary>
public enum SkinItemState
{
	unlock,
	use,
	cancel
}
