/*
 * Loads the scene named in the world settings when OnClick is called, using the scene service and
 * settings injected through Construct; only the scene name is passed.
 */
using Core.Settings;
using Core.Systems.SceneSystem;
using UnityEngine;
using VContainer;

namespace MainMenuScene.MainMenu
{
    public class StartButton : MonoBehaviour
    {
        private ISceneService _sceneService;
        private WorldSettingsSo _worldSettingsSo;

        [Inject]
        private void Construct(ISceneService sceneService, WorldSettingsSo worldSettings)
        {
            _sceneService = sceneService;
            _worldSettingsSo = worldSettings;
        }

        public void OnClick()
        {
            _sceneService.LoadScene(_worldSettingsSo.sceneName);
        }
    }
}
