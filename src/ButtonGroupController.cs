/*
 * Caches its direct children once in Awake, so ResetChildButtonPositions moves only those children
 * to the world origin and ignores any added later.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonGroupController : MonoBehaviour
{
    private List<Transform> _children;

    void Awake()
    {
        _children = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            _children.Add(transform.GetChild(i));
        }
    }

    public void ResetChildButtonPositions()
    {
        foreach (var child in _children)
        {
            child.position = Vector3.zero;
        }
    }
}
