/*
 * Plain serializable data: GameDifficultySet ties a difficulty to a locale key, DifficultySet
 * holds a time and score percentage looked up by description in GameManager.Settings, and
 * GameSession holds per-game state that GameManager.ResetValues replaces with a new instance.
 */
using UnityEngine; 

namespace Template.WhoIs
{
    [System.Serializable]
    public class GameDifficultySet
    {
        public GameDifficulty gameDifficulty;
        public string localeKey;
    }

    [System.Serializable]
    public class DifficultySet
    {
        public string description;
        public int time;
        public int scorePercentage;
    }

    public class GameSession
    {
        public bool newGame = true;
        public int questionCounter;
        public bool perfectLevel = true;
        public int score;
        public int coins;
        public bool useTimeHelp;
        public bool timeUp;
        public int coinsPenalty;
        public DifficultySet difficultySet;
        public Level level;
    }
}
