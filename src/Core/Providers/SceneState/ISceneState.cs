/*
 * The read side exposes the current SceneMode reactively; the write side sets it.
 */
using UniRx;

namespace Core.Providers.SceneState
{
    public interface ISceneStateProvider
    {
        IReadOnlyReactiveProperty<SceneMode> CurrentMode { get; }
    }

    public interface ISceneStateController
    {
        void SetMode(SceneMode mode);
    }
}
