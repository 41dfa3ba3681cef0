/*
 * Points the scene's Cinemachine camera at the active player: Start subscribes to the injected
 * player state so each non-null player becomes the Follow target, then registers this view with
 * the camera state controller. The subscription lives in a disposable bag that is released on
 * destroy.
 */
using GameScene.LocalProviders.CameraState;
using GameScene.LocalProviders.PlayerState;
using Unity.Cinemachine;
using UnityEngine;
using VContainer;
using UniRx;

namespace GameScene.Views
{
    [RequireComponent(typeof(CinemachineCamera))]
    public class CameraView : MonoBehaviour
    {
        public CinemachineCamera camera;
        
        [Inject] private IPlayerStateProvider _playerStateProvider;
        [Inject] private ICameraStateController _cameraStateController;
        
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
    
        private void Start()
        {
            // Falls back to the required component when the field is unassigned.
            if (camera == null) camera = GetComponent<CinemachineCamera>();
            
            _playerStateProvider.ActivePlayer
                .Where(player => player != null)
                .Subscribe(player =>
                {
                    camera.Follow = player.cameraFollowTarget;
                }).AddTo(_disposables);
            
            _cameraStateController.SetActiveCamera(this);
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
        }
    }
}
