 /*
  * Serializable start and end points stored as two public Vector3 fields.
  */
 using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class Line
{
    public Vector3 Start;
    public Vector3 End;
}
