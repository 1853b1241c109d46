/// <summary>
/// Option values for how authentication is performed on connection.
/// </summary>
public enum AuthModeOption
{
	Auth,
	AuthOnce,
	AuthOnceWss
}
