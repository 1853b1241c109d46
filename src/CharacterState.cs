/// <summary>
/// Five movement states for a character, from idle to jumping.
/// </summary>
public enum CharacterState
{
	Idle,
	Walking,
	Trotting,
	Running,
	Jumping
}
