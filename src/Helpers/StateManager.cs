namespace Template.Helpers
{
    /// <summary>
    /// Keeps the coarse game state that the scene states switch; other parts read it, e.g. the
    /// timer counts only while in game.
    /// </summary>
    public class StateManager
    {
        public GameState gameState = GameState.intro;
        public GameState previousGameState = GameState.intro;

        public void SwitchState(GameState gameState)
        {
            previousGameState = this.gameState;
            this.gameState = gameState;
        }
    }
}
