/*
 * End-to-end tests of level results, bonus levels and their postcards, the album and the treasure
 * screen. Each test makes a new Play in a using declaration, so it is disposed when the test ends.
 * Each one drives play by clicks, replies and waits, then checks texts, shown panels, sprites,
 * saved user files and the log.
 */
using System.IO;
using System.Linq;
using Template.WhoIs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace WhoIs.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void ResultsTitleAndCoinLinesFollowTheOutcome_AndOnlyRaiseTheSavedStatus()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.OpenLevel("unit1Level1", "hard");
            play.Reply(true);
            play.Reply(true);
            play.Reply(true);
            // Three right replies on hard give the perfect title, and the asserted coin lines add
            // up as 30 collected + 20 perfect bonus + 10 for hard = 60 earned; no help penalty
            // line is shown.
            Assert.Equal("Perfect!", play.Text("resultsTitle"));
            Assert.Equal("30", play.Text("coinsCollectedValue"));
            Assert.Equal("20", play.Text("perfectBonusCoinsValue"));
            Assert.Equal("Hard difficulty", play.Text("difficultyCoinsLabel"));
            Assert.Equal("10", play.Text("difficultyCoinsValue"));
            Assert.Equal("60", play.Text("coinsEarnedValue"));
            Assert.False(play.Shown("helpPenaltyCoins"));
            // The log records the completion condition as completed before okButton is pressed.
            Assert.Contains("\"completeCondition\":\"completed\"", play.Log);
            play.Click("okButton");
            // After okButton the level's status sprite is the hard one, and level selection shows
            // the 60 coins.
            Assert.Equal("status-hard", play.game.Find("unit1Level1Status").GetComponent<Image>().sprite.name);
            Assert.Equal("60", play.Text("coinsTxt"));

            // A weaker replay on easy, one right reply of three, gets the lower title but must not
            // lower what is kept: the status stays completedPerfect, completedDifficulty stays
            // hard, and Player.json still holds 60 coins.
            play.OpenLevel("unit1Level1", "easy");
            play.Reply(true);
            play.Reply(false);
            play.Reply(false);
            Assert.Equal("Well done!", play.Text("resultsTitle"));
            Assert.Equal("Easy difficulty", play.Text("difficultyCoinsLabel"));
            var level = play.game.Resolve<LoginManager>().activeUserData.ReturnLevelById(1);
            Assert.Equal("completedPerfect", level.status);
            Assert.Equal("hard", level.completedDifficulty);
            Assert.Contains("\"coins\": 60", File.ReadAllText(Path.Combine(play.dataPath, "Users", "Player.json")));
        }

        [Fact]
        public void AWonBonusLevelShowsItsPostcard_InColourWithItsButtons_AndBackReturnsToLevelSelection()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.CompleteLevels(3, 6, 9);
            // A bonus level is opened with null for the difficulty; its play screen reads Bonus
            // level and shows neither the level coins nor the dionysus element.
            play.OpenLevel("unit1Level3", null);
            Assert.Equal("Bonus level", play.Text("playLessonTxt"));
            Assert.False(play.Shown("levelCoins"));
            Assert.False(play.Shown("dionysus"));
            play.Reply(true);
            play.Reply(true);
            play.Reply(false);
            // Two right replies of three still win this bonus level, and its results show no coins
            // earned.
            Assert.False(play.Shown("coinsEarned"));
            play.Click("okButton");

            // The win leads to the postcard panel. After the 3-second wait it shows the title and
            // text, and the image's _GrayAmount is at or below zero, so it is in colour. The
            // collection button is shown, and a fx-sparkles object sits under fxManager.
            Assert.True(play.Shown("postcardPanel"));
            play.game.Wait(3);
            Assert.Equal("Mount Olympus", play.Text("postcardTitle"));
            Assert.Equal("Home of the twelve gods, above the clouds.", play.Text("postcardDescription"));
            Assert.True(play.game.Find("postcardImage").GetComponent<Image>().material.GetFloat("_GrayAmount") <= 0);
            Assert.True(play.Shown("postcardCollectionButton"));
            Assert.Contains(play.game.Find("fxManager").transform.Cast<Transform>(), fx => fx.name == "fx-sparkles");
            // Back closes the postcard to level selection, with level 3 saved as completed and
            // given a status sprite.
            play.Click("postcardBackButton");
            Assert.False(play.Shown("postcardPanel"));
            Assert.True(play.Shown("levelSelectionPanel"));
            Assert.Equal("completed", play.game.Resolve<LoginManager>().activeUserData.ReturnLevelById(3).status);
            Assert.NotNull(play.game.Find("unit1Level3Status").GetComponent<Image>().sprite);
        }

        [Fact]
        public void TheAlbumPagesThroughFilledAndEmptySlots_AndOpensAFilledOnesPostcard()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.CompleteLevels(1, 7);
            play.Click("playButton", "collectionButton");
            play.game.Wait(1);
            // With this progress, page 1 of 2 shows an empty first slot, which names the unit
            // still to complete, and a filled second card. On the first page the previous button
            // can't be pressed, and game.Click returns that reason as text.
            Assert.Equal("1 of 2", play.Text("albumPage"));
            Assert.Equal("Complete The gods", play.Text("albumItem1SlotTxt"));
            Assert.Equal("The Argo", play.Text("albumItem2CardTxt"));
            Assert.False(play.Shown("showTreasureButton"));
            Assert.Equal("albumPrevButton is not interactable", play.game.Click("albumPrevButton"));

            play.Click("albumNextButton");
            play.game.Wait(1);
            Assert.Equal("2 of 2", play.Text("albumPage"));
            Assert.Equal("Complete Creatures and places", play.Text("albumItem1SlotTxt"));
            // Page 2 holds only one slot, so albumItem2 is hidden there.
            Assert.False(play.Shown("albumItem2"));
            play.Click("albumPrevButton");
            play.game.Wait(1);
            Assert.Equal("1 of 2", play.Text("albumPage"));

            // Clicking an empty slot leaves the collection shown. The filled card closes the
            // collection and opens its postcard, which has no collection button when reached from
            // the album. Back from it returns to the collection.
            play.game.Click("albumItem1");
            Assert.True(play.Shown("collectionPanel"));
            play.Click("albumItem2Card");
            Assert.False(play.Shown("collectionPanel"));
            play.game.Wait(3);
            Assert.Equal("The Argo", play.Text("postcardTitle"));
            Assert.False(play.Shown("postcardCollectionButton"));
            play.Click("postcardBackButton");
            Assert.True(play.Shown("collectionPanel"));
            play.Click("collectionBackButton");
            Assert.True(play.Shown("levelSelectionPanel"));
        }

        [Fact]
        public void WithEveryLevelComplete_TheTreasureSpeechPlays_ThenOffersExit()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.CompleteLevels();
            // The treasure panel replaces the collection. Athena speaks first; after 1.1 s Hermes
            // speaks and Athena is hidden. The exit button shows only after another 2.5 s, 3.6 s
            // in all, and exit leads back to the collection.
            play.Click("playButton", "collectionButton", "showTreasureButton");
            Assert.True(play.Shown("treasurePanel"));
            Assert.False(play.Shown("collectionPanel"));
            Assert.Equal("You found every postcard!", play.Text("athenaSpeech"));
            Assert.False(play.Shown("exitTreasureButton"));
            play.game.Wait(1.1f);
            Assert.Equal("I carried your cards across Greece.", play.Text("hermesSpeech"));
            Assert.False(play.Shown("athenaCharacter"));
            play.game.Wait(2.5f);
            Assert.True(play.Shown("exitTreasureButton"));
            play.Click("exitTreasureButton");
            Assert.True(play.Shown("collectionPanel"));
        }

        /// <summary>Wins a bonus level from level selection and leaves its postcard by Back.</summary>
        static void WinBonusLevelAndGoBack(Play play, string level)
        {
            // Three right replies win the level; okButton then leads to its postcard, which is
            // left by its Back button after the wait.
            play.OpenLevel(level, null);
            play.Reply(true);
            play.Reply(true);
            play.Reply(true);
            play.Click("okButton");
            play.game.Wait(3);
            play.Click("postcardBackButton");
        }

        [Fact]
        public void WinningTheLastLevelForTheFirstTimeLeadsFromThePostcardToTheTreasure()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.CompleteLevels(9);
            // This win completes the collection for the first time, so Back on its postcard opens
            // the treasure panel instead of level selection.
            WinBonusLevelAndGoBack(play, "unit3Level3");
            Assert.True(play.Shown("treasurePanel"));
            Assert.Equal("You found every postcard!", play.Text("athenaSpeech"));
        }

        [Fact]
        public void AWinAfterTheCollectionWasCompletedLeadsFromThePostcardBackToLevelSelection()
        {
            using var play = new Play();
            play.Click("loginButton");
            play.CompleteLevels();
            // With the collection already complete, the same win and Back lead to level selection,
            // and the treasure panel stays hidden.
            WinBonusLevelAndGoBack(play, "unit1Level3");
            Assert.True(play.Shown("levelSelectionPanel"));
            Assert.False(play.Shown("treasurePanel"));
        }
    }
}
