/// <summary>
/// Ownership transfer options: fixed owner, takeover, or ownership by request.
/// </summary>
public enum OwnershipOption
{
	Fixed,
	Takeover,
	Request
}
