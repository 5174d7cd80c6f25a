/*
 * Marks a place where a prefab can be instantiated and keeps a static registry from id to point
 * for lookups. Awake registers the point, OnDestroy unregisters it, and Start spawns the
 * configured prefab when spawnOnStart is set. Spawn places the copy at this transform's position
 * and rotation, parents it here and keeps the latest one; subclasses can veto spawning through
 * MeetsSpawnCriteria.
 */
using System.Collections.Generic;
using Cydalor.Core;
using UnityEngine;

/// <summary>
/// This class allows you to define a spawn point that you can instantiate a prefab from. SpawnPoints are good for dynamic
/// things like player spawning. This is different than a Locator which is meant for more static things like cameras positions.
/// </summary>
public class SpawnPoint : CoreBehaviour
{
	/// <summary>
	/// Null or empty ids are never registered, so such points cannot be looked up.
	/// </summary>
	public string id;
	public GameObject prefab;
    public bool spawnOnStart = false;

	private GameObject spawnedPrefab;
    /// <summary>
    /// Static, so it outlives any single scene and holds one point per id.
    /// </summary>
    private static  Dictionary<string, SpawnPoint> mSpawnPoints = new Dictionary<string, SpawnPoint>(); 

    protected override void Awake()
    {
        base.Awake();

        if(string.IsNullOrEmpty(id) == false)
        {
            // The first point with an id wins; later duplicates are logged and stay unregistered.
            if(mSpawnPoints.ContainsKey(id))
            {
                Logger.Err(string.Format("SpawnPoint with id {0} already exists", id));
            }
            else
            {
                mSpawnPoints.Add(id, this);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The identity check stops a destroyed duplicate from removing the original's entry.
        if(string.IsNullOrEmpty(id) == false && GetSpawnPoint(id) == this)
        {
            mSpawnPoints.Remove(id);
        }
    }

    protected override void Start()
    {
        base.Start();

        if(spawnOnStart)
        {
            Spawn();
        }
    }

    public static SpawnPoint GetSpawnPoint(string id)
    {
        SpawnPoint point = null;
        // The empty check comes first, since TryGetValue throws on a null key.
        return string.IsNullOrEmpty(id) == false && mSpawnPoints.TryGetValue(id, out point) ? point : null;
    }

    public virtual GameObject Spawn(GameObject go)
    {
        if(go != null && MeetsSpawnCriteria())
        {
            // Replaces the previous reference; earlier instances are not tracked.
            spawnedPrefab = Instantiate(go, transform.position, transform.rotation) as GameObject;
            spawnedPrefab.transform.parent = transform;
            return spawnedPrefab;
        }
        return null;
    }

    public GameObject Spawn()
    {
        return Spawn(prefab);
    }

    public T Spawn<T>(GameObject prefab) where T:Component
    {
        var instance = Spawn(prefab);
        // Null when nothing spawned or the instance has no T.
        return instance != null ? instance.GetComponent<T>() : null;
    }

    public T Spawn<T>() where T:Component
    {
        var instance = Spawn();
        return instance != null ? instance.GetComponent<T>() : null;
    }

    protected virtual bool MeetsSpawnCriteria()
    {
        return true;
    }

    protected void OnDrawGizmos()
    {
        // Each axis line is 1 unit long, half either side of the point.
        const float GIZMO_SIZE = 0.5f;
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position - Vector3.up * GIZMO_SIZE, transform.position + Vector3.up * GIZMO_SIZE); 
        Gizmos.DrawLine(transform.position - Vector3.left * GIZMO_SIZE, transform.position + Vector3.left * GIZMO_SIZE); 
        Gizmos.DrawLine(transform.position - Vector3.forward * GIZMO_SIZE, transform.position + Vector3.forward * GIZMO_SIZE); 
    }
}
