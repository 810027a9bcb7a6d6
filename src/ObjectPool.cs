/*
 * Keeps a list of clones of one prefab. GetObject hands out the first inactive clone and activates
 * it, and instantiates a new clone when none is free. Callers return a clone by deactivating it,
 * and the list never shrinks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool
{
    private List<GameObject> pooledObjects;
    private GameObject pooledObj;
    private int initialPoolSize;
    private Transform parentT;

    public ObjectPool(GameObject obj, int initialPoolSize, Transform t)
    {
        pooledObj = obj;
        this.initialPoolSize = initialPoolSize;
        parentT = t;

        pooledObjects = new List<GameObject>();
        for (int i = 0; i < initialPoolSize; i++)
        {
            CreateGo(obj);
        }
    }

    public GameObject GetObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // Clones destroyed elsewhere compare equal to null in Unity, so they are skipped, but
            // they stay in the list.
            if (pooledObjects[i] == null)
            {
                continue;
            }

            if (!pooledObjects[i].activeSelf)
            {
                pooledObjects[i].SetActive(true);
                return pooledObjects[i];
            }
        }

        GameObject go = CreateGo(pooledObj);
        if (go != null)
        {
            go.SetActive(true);
        }

        return go;
    }

    private GameObject CreateGo(GameObject go)
    {
        if (go == null)
        {
            return null;
        }

        GameObject clone = GameObject.Instantiate(go, Vector3.zero, Quaternion.identity);
        // New clones start inactive so that GetObject counts them as free.
        clone.SetActive(false);
        pooledObjects.Add(clone);
        if (parentT != null)
        {
            clone.transform.parent = parentT;
        }

        return clone;
    }
}
