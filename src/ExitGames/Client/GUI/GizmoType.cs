/*
 * Gizmo shape kinds: wire or solid, as a sphere or cube.
 */
namespace ExitGames.Client.GUI {
	public enum GizmoType
	{
		WireSphere,
		Sphere,
		WireCube,
		Cube
	}
}
