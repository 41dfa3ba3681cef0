// Stand-in for Cinemachine (not Cinemachine itself): a camera that sits on its Follow target's pose.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineCamera : MonoBehaviour
    {
        public Transform Follow { get; set; }

        private void LateUpdate()
        {
            if (!Follow) return;
            transform.position = Follow.position;
            transform.rotation = Follow.rotation;
        }
    }
}
