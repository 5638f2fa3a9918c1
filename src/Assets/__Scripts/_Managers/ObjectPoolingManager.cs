/*
 * Reuses objects by key: each pool keeps every object made from its prefab, and SpawnPooling
 * returns the first inactive one, or instantiates and records a new one, then places and activates
 * it. An object goes back to its pool when it is deactivated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PoolingObject
{
    public string key;
    public GameObject prefab;
    public List<GameObject> pool = new List<GameObject>();
}

public class ObjectPoolingManager : Singleton<ObjectPoolingManager>
{
    public List<PoolingObject> listPooling = new List<PoolingObject>();

    public GameObject SpawnPooling(string key, Vector3 position)
    {
        return SpawnPooling(key, position, Quaternion.identity);
    }

    // An inactive object of the key's pool, or else a new one of its prefab, placed and activated.
    public GameObject SpawnPooling(string key, Vector3 position, Quaternion rotation)
    {
        // An unknown key leaves pooling null, and the next line throws.
        var pooling = listPooling.Find(x => x.key == key);
        var obj = pooling.pool.Find(x => !x.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(pooling.prefab, position, rotation);
            pooling.pool.Add(obj);
        }
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);
        return obj;
    }
}
