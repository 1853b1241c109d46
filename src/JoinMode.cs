/// <summary>
/// Byte-sized join modes, from default join through rejoin only.
/// </summary>
public enum JoinMode : byte
{
	Default,
	CreateIfNotExists,
	JoinOrRejoin,
	RejoinOnly
}
