// Stand-in for the laser beam effect's line (BeamLine), written for this project so the game builds and runs without
// the effects asset. It only keeps the point the beam is aimed at.
using UnityEngine;

public class BeamLine : MonoBehaviour
{
    public Vector3 Target;
}
