/*
 * Keeps the running score report and the current GameSession for one game. ResetValues starts a
 * fresh session and report; the report methods then record items by id, attempts and results on
 * the current item, correct and wrong counts, and clamped coin and gem totals, and
 * CompletionStatus judges the outcome from the correct count and the injected Timer. Every report
 * method dereferences report, which only InitReport creates, so ResetValues must run before any of
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

using Template.Helpers;

namespace Template.WhoIs
{
    public class GameManager
    {
        public GameSession gameSession = new GameSession();
        private GameSettings gameSettings;

        private Timer timer;
        public Report report;
        public ReportItem currentReportItem;

        [HideInInspector]
        public bool isAnimating;
        
        [HideInInspector]
        public int userCoins;

        public Settings settings;

        private ContentManager contentManager;

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool runAlone;
            public bool useLoginManager;            
            public bool useAvatarManager;
            public string defaultUserName;
            public bool useGameDifficultySelect;
            public GameDifficulty defaultGameDifficulty;
            public bool demo;
            public int totalQuestions;
            public bool enableTestUI;
            public int minClampReward;
            public int maxClampReward;
            public List<int> demoUnits = new List<int>();
            public List<RewardSet> rewardSets = new List<RewardSet>();
            public List<DifficultySet> difficultySets = new List<DifficultySet>();
            public List<GameDifficultySet> gameDifficultySets = new List<GameDifficultySet>();
            /// <summary>
            /// Each of the three lookups returns the first set with a matching key, or null when
            /// none matches.
            /// </summary>
            public RewardSet ReturnRewardSet(string description)
            {
                return rewardSets.FirstOrDefault(set => set.description == description);
            }
            public DifficultySet ReturnDifficultySet(string description)
            {
                return difficultySets.FirstOrDefault(set => set.description == description);
            }
            public GameDifficultySet ReturnGameDifficultySet(GameDifficulty gameDifficulty)
            {
                return gameDifficultySets.FirstOrDefault(set => set.gameDifficulty == gameDifficulty);
            }
        }

        [Inject]
        public void Construct(Settings settings, GameSettings gameSettings, StateManager stateManager, Timer timer, ContentManager contentManager)
        {
            this.settings = settings;
            this.gameSettings = gameSettings;
            this.timer = timer;
            this.contentManager = contentManager;
        }

        public void ResetValues()
        {
            // A new GameSession means newGame and perfectLevel start true again and all counters
            // return to zero.
            gameSession = new GameSession();
            InitReport();
        }

        private void InitReport()
        {
            report = new Report();
            report.startDateTime = System.DateTime.Now;
        }

        /// <summary>
        /// Keeps item ids unique: if an item with the same id is already recorded, that existing
        /// item becomes current and the argument is discarded.
        /// </summary>
        public void AddReportItem(ReportItem reportItem)
        {
            ReportItem exists = ReturnReportItem(reportItem.itemId);
            if (exists == null)
            {
                report.items.Add(reportItem);
                currentReportItem = reportItem;
                    }
          else
                currentReportItem = exists;
        }

        /// <summary>
        /// Makes the item with this id current, creating and adding an empty one when none exists
        /// yet.
        /// </summary>
        public void SelectReportItem(int itemId)
        {
            ReportItem selected = ReturnReportItem(itemId);
            if (selected != null)
                currentReportItem = selected;
            else
                AddReportItem(new ReportItem(itemId));
        }
        /// <summary>
        /// Results and attempts attach to whichever item was made current last, through
        /// AddReportItem or SelectReportItem; without one they are only logged as warnings.
        /// </summary>
        public void UpdateReportItem(string result)
        {
            if (currentReportItem != null)
                currentReportItem.result = result;
            else
                Debug.LogWarning("Not current Report Item");
        }
        public ReportItem ReturnReportItem(int itemId)
        {
            // An item's id is taken as the first element of its ReturnValues(), unboxed to int;
            // returns null when no item matches.
            return (ReportItem)report.items.FirstOrDefault(item => (int)item.ReturnValues()[0] == itemId);
        }

        public void AddReportAttempt(Attempt attempt)
        {
            if (currentReportItem != null)
                currentReportItem.attempts.Add(attempt);
            else
                Debug.LogWarning("No ReportItem for attempt: "+attempt.ToString());
        }
        public void CorrectAnswer()
        {
            report.correct++;
        }
        public void WrongAnswer()
        {
            report.wrong++;
        }
        /// <summary>
        /// Passes the set's score, coins and gems through AddReward one by one, so each is clamped
        /// separately.
        /// </summary>
        public void AddRewardSet(RewardSet rewardSet)
        {
            AddReward(RewardType.score, rewardSet.score);
            AddReward(RewardType.coins, rewardSet.coins);
            AddReward(RewardType.gems, rewardSet.gems);
        }

        /// <summary>
        /// Only coins and gems change the report; any other type is at most logged. The new total
        /// is clamped to [minClampReward, maxClampReward]: coins 90 plus 20 with bounds 0 and 100
        /// gives 100, while adding -120 gives 0.
        /// </summary>
        public void AddReward(RewardType rewardType, int value)
        {
            if (settings.debugOn)
                Debug.Log("Reward " + rewardType.ToString() + ": " + value.ToString());
            if (rewardType == RewardType.coins)
            {
                report.coins = Mathf.Clamp(report.coins + value, settings.minClampReward, settings.maxClampReward);
                if (settings.debugOn)
                    Debug.Log("Total Clamped value: "+report.coins);
            }            
            else if (rewardType == RewardType.gems)
            {
                report.gems = Mathf.Clamp(report.gems + value, settings.minClampReward, settings.maxClampReward);
                if (settings.debugOn)
                    Debug.Log("Total Clamped value: " + report.gems);
            }            
           
        }
        public void GameEnded(CompleteCondition completeCondition)
        {
            report.completeCondition = completeCondition.ToString();
        }
        /// <summary>
        /// Completed only when at least one answer was correct and the timer still reads above
        /// zero; 3 correct with the timer at 0 gives incomplete, as does 0 correct with time left.
        /// </summary>
        public CompleteCondition CompletionStatus(GameSession game)
        {
            if (report.correct != 0 && timer.ReturnTimer() > 0)
                return CompleteCondition.completed;
            else
                return CompleteCondition.incomplete;
        }
    }
}
