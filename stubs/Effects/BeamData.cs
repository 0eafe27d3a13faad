// Stand-in for the laser beam effect's colour holder (BeamData), written for this project so the game builds and runs
// without the effects asset.
using UnityEngine;

public class BeamData : MonoBehaviour
{
    public Color BeamColor;

    /// <summary>Takes over the other beam's colour.</summary>
    public void Init(BeamData other)
    {
        BeamColor = other.BeamColor;
    }
}
