/*
 * Takes install and active game-state values through GameStateLog. Every branch is empty, as is
 * Init, so calls have no effect.
 */
using UnityEngine;

public class GameLogManager : Singleton<GameLogManager>
{
    public enum GameState
    {
        Install = 1,
        Active = 2,
    }

    public GameLogManager() { }
    ~GameLogManager() { }

    public void Init()
    {

    }

    public void GameStateLog(GameState state)
    {
        switch (state)
        {
            case GameState.Install:
                {
                    break;
                }
            case GameState.Active:
                {
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
}
