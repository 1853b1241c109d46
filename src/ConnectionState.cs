/// <summary>
/// Connection lifecycle states, including a separate application-initializing state.
/// </summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}
