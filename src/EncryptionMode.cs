/// <summary>
/// Encryption modes: payload encryption is 0 and datagram encryption is 10.
/// </summary>
public enum EncryptionMode
{
	PayloadEncryption,
	DatagramEncryption = 10
}
