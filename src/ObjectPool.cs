 /*
  * Reusable GameObjects cloned from one template: Init fills the pool with inactive clones, and
  * GetPooledObject hands out the first inactive one, growing by one clone when CanGrow allows. An
  * object is free again once deactivated, as ObjectPoolManager.ReturnToPool does; Init must run
  * before the pool is used.
  */
 using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Object = UnityEngine.Object;
using GameObject = UnityEngine.GameObject;

[Serializable]
public class ObjectPool
{
    public string Name;
    public int PoolSize = 5;
    public bool CanGrow;
    public GameObject PooledObject;

    private List<GameObject> _pool;

    public ReadOnlyCollection<GameObject> Pool { get { return _pool.AsReadOnly(); } }

    public void Init()
    {
        _pool = new List<GameObject>();
        // With the template inactive, each clone also starts inactive.
        PooledObject.SetActive(false);

        for (int i = 0; i < PoolSize; i++)
        {
            GameObject obj = Object.Instantiate(PooledObject);
            obj.SetActive(false);
            obj.transform.position = UnityEngine.Vector3.zero;
            obj.transform.rotation = UnityEngine.Quaternion.identity;
            _pool.Add(obj);
        }
    }

    public GameObject GetPooledObject()
    {
        // Iterates a copy so that destroyed entries, which Unity's == reports as null, can be
        // removed during the loop.
        foreach (var obj in _pool.ToList())
        {
            if (obj == null)
            {
                UnityEngine.Debug.LogErrorFormat("Null found in ObjectPool '{0}'.", Name);
                _pool.Remove(obj);
            }
            else if (!obj.activeInHierarchy)
            { 
                // The caller must activate the object, or the next call returns it again.
                return obj;
            }
        }

        if (CanGrow)
        {
            GameObject obj = Object.Instantiate(PooledObject);
            obj.SetActive(false);
            _pool.Add(obj);
            return obj;
        }

        return null;
    }
}
