/*
 * Builds the menu scene's container: the inspector-assigned sliders, cameras, settings view and
 * text views go to the builder as components, followed by the raycast, camera control and menu
 * services.
 */
using Core.VContainer;
using Unity.Cinemachine;
using UIScene.CameraControlSystem;
using UIScene.MenuSystem;
using UIScene.RaycastSystem;
using UIScene.Views;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace UIScene
{
    public class MainMenuLifetimeScope : LifetimeScope
    {
        public MainSliderView startMainSliderView;
        public MainMenuSettingsView mainMenuSettingsView;
        public Camera camera;
        public CinemachineCamera cinemachineCamera;
        public TextView1 textView1;
        public TextView2 textView2;
        public TextView3 textView3;

        protected override void Configure(IContainerBuilder builder)
        {
            //Views
            builder.BindComponent(startMainSliderView);
            // RaycastService's constructor takes a Camera; this is the one the scope provides.
            builder.BindComponent(camera);
            builder.BindComponent(cinemachineCamera);
            builder.BindComponent(mainMenuSettingsView);
            builder.BindComponent(textView1);
            builder.BindComponent(textView2);
            builder.BindComponent(textView3);

            //Systems
            builder.Bind<RaycastService>();

            builder.Bind<CameraControlService>();
            builder.Bind<MenuController>();
        }
    }
}
