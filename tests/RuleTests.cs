/*
 * These tests check single game rules by calling the managers directly instead of clicking through
 * the panels. Some of them resolve the managers from a started game; others construct a manager
 * with its settings by hand. They cover user names, report items and the coin cap, question order
 * and recycling, the initial lock state of saved levels, and the defaults given to levels missing
 * from a save.
 */
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using Template.WhoIs;
using Xunit;

namespace WhoIs.Tests
{
    public class RuleTests
    {
        [Fact]
        public void UserNamesAreTrimmedBeforeTheDuplicateCheck()
        {
            using var play = new Play();
            var loginManager = play.game.Resolve<LoginManager>();
            Assert.True(loginManager.AddUser(" Ann "));
            // " Ann " is stored trimmed, so "Ann" counts as a duplicate and is refused; the newly
            // added user becomes the active one.
            Assert.False(loginManager.AddUser("Ann"));
            Assert.Equal(new[] { "Player", "Ann" }, loginManager.ReturnUserNames());
            Assert.Equal("Ann", loginManager.ReturnActiveUserName());
        }

        [Fact]
        public void ReportItemsAreKeptOncePerId_AndCoinsClampAtTheMaximum()
        {
            using var play = new Play();
            var gameManager = play.game.Resolve<GameManager>();
            gameManager.ResetValues();
            gameManager.AddReportItem(new ReportItem(7));
            gameManager.AddReportAttempt(new Attempt("Zeus", "wrong"));
            // Adding a second item with id 7 keeps the first one, and both attempts end up on that
            // single item.
            gameManager.AddReportItem(new ReportItem(7));
            gameManager.AddReportAttempt(new Attempt("Hera", "correct"));
            Assert.Single(gameManager.report.items);
            Assert.Equal(2, gameManager.ReturnReportItem(7).attempts.Count);

            gameManager.AddReward(RewardType.coins, 20000);
            // Adding 20000 coins leaves the report at 9999, the cap.
            Assert.Equal(9999, gameManager.report.coins);
            // With no answers recorded, the session counts as incomplete.
            Assert.Equal(CompleteCondition.incomplete, gameManager.CompletionStatus(gameManager.gameSession));
        }

        [Fact]
        public void QuestionsComeInOrder_AndRunOutUnlessRecycled()
        {
            var dataManager = new DataManager();
            // The DataManager is built with default settings just to satisfy the ContentManager.
            dataManager.Construct(new DataManager.Settings());
            var settings = new ContentManager.Settings { randomItemOrder = false };
            var contentManager = new ContentManager();
            contentManager.Construct(dataManager, settings);
            var questions = new List<QuestionData> { new QuestionData { questionId = 1 }, new QuestionData { questionId = 2 } };
            // With random order off, questions come in the order of this list.
            contentManager.PrepareLesson(new LevelData { questions = questions });

            Assert.Equal(1, contentManager.SelectNextItem().questionId);
            Assert.Equal(2, contentManager.SelectNextItem().questionId);
            Assert.True(contentManager.IsLastItem());
            // After the last question, SelectNextItem returns null rather than wrapping around.
            Assert.Null(contentManager.SelectNextItem());
            settings.recycleItems = true;
            // The settings object is shared by reference, so turning recycling on here makes the
            // next pick start again from question 1 without preparing the lesson again.
            Assert.Equal(1, contentManager.SelectNextItem().questionId);
            // Selecting questions does not remove them from the lesson's list.
            Assert.Equal(2, questions.Count);
        }

        [Fact]
        public void NewSavedDataLocksOnlyBonusLevels_AndCountsUnitsAndTheWholeCollection()
        {
            var levels = new List<LevelData> { new LevelData(1, 1, "EASY", "standard"), new LevelData(2, 1, "EASY", "standard"), new LevelData(3, 1, "EASY", "bonus"), new LevelData(4, 2, "EASY", "standard") };
            var saved = new UserSavedData(0, "Ann", levels);
            // Only the level whose type is "bonus" starts locked; the standard levels start
            // unlocked.
            Assert.Equal(new[] { false, false, true, false }, saved.levels.Select(level => level.locked));

            saved.levels.Take(3).ToList().ForEach(level => level.status = LevelStatus.completed.ToString());
            // Unit 1 counts as completed once its three levels, the bonus one included, are
            // completed; unit 2 still has level 4 open.
            Assert.True(saved.IsUnitCompleted(1));
            Assert.False(saved.IsUnitCompleted(2));
            Assert.False(saved.LastLevelForCompletion());
            saved.levels[3].status = LevelStatus.completedPerfect.ToString();
            // A level marked completedPerfect also counts as completed, so with level 4 done the
            // whole collection is complete.
            Assert.True(saved.LastLevelForCompletion());
        }

        [Fact]
        public void LevelsPastTheSavedOnesGetLockedIncompleteDefaults()
        {
            using var play = new Play();
            play.Click("loginButton", "playButton");
            var levelManager = play.game.Resolve<LevelManager>();
            var saved = play.game.Resolve<LoginManager>().activeUserData;
            // Only the first two saved levels are passed in, so the remaining levels must get
            // defaults.
            levelManager.UpdateLevels(new UserSavedData { levels = saved.levels.Take(2).ToList() });

            var level = levelManager.levels[5].levelSavedData;
            // Index 5 is the sixth level, which gets levelId 6 in unit 1, locked, with the status
            // "incomplete".
            Assert.Equal((1, 6, true, "incomplete"), (level.unitId, level.levelId, level.locked, level.status));
        }
    }
}
