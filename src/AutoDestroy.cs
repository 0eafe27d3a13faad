/*
 * Destroys its own game object DestroyTime seconds after it starts, two by default.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {

    public float DestroyTime = 2;
    void Start () {
        Destroy(this.gameObject, DestroyTime);
    }
}
