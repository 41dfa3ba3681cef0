/*
 * Holds the player's CharacterController and camera follow target; Start takes the controller from
 * the same object if it is unassigned, and only logs an error when the follow target is missing.
 */
using UniRx;
using UnityEngine;
using VContainer;
using GameScene.LocalProviders.PlayerState;

namespace GameScene.Views
{
    [RequireComponent(typeof(CharacterController))]
    public class PlayerView : MonoBehaviour
    {
        public CharacterController controller;

        [Header("Camera Target")]
        public Transform cameraFollowTarget;

        public void Start()
        {
            if (controller == null) controller = GetComponent<CharacterController>();
            if (cameraFollowTarget == null) Debug.LogError("PlayerView requires a cameraFollowTarget component.");
        }
    }
}
