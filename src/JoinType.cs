using ExitGames.Client.Photon;

/// <summary>
/// Internal kinds of room request: create, join, random, or join-or-create.
/// </summary>
internal enum JoinType
{
	CreateRoom,
	JoinRoom,
	JoinRandomRoom,
	JoinOrCreateRoom
}
