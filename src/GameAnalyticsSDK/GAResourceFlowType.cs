namespace GameAnalyticsSDK
{
	/// <summary>
	/// Resource flow direction codes: Undefined 0, Source 1, Sink 2.
	/// </summary>
	public enum GAResourceFlowType
	{
		Undefined = 0,
		Source = 1,
		Sink = 2
	}
}
