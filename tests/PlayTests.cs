/*
 * These tests drive whole runs of a level through the Play helper and check what the player would
 * see. They check the timer, the question counter, the coin total and the results panel, along
 * with the three helpers and the options panel. Each test starts from a fresh save folder, logs in
 * as the default user and opens the first level of unit 1. The expected numbers build on one
 * another: a correct answer adds 5 seconds and 10 coins, and a wrong one takes away 5 seconds and
 * 5 coins. The tests also read the JSON files that the game writes into that save folder.
 */
using System.IO;
using System.Linq;
using Template.Helpers;
using Template.WhoIs;
using UnityEngine.UI;
using Xunit;

namespace WhoIs.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Reads the countdown as whole seconds; int.Parse throws if the timer text is ever not a
        /// plain integer.
        /// </summary>
        static int Seconds(Play play) => int.Parse(play.Text("timerTxt"));

        [Fact]
        public void ALevelShowsItsQuestionsAndCountsEachAnswer_ThenResults()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.OpenLevel("unit1Level1");
            Assert.Equal("1. The gods", play.Text("playUnitTxt"));
            Assert.Equal("Level", play.Text("playLessonTxt"));
            Assert.Equal("1/3", play.Text("questionNumber"));
            Assert.False(string.IsNullOrEmpty(play.Text("questionTxt")));
            // Right after the one-second wait in OpenLevel, a medium level shows 59 seconds left.
            Assert.Equal(59, Seconds(play));

            play.Click(play.Answer(true).name);
            Assert.Equal("+5 s", play.Text("popUpValue"));
            Assert.Equal("10", play.Text("levelCoinsValue"));
            // The correct answer adds 5 seconds at once: 59 + 5 = 64.
            Assert.Equal(64, Seconds(play));
            play.game.Wait(3.5f);
            Assert.Equal("2/3", play.Text("questionNumber"));
            play.Click(play.Answer(false).name);
            Assert.Equal("-5 s", play.Text("popUpValue"));
            // The wrong answer takes 5 coins off the 10 already earned, leaving 5.
            Assert.Equal("5", play.Text("levelCoinsValue"));
            play.game.Wait(3.5f);
            play.Reply(true);

            Assert.True(play.Shown("resultsPanel"));
            Assert.Equal("Well done!", play.Text("resultsTitle"));
            Assert.Equal("2", play.Text("correctAnswersValue"));
            Assert.Equal("1", play.Text("wrongAnswersValue"));
            // The coin total is 10 - 5 + 10 = 15, and two right answers against one wrong one
            // still earn the "Well done!" title.
            Assert.Equal("15", play.Text("coinsEarnedValue"));
        }

        [Fact]
        public void ALevelLeftToRunOutOfTimeEndsIncomplete()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.OpenLevel("unit1Level1", "hard");
            // No answer is given, so the hard timer must run out within these 47 seconds for the
            // results panel to appear.
            play.game.Wait(47);

            Assert.True(play.Shown("resultsPanel"));
            Assert.Equal("Try again", play.Text("resultsTitle"));
            Assert.Equal("0", play.Text("correctAnswersValue"));
            // The timed-out level is saved as incomplete in the default user's file under the save
            // folder.
            Assert.Contains("\"status\": \"incomplete\"", File.ReadAllText(Path.Combine(play.dataPath, "Users", "Player.json")));
        }

        [Fact]
        public void EachHelperActsOnceConfirmed_CancellingDoesNothing_AndUsingOneEndsThePerfectLevel()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.OpenLevel("unit1Level1");
            // Cancelling the confirmation leaves the option shown and the timer unchanged at 59.
            play.Click("dionysusOption", "dionysusCancel");
            Assert.True(play.Shown("dionysusOption"));
            Assert.Equal(59, Seconds(play));

            play.Click("dionysusOption");
            Assert.Equal("Ask Dionysus for more time?", play.Text("dionysusMessage"));
            play.Click("dionysusConfirm");
            // A confirmed Dionysus adds 15 seconds (59 + 15 = 74) and then disables its button, so
            // it can be used only once.
            Assert.Equal(74, Seconds(play));
            Assert.False(play.game.Find("dionysusOption").GetComponent<Button>().interactable);

            play.Click("athenaOption", "athenaConfirm");
            Assert.Equal("", play.Text("athenaMessage"));
            var question = play.game.Resolve<ContentManager>().selectedItem;
            // Athena shows no text, only the selected question's helper image, which is matched by
            // sprite name.
            Assert.Equal(question.helperImage, play.game.Find("athenaImage").GetComponent<Image>().sprite.name);
            play.Reply(true);

            play.Click("hermesOption", "hermesConfirm");
            // Hermes marks exactly one answer, right or wrong, and its message is built from that
            // answer's text.
            var hinted = play.game.Find("answerGUI").GetComponentsInChildren<AnswerItem>().Single(item => item.correctMark.activeSelf || item.wrongMark.activeSelf);
            Assert.Equal("Hermes says: " + hinted.answerTxt.text + (hinted.isCorrect ? " is right!" : " is wrong."), play.Text("hermesMessage"));
            play.Reply(true);
            play.Reply(true);

            Assert.Equal("Well done!", play.Text("resultsTitle"));
            // Three helpers used cost 15 coins, and the perfect bonus stays hidden even though
            // every question was answered correctly.
            Assert.Equal("-15", play.Text("helpPenaltyCoinsValue"));
            Assert.False(play.Shown("perfectBonusCoins"));
        }

        [Fact]
        public void OptionsPauseTheLevel_ChangeSounds_ResumeIt_AndExitAbandonsIt()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.OpenLevel("unit1Level1");
            string question = play.Text("questionTxt");
            play.Click("playOptionsButton");
            Assert.True(play.Shown("optionsPanel"));
            play.Click("musicToggle");
            // While options are open, game.Click returns a reason instead of null, because the
            // blocker covers the answers.
            Assert.Equal(play.Answer(true).name + " is covered by optionsBlocker", play.game.Click(play.Answer(true).name));
            // Five seconds pass with the panel open, yet afterwards the timer still reads 59 and
            // the question is unchanged, so the level was paused.
            play.game.Wait(5);
            play.Click("resumeButton");

            Assert.False(play.game.Resolve<SoundSettings>().musicOn);
            // The music toggle is written to gameSettings.json as a string value, not only kept in
            // SoundSettings.
            Assert.Contains("\"musicOn\": \"False\"", File.ReadAllText(Path.Combine(play.dataPath, "gameSettings.json")));
            Assert.Equal(question, play.Text("questionTxt"));
            Assert.Equal(59, Seconds(play));

            play.Reply(true);
            play.Click("playOptionsButton", "optionsExitButton");
            Assert.Equal("Leave this level? Your progress in it is lost.", play.Text("confirmTxt"));
            play.Click("confirmButton");
            Assert.True(play.Shown("levelSelectionPanel"));
            Assert.False(play.Shown("playPanel"));

            play.OpenLevel("unit1Level1");
            Assert.Equal("1/3", play.Text("questionNumber"));
            // Reopening after leaving starts over at question 1 with no coins, so the abandoned
            // run kept nothing.
            Assert.Equal("0", play.Text("levelCoinsValue"));
        }
    }
}
