/*
 * Quits the application on any Interact call, press or release alike.
 */
using UIScene.Interfaces;
using UnityEngine;

namespace UIScene.Views
{
    public class QuitDoorView : MonoBehaviour, IInteractable
    {
        public void Interact(bool active)
        {
            Application.Quit();
        }
    }
}
