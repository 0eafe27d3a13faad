// Stand-in for the DOTween plugin's DOTweenPath component, written for this project.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// On Start, moves its own transform along a Catmull-Rom curve from where it is at that moment
    /// through the waypoints, each taken relative to that start position.
    /// </summary>
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;

        private Tween tween;

        private void Start()
        {
            var start = transform.position;
            var points = new Vector3[wps.Count];
            for (var i = 0; i < points.Length; i++)
            {
                points[i] = start + wps[i];
            }
            tween = transform.DOPath(points, duration, PathType.CatmullRom).SetEase(easeType);
        }

        private void OnDestroy()
        {
            if (tween != null)
            {
                tween.Kill();
            }
        }
    }
}
