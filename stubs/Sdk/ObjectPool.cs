// Stands in for ObjectPool, the asset-store pooling script (a MonoBehaviour of the level scene), and its GameObject
// extensions, as LevelController and the cells call them. CreateStartupPools makes each startup pool's inactive copies
// of its prefab; Spawn takes an idle copy of the prefab (or makes one), places it under the parent at the position and
// activates it; Recycle deactivates a spawned copy and returns it to its prefab's pool. Recycling an object that no
// pool spawned (LevelController's templates at y = -1000) leaves it as it is.
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	[System.Serializable]
	public class StartupPool
	{
		public int size;
		public GameObject prefab;

		public StartupPool(int size, GameObject prefab)
		{
			this.size = size;
			this.prefab = prefab;
		}
	}

	public static ObjectPool instance;

	public StartupPool[] startupPools;

	internal readonly Dictionary<GameObject, List<GameObject>> idle = new Dictionary<GameObject, List<GameObject>>();
	internal readonly Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject>();   // copy -> prefab

	void Awake()
	{
		instance = this;
	}

	internal List<GameObject> Idle(GameObject prefab)
	{
		List<GameObject> list;
		if (!idle.TryGetValue(prefab, out list)) idle[prefab] = list = new List<GameObject>();
		return list;
	}

	public static void CreateStartupPools()
	{
		foreach (var pool in instance.startupPools)
		{
			if (pool == null || pool.prefab == null) continue;
			var list = instance.Idle(pool.prefab);
			for (int i = 0; i < pool.size; i++)
			{
				var copy = (GameObject)Instantiate(pool.prefab);
				copy.SetActive(false);
				list.Add(copy);
			}
		}
	}
}

public static class ObjectPoolExtensions
{
	public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position)
	{
		var pool = ObjectPool.instance;
		var list = pool.Idle(prefab);
		GameObject obj = null;
		while (obj == null && list.Count > 0)
		{
			obj = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}
		if (obj == null) obj = (GameObject)Object.Instantiate(prefab);
		obj.transform.parent = parent;
		obj.transform.position = position;
		obj.SetActive(true);
		pool.spawned[obj] = prefab;
		return obj;
	}

	public static void Recycle(this GameObject obj)
	{
		var pool = ObjectPool.instance;
		GameObject prefab;
		if (pool == null || !pool.spawned.TryGetValue(obj, out prefab)) return;
		pool.spawned.Remove(obj);
		obj.SetActive(false);
		pool.Idle(prefab).Add(obj);
	}
}
