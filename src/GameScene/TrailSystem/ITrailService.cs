/*
 * Contract for a trail that can be switched on or off, reset per loop, tested against points, and
 * reports player collisions.
 */
using System;
using UniRx;
using UnityEngine;

namespace GameScene.TrailSystem
{
    public interface ITrailService
    {
        IObservable<Unit> OnPlayerCollision { get; }

        void SetTrailActive(bool active);

        void ResetLoop(bool saveGhost = true);

        bool IsPointInsideTrail(Vector3 point, float checkRadius);
    }
}
