using ExitGames.Client.Photon;

/// <summary>
/// Byte lobby types: Default 0, SqlLobby 2, AsyncRandomLobby therefore 3.
/// </summary>
public enum LobbyType : byte
{
	Default,
	SqlLobby = 2,
	AsyncRandomLobby
}
