/*
 * Exposes the currently targeted IInteractable as a reactive property.
 */
using UIScene.Interfaces;
using UniRx;

namespace UIScene.RaycastSystem
{
    public interface IRaycastService
    {
        IReadOnlyReactiveProperty<IInteractable> CurrentTarget { get; }
    }
}
