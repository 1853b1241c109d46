/// <summary>
/// Five movement states for a pickup character, idle to jumping.
/// </summary>
public enum PickupCharacterState
{
	Idle,
	Walking,
	Trotting,
	Running,
	Jumping
}
