/*
 * Exposes a spawn collider, taken from the same object on Start if it is unassigned.
 */
using UnityEngine;

namespace GameScene.Views
{
    public class SpawnView : MonoBehaviour
    {
        public Collider collider;

        public void Start()
        {
            if (collider == null) collider = GetComponent<Collider>();
        }
    }
}
