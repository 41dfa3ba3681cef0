/*
 * Lists the scene modes that SceneState holds and publishes, starting at None.
 */
using UniRx;

public enum SceneMode
{
    None,
    First,
    Second,
    Third,
    Fourth,
    Menu,
    Game
}
