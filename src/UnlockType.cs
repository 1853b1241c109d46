/// <summary>
/// Ways an item is unlocked: none, video, coins, or experience.
/// </summary>
public enum UnlockType
{
	noUnlock,
	videoUnlock,
	coinUnlock,
	experienceUnlock
}
