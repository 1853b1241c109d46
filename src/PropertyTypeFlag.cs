using System;

/// <summary>
/// Byte flags in which GameAndActor 3 equals Game 1 combined with Actor 2.
/// </summary>
[Flags]
public enum PropertyTypeFlag : byte
{
	None = 0,
	Game = 1,
	Actor = 2,
	GameAndActor = 3
}
