using System.Collections.Generic;
using UnityEngine;

/**
 * Used to keep track of objects
 * and memory manage. But should
 * also work for all kind of objects.
 */
public class ObjectPool
{
    private List<GameObject> list = new List<GameObject>();

    /**
     * Adds a new object to this pool.
     */
    public void Add(GameObject obj)
    {
        list.Add(obj);
    }

    /**
     * Returns an object that has been
     * proviously created and is now
     * disabled, e.g. not active in
     * hierarchy. (Can be reused.)
     */
    public GameObject GetAvailable()
    {
        GameObject available = null;
        // Linear scan returning the first inactive object, or null when all are active or the pool
        // is empty.
        foreach (GameObject obj in list)
        {
            if (!obj.activeInHierarchy)
            {
                available = obj;
                break;
            }
        }
        return available;
    }
}
