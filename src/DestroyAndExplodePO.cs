using UnityEngine;

/// <summary>
/// The pooled projectile's end: on its first collision, or when FlyBomb/FlyRocket find it at the
/// ground, it sets off its Detonator (HitDetonator when it hits a unit and has one) and goes back
/// to ObjectPoolManager's pool. Projectiles that were not pooled are destroyed instead. The pooled
/// sibling of MaybeDestroyAndExplode.
/// </summary>
public class DestroyAndExplodePO : MonoBehaviour
{
    public GameObject Detonator;
    public GameObject HitDetonator;
    public float DetonatorTime = 3.0f;     // seconds an explosion stays before it is put away

    private bool mExploded;

    // A pooled projectile is enabled again for each shot.
    void OnEnable()
    {
        mExploded = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Shots of one burst do not set each other off.
        if (collision.gameObject.GetComponent<DestroyAndExplodePO>() != null)
        {
            return;
        }
        GameObject detonator = Detonator;
        if (HitDetonator != null && (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Friendly"))
        {
            detonator = HitDetonator;
        }
        Explode(transform.position, detonator);
    }

    public void TerrainCollision(Vector3 pos)
    {
        Explode(pos, Detonator);
    }

    void Explode(Vector3 pos, GameObject detonator)
    {
        // Only the first hit counts until the projectile is fired again.
        if (mExploded)
        {
            return;
        }
        mExploded = true;

        if (detonator != null)
        {
            if (ObjectPoolManager.inst != null && ObjectPoolManager.inst.HasObject(detonator.name))
            {
                GameObject go = ObjectPoolManager.GetObject(detonator, pos, Quaternion.identity);
                ObjectPoolManager.inst.ReturnToPool(go, DetonatorTime);
            }
            else
            {
                GameObject go = Instantiate(detonator, pos, Quaternion.identity);
                Destroy(go, DetonatorTime);
            }
        }

        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
        }

        // Pool clones keep their prefab's name with "(Clone)" added, and pools are keyed by the
        // prefab's name.
        string poolName = gameObject.name.Replace("(Clone)", string.Empty);
        if (ObjectPoolManager.inst != null && ObjectPoolManager.inst.HasObject(poolName))
        {
            ObjectPoolManager.inst.ReturnToPool(gameObject, 0.0f);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
