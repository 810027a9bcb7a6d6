/*
 * Singleton component that stores ObjectPool instances by prefab name and parents all clones under
 * the scene object named "PooledObjects". CreatePool must run for a prefab before GetObject looks
 * it up by the same name. The static helpers go through inst, so Awake must have run first.
 * ReturnToPool deactivates an object after a delay, which frees it for its pool again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPoolManager : MonoBehaviour
{
    public static ObjectPoolManager inst = null;       //Static instance of ObjectPoolManager which allows it to be accessed by any other script.

    Dictionary<string, ObjectPool> objectPools;
    GameObject parent;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != null)
        {
            // A duplicate manager destroys its own GameObject, and inst keeps pointing at the
            // first one.
            Destroy(gameObject);
        }

        objectPools = new Dictionary<string, ObjectPool>();

        parent = GameObject.Find("PooledObjects");
    }

    public bool CreatePool(GameObject objToPool, int initialPoolSize)
    {
        // Pools are keyed by prefab name, so a second prefab with the same name is refused and the
        // method returns false.
        if (objectPools.ContainsKey(objToPool.name))
        {
            return false;
        }

        ObjectPool pool = new ObjectPool(objToPool, initialPoolSize, parent.transform);

        objectPools.Add(objToPool.name, pool);

        return true;
    }

    public GameObject GetObject(string objName)
    {
        // Throws KeyNotFoundException when no pool exists under this name, and HasObject can check
        // that first.
        return objectPools[objName].GetObject();
    }

    public void ReturnToPool(GameObject go, float secs)
    {
        go.transform.SetParent(parent.transform);
        StartCoroutine(ReturnToPoolHelper(go, secs));
    }

    IEnumerator ReturnToPoolHelper(GameObject go, float secs)
    {
        yield return new WaitForSeconds(secs);
        go.SetActive(false);
    }

    public bool HasObject(string objName)
    {
        return objectPools.ContainsKey(objName);
    }

    // convenience functions
    public static Rigidbody GetObject(Rigidbody rb, Vector3 pos, Quaternion rot)
    {
        GameObject go = inst.GetObject(rb.gameObject.name);
        go.transform.position = pos;
        go.transform.rotation = rot;
        return go.GetComponent<Rigidbody>();
    }

    public static GameObject GetObject(GameObject go, Vector3 pos, Quaternion rot)
    {
        GameObject newGO = ObjectPoolManager.inst.GetObject(go.name);
        newGO.transform.position = pos;
        newGO.transform.rotation = rot;
        return newGO;
    }

    // convenience functions
    public static void CreateDetonatorPool(GameObject go,  int num)
    {
        DestroyAndExplodePO das = go.GetComponent<DestroyAndExplodePO>();
        if (das == null)
        {
            return;
        }

        if (das.Detonator != null)
        {
            ObjectPoolManager.inst.CreatePool(das.Detonator, num);
        }

        if (das.HitDetonator != null)
        {
            // The hit pool gets a quarter of the count by integer division. For example, num 10
            // gives 2 clones, and num below 4 gives 0 clones, which GetObject still grows on
            // demand.
            ObjectPoolManager.inst.CreatePool(das.HitDetonator, num / 4);
        }
    }
}
