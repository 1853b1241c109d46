namespace FyberPlugin
{
	/// <summary>
	/// Sexual orientation option codes with explicit values from 0 to 3.
	/// </summary>
	public enum UserSexualOrientation
	{
		straight = 0,
		bisexual = 1,
		gay = 2,
		unknown = 3
	}
}
