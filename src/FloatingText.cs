/*
 * Destroy removes the parent object, so this object and its siblings go with it.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(transform.parent.gameObject);
    }
}
