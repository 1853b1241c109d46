using ExitGames.Client.Photon;

/// <summary>
/// Byte matchmaking modes: fill room, serial matching, random matching.
/// </summary>
public enum MatchmakingMode : byte
{
	FillRoom,
	SerialMatching,
	RandomMatching
}
