namespace GameAnalyticsSDK
{
	/// <summary>
	/// Progression status codes: Undefined 0, Start, Complete, Fail.
	/// </summary>
	public enum GAProgressionStatus
	{
		Undefined = 0,
		Start = 1,
		Complete = 2,
		Fail = 3
	}
}
