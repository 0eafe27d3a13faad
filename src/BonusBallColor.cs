/*
 * Pairs a ribbon color with a ball color, each as 8-bit-per-channel RGBA.
 */
using UnityEngine;

public struct BonusBallColor
{
    public Color32 ribbon;
    public Color32 ball;
}
