/*
 * Makes a trail segment's collider a trigger that starts disabled, then lets callers separately
 * switch the collider and an active flag. A player-tagged object entering the trigger gets its
 * name logged only when both are on.
 */
using UnityEngine;

namespace Global.Views
{
    public class TrailSegmentView : MonoBehaviour
    {
        [SerializeField] private Collider segmentCollider;
        
        private bool _isActive;

        private void Awake()
        {
            if (segmentCollider == null)
            { 
                segmentCollider = GetComponent<Collider>();
            }

            // With no collider assigned or found on this object, setup stops here and
            // SetColliderActive later does nothing.
            if (segmentCollider == null) return;
            
            segmentCollider.isTrigger = true;
            segmentCollider.enabled = false;
        }

        public void SetColliderActive(bool state)
        {
            if (segmentCollider != null)
            {
                segmentCollider.enabled = state;
            }
        }

        public void SetSegmentActive(bool active)
        {
            _isActive = active;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only print if this specific segment is active
            if (!_isActive) return;
            
            if (other.CompareTag("Player"))
            {
                Debug.Log(other.gameObject.name);
            }
        }
    }
}
