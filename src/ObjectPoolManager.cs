 /*
  * Scene singleton holding named pools, all initialised in Awake; GetPool returns the first pool
  * with that name, or null if none matches.
  */
 using System.Collections.Generic;
using System.Linq;

public class ObjectPoolManager : UnityEngine.MonoBehaviour
{
    public static ObjectPoolManager Instance { get; private set; }
    public List<ObjectPool> Pools = new List<ObjectPool>();

    private void Awake()
    {
        Instance = this;

        foreach (var pool in Pools)
        {
            pool.Init();
        }
    }

    public static ObjectPool GetPool(string name)
    {
        return Instance.Pools.FirstOrDefault(cur => cur.Name == name);
    }

    public static void ReturnToPool(UnityEngine.GameObject gameObject)
    {
        if (gameObject == null)
            return;

        gameObject.SetActive(false);
        // Detaching and deactivating make activeInHierarchy false, so the owning pool's
        // GetPooledObject can hand the object out again.
        gameObject.transform.SetParent(null);
        gameObject.transform.rotation = UnityEngine.Quaternion.identity;
        gameObject.transform.position = UnityEngine.Vector3.zero;
    }
}
