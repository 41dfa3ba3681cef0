using GameScene.LocalProviders.CameraState;
using GameScene.LocalProviders.PickUpState;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace GameScene.CompasSystem
{
    /// <summary>
    /// Each frame yaws the compass arrow by the signed angle from the camera's flat facing to the
    /// flat direction of the active pickup.
    /// </summary>
    public class CompasService : ITickable
    {
        private readonly CompasView _compasView;
        private readonly ICameraStateProvider _cameraStateProvider;
        private readonly IPickUpStateProvider _pickUpStateProvider;

        [Inject]
        public CompasService(CompasView compasView, ICameraStateProvider cameraStateProvider,
            IPickUpStateProvider pickUpStateProvider)
        {
            _compasView = compasView;
            _cameraStateProvider = cameraStateProvider;
            _pickUpStateProvider = pickUpStateProvider;
        }

        public void Tick()
        {
            var pickUp = _pickUpStateProvider.ActivePickUp.Value;
            if (pickUp == null) return;

            Transform cameraTransform = _cameraStateProvider.ActiveCamera.Value.transform;
            Vector3 forward = cameraTransform.forward;
            forward.y = 0f;
            Vector3 toPickUp = pickUp.transform.position - cameraTransform.position;
            toPickUp.y = 0f;

            // Positive is clockwise seen from above, so a pickup to the right turns the arrow right.
            float angle = Vector3.SignedAngle(forward, toPickUp, Vector3.up);
            _compasView.arrow.localRotation = Quaternion.Euler(0f, angle, 0f);
        }
    }
}
