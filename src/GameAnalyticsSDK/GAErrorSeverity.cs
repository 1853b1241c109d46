namespace GameAnalyticsSDK
{
	/// <summary>
	/// Error severity levels from Undefined 0 up to Critical 5.
	/// </summary>
	public enum GAErrorSeverity
	{
		Undefined = 0,
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
		Critical = 5
	}
}
