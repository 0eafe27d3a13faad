/*
 * Computes from the main orthographic camera the view's half width and half height in world units,
 * and the horizontal spawn range inset by GameManager's margins. A static constructor builds the
 * single Instance the first time the class is used. Camera.main and GameManager.Instance must
 * therefore exist at that moment, and the values are not recomputed later.
 */
using UnityEngine;

public class ScreenHelper
{
    public ScreenHelper()
    {
        var mainCamera = Camera.main;

        CameraHeightHalfInUnits = mainCamera.orthographicSize;
        CameraWidthHalfInUnits = CameraHeightHalfInUnits * mainCamera.aspect;
        // Example: orthographicSize 5 and aspect 0.5 give half width 2.5; left margin 0.5 and
        // right margin 0.3 give a spawn range from -2.0 to 2.2.
        MinSpawnPositionX = -(CameraWidthHalfInUnits - GameManager.Instance.SpawnZoneMarginLeft);
        MaxSpawnPositionX = CameraWidthHalfInUnits - GameManager.Instance.SpawnZoneMarginRight;
    }

    static ScreenHelper()
    {
        Instance = new ScreenHelper();
    }

    public static ScreenHelper Instance { get; private set; }

    public float CameraWidthHalfInUnits { get; private set; }
    public float CameraHeightHalfInUnits { get; private set; }

    public float MinSpawnPositionX { get; private set; }
    public float MaxSpawnPositionX { get; private set; }

    public float Right
    {
        get { return CameraWidthHalfInUnits; }
    }

    public float Left
    {
        get { return -CameraWidthHalfInUnits; }
    }

    public float Top
    {
        get { return CameraHeightHalfInUnits; }
    }

    public float Bottom
    {
        get { return -CameraHeightHalfInUnits; }
    }

    internal static bool IsInGameArea(Vector3 position)
    {
        // Only the left, right and top edges are tested, so any y below the top counts as inside,
        // even below the bottom edge.
        return position.x > -Instance.CameraWidthHalfInUnits
            && position.x < Instance.CameraWidthHalfInUnits
            && position.y < Instance.CameraHeightHalfInUnits;
    }
}
