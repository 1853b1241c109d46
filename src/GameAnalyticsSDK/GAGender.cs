namespace GameAnalyticsSDK
{
	/// <summary>
	/// Gender codes for analytics: Undefined 0, male 1, female 2.
	/// </summary>
	public enum GAGender
	{
		Undefined = 0,
		male = 1,
		female = 2
	}
}
