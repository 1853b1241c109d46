/// <summary>
/// Logging verbosity levels: errors only, informational, or full logging.
/// </summary>
public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}
