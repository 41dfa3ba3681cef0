/*
 * Marks a spawn position; its id matches a scene's entrance id.
 */
using UnityEngine;

namespace Global.Views.Scene
{
    public class SpawnPointView : MonoBehaviour
    {
        public string id;
    }
}
