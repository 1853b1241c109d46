/// <summary>
/// View sync modes: off, reliable delta-compressed, unreliable, or unreliable on change.
/// </summary>
public enum ViewSynchronization
{
	Off,
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange
}
