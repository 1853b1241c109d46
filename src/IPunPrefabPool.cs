using UnityEngine;

/// <summary>
/// Pool contract: create an object by prefab id, and destroy objects.
/// </summary>
public interface IPunPrefabPool
{
	GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

	void Destroy(GameObject gameObject);
}
