/// <summary>
/// Server kinds a client connects to: master, game, or name.
/// </summary>
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}
