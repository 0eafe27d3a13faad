/*
 * Moves this object to the world origin on request.
 */
using UnityEngine;

public class TransformController : MonoBehaviour
{
    public void ResetPosition()
    {
        this.transform.position = Vector3.zero;
    }
}
