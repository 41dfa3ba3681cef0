/*
 * Pointer target contract; hover callbacks default to doing nothing.
 */
namespace UIScene.Interfaces
{
    public interface IInteractable
    {
        void Interact(bool active);
        void OnHoverEnter() { }
        void OnHoverExit() { }
    }
}
