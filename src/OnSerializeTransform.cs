using UnityEngine;

/// <summary>
/// Which transform parts to serialize, from position only to all.
/// </summary>
public enum OnSerializeTransform
{
	OnlyPosition,
	OnlyRotation,
	OnlyScale,
	PositionAndRotation,
	All
}
