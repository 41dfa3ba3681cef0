/*
 * Shows textPrefab for modes whose underlying enum value is greater than First's and hides it
 * otherwise, checked at Start and on every mode change; the subscription ends with this object.
 */
using Core.Providers.SceneState;
using UnityEngine;
using VContainer;
using UniRx;

namespace UIScene.Views
{
    public class TextView3 : MonoBehaviour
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
            _sceneStateProvider.CurrentMode.Subscribe(HandleStateChange).AddTo(this);
        }
    
        private void HandleStateChange(SceneMode mode)
        {
            var isActive = mode > SceneMode.First;
            textPrefab.SetActive(isActive);
        }
    }
}
