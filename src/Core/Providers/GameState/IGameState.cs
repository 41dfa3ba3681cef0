/*
 * Declares the game modes and splits mode access into a read-only observable side and a setter
 * side, both implemented by GameState.
 */
using UniRx;

namespace Core.Providers.GameState
{
    /// <summary>
    /// InputService enables Gameplay for Play, Menu for Ui, every map for EveryThing and only
    /// Special for None.
    /// </summary>
    public enum GameMode
    {
        None, 
        Play, 
        Ui,
        EveryThing
    }

    public interface IGameStateProvider
    {
        IReadOnlyReactiveProperty<GameMode> CurrentMode { get; }
    }

    public interface IGameStateController
    {
        void SetMode(GameMode mode);
    }
}
