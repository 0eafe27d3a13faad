/*
 * Spins the object about the negative z axis at 10 degrees per second, whatever the frame rate.
 */
using UnityEngine;

public class RotateScript : MonoBehaviour
{
    private float _speed = 10f;

    void Update()
    {
        transform.Rotate(Vector3.back * Time.deltaTime * _speed);
    }
}
