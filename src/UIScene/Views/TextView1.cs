/*
 * Hides textPrefab as soon as the scene mode is anything but None, including at Start if the mode
 * already is. Nothing here shows it again, and the subscription is tied to this object's lifetime.
 */
using Core.Providers.SceneState;
using UnityEngine;
using VContainer;
using UniRx;

namespace UIScene.Views
{
    public class TextView1 : MonoBehaviour
    {
        private ISceneStateProvider _sceneStateProvider;
    
        [SerializeField] private GameObject textPrefab;

        [Inject]
        private void Construct(ISceneStateProvider sceneStateProvider)
        {
            _sceneStateProvider = sceneStateProvider;
        }

        private void Start()
        {
            _sceneStateProvider.CurrentMode.Subscribe(mode => HandleStateChange(mode != SceneMode.None)).AddTo(this);
        }
    
        private void HandleStateChange(bool active)
        {
            if (!active) return;
        
            textPrefab.SetActive(false);
        }
    }
}
