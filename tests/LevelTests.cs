/*
 * Tests of level selection, each driving a new Play: the user line and coin count, bonus level
 * locks and their coin price, and the difficulty choice that sets a standard level's time.
 */
using System.IO;
using Template.Helpers;
using Template.WhoIs;
using UnityEngine.UI;
using Xunit;

namespace WhoIs.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Gives the name of the Image sprite on the named object, or null when that Image has no
        /// sprite set.
        /// </summary>
        static string Sprite(Play play, string name) => play.game.Find(name).GetComponent<Image>().sprite?.name;

        [Fact]
        public void LevelSelectionShowsUserCoinsDifficultyUnitsAndLevelStatus()
        {
            using var play = new Play();
            play.NewUser("Ann", difficulty: "medium");
            play.Click("playButton");
            // A new medium user starts at 0 coins. A bonus level shows the locked sprite and its
            // lock, and a standard level's status stays hidden until it is completed.
            Assert.Equal("Ann", play.Text("levelUsername"));
            Assert.Equal("0", play.Text("coinsTxt"));
            Assert.Equal("Difficulty: Medium", play.Text("difficultyTxt"));
            Assert.Equal("The heroes", play.Text("unit2Title"));
            Assert.Equal("Level", play.Text("unit1Level1Txt"));
            Assert.Equal("Bonus level", play.Text("unit1Level3Txt"));
            Assert.Equal("level-bonus-locked", Sprite(play, "unit1Level3"));
            Assert.True(play.Shown("unit1Level3Lock"));
            Assert.False(play.Shown("unit1Level1Status"));

            play.Click("collectionButton");
            Assert.True(play.Shown("collectionPanel"));
            // Each back button steps one screen: from the collection to level selection, then from
            // level selection to the menu.
            play.Click("collectionBackButton", "levelBackButton");
            Assert.True(play.Shown("menuPanel"));
        }

        [Fact]
        public void ABonusLevelUnlocksOnlyAfterTheUnitsStandardLevels_ForItsPrice()
        {
            using var play = new Play();
            play.Click("loginButton", "playButton", "unit1Level3");
            // Before the unit's standard levels are done, the unlock message offers only OK. While
            // it is open, the other level buttons are covered by levelBlocker.
            Assert.Equal("Complete the standard levels of this unit first.", play.Text("unit1UnlockMessage"));
            Assert.False(play.Shown("unit1UnlockYes"));
            Assert.Equal("unit1Level2 is covered by levelBlocker", play.game.Click("unit1Level2"));
            play.Click("unit1UnlockOk");

            foreach (var level in new[] { "unit1Level1", "unit1Level2" })
            {
                play.OpenLevel(level);
                play.Reply(true);
                play.Reply(false);
                play.Reply(false);
                play.Click("okButton");
            }
            // Completing both standard levels with one right reply of three leaves 0 coins, so the
            // next unlock try asks for more coins.
            Assert.Equal("0", play.Text("coinsTxt"));
            play.Click("unit1Level3");
            Assert.Equal("You need more coins to unlock this level.", play.Text("unit1UnlockMessage"));
            play.Click("unit1UnlockOk");

            // A perfect replay brings 50 coins, enough for the 30-coin price. No keeps the lock
            // and the 50 coins. Yes takes 50 − 30 = 20, swaps the sprite to unlocked and saves the
            // 20 coins to Player.json.
            play.OpenLevel("unit1Level1");
            play.Reply(true);
            play.Reply(true);
            play.Reply(true);
            play.Click("okButton", "unit1Level3");
            Assert.Equal("Unlock the bonus level of unit 1 for 30 coins?", play.Text("unit1UnlockMessage"));
            play.Click("unit1UnlockNo");
            Assert.True(play.Shown("unit1Level3Lock"));
            Assert.Equal("50", play.Text("coinsTxt"));

            play.Click("unit1Level3", "unit1UnlockYes");
            Assert.False(play.Shown("unit1Level3Lock"));
            Assert.Equal("level-bonus-unlocked", Sprite(play, "unit1Level3"));
            Assert.Equal("20", play.Text("coinsTxt"));
            Assert.Contains("\"coins\": 20", File.ReadAllText(Path.Combine(play.dataPath, "Users", "Player.json")));
        }

        [Fact]
        public void AStandardLevelAsksItsDifficulty_WhichSetsItsTime_AndClosingStartsNothing()
        {
            using var play = new Play();
            play.Click("loginButton", "playButton", "unit2Level1");
            // Each difficulty button states its time and coin change, and closing the panel starts
            // no play panel.
            Assert.Equal("Easy: 90 s, -10% coins", play.Text("difficulty-easy"));
            Assert.Equal("Medium: 60 s, no coins", play.Text("difficulty-medium"));
            Assert.Equal("Hard: 45 s, +20% coins", play.Text("difficulty-hard"));
            play.Click("difficultyCloseButton");
            Assert.False(play.Shown("difficultySelectionPanel"));
            Assert.False(play.Shown("playPanel"));

            play.Click("unit2Level1", "difficulty-medium");
            Assert.True(play.Shown("playPanel"));
            // Medium's 60 s is held in the Timer as 60 × 1000 = 60000, while the timer text shows
            // 60.
            Assert.Equal(60000, play.game.Resolve<Timer>().totalTime);
            Assert.Equal("60", play.Text("timerTxt"));
        }
    }
}
