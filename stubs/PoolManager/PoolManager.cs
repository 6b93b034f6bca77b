// Stand-in for PathologicalGames PoolManager: named pools whose copies of registered prefabs are spawned, despawned and reused.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		/// <summary>
		/// A plain dictionary filled by each pool's Awake; the library's pools collection is a type
		/// of its own that can also create pools by name.
		/// </summary>
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "Pool";
		public List<Transform> prefabs = new List<Transform>();

		readonly List<Transform> spawned = new List<Transform>();
		readonly List<Transform> despawned = new List<Transform>();
		readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();

		// host-facing: registers a prefab (an asset from EngineHost.CreatePrefab) under its name
		public void AddPrefab(Transform prefab) { prefabs.Add(prefab); }

		void Awake() { PoolManager.Pools[poolName] = this; }

		void OnDestroy()
		{
			if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool pool) && ReferenceEquals(pool, this)) PoolManager.Pools.Remove(poolName);
		}

		public Transform Spawn(string prefabName)
		{
			despawned.RemoveAll(t => t == null);
			Transform inst = despawned.Find(t => prefabOf[t] == prefabName);
			if (inst != null)
			{
				despawned.Remove(inst);
			}
			else
			{
				Transform prefab = prefabs.Find(p => p.name == prefabName);
				if (prefab == null) throw new KeyNotFoundException("SpawnPool " + poolName + ": no prefab named " + prefabName);
				int count = 0;
				foreach (string name in prefabOf.Values) if (name == prefabName) count++;
				inst = Instantiate(prefab);
				inst.name = prefabName + (count + 1).ToString("#000");
				prefabOf[inst] = prefabName;
			}
			spawned.Add(inst);
			inst.position = Vector3.zero;
			inst.rotation = Quaternion.identity;
			inst.gameObject.SetActive(true);
			inst.parent = transform;
			inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		public void Despawn(Transform instance, Transform parent)
		{
			instance.parent = parent;
			if (!spawned.Remove(instance))
			{
				Debug.LogWarning("SpawnPool " + poolName + " (Despawn): " + instance.name + " is not spawned by this pool");
				return;
			}
			despawned.Add(instance);
			instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
		}

		public bool IsSpawned(Transform instance) => spawned.Contains(instance);
	}
}
