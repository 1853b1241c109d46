/*
 * Marital status option codes with explicit values from 0 to 4.
 */
namespace FyberPlugin
{
	public enum UserMaritalStatus
	{
		single = 0,
		relationship = 1,
		married = 2,
		divorced = 3,
		engaged = 4
	}
}
