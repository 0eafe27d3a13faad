/*
 * Lets other components or UI events deactivate this object or destroy its parent.
 */
using UnityEngine;

public class GameObjectController : MonoBehaviour
{
    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void DestroyParent()
    {
        Destroy(transform.parent.gameObject);
    }
}
