/*
 * Tests of login and the main menu, each driving a new Play. They cover choosing, creating and
 * removing users, logging in by name and password when the user list is off, and switching
 * language. They also cover the help pages, exit confirmation and where the menu's buttons lead.
 */
using System.IO;
using Template.Helpers;
using Template.WhoIs;
using UnityEngine;
using Xunit;

namespace WhoIs.Tests
{
    public class LoginTests
    {
        [Fact]
        public void TheListedUserChosenLogsIn_WithTheSavedOneSelectedOnReturn()
        {
            using var play = new Play();
            // A first start shows the disclaimer with the default user Player selected and has
            // already written userList.json.
            Assert.True(play.Shown("disclaimerPanel"));
            Assert.Equal("Player", play.Text("userListSelected"));
            Assert.True(File.Exists(Path.Combine(play.dataPath, "userList.json")));

            play.NewUser("Ann");
            Assert.Equal("Ann", play.Text("menuUsername"));
            // After logout, the last user to log in, Ann, is the one selected.
            play.Click("logoutButton");
            Assert.Equal("Ann", play.Text("userListSelected"));

            // Choosing Player from the list and logging in writes Users/Player.json.
            play.Click("userListItem0", "loginButton");
            Assert.Equal("Player", play.Text("menuUsername"));
            Assert.True(File.Exists(Path.Combine(play.dataPath, "Users", "Player.json")));
        }

        [Fact]
        public void WithoutTheUserList_LoginWaitsForLongEnoughNameAndPassword_AndEnterLogsIn()
        {
            using var play = new Play();
            // The setting is turned off before the login state is entered again, and the user list
            // is then hidden.
            play.game.Resolve<LoginManager.Settings>().useUserList = false;
            play.game.Resolve<SceneStateManager>().ChangeState(SceneStates.login);
            Assert.False(play.Shown("userList"));

            // Type returns null when the text goes in. With the two-letter name Al the login
            // button stays not interactable; after Alex, the Return key alone logs in to the menu.
            Assert.Null(play.game.Type("playerNameInput", "Al"));
            Assert.Null(play.game.Type("playerPasswordInput", "secret"));
            Assert.Equal("loginButton is not interactable", play.game.Click("loginButton"));
            Assert.Null(play.game.Type("playerNameInput", "Alex"));
            play.game.Key("Return");

            Assert.True(play.Shown("menuPanel"));
        }

        [Fact]
        public void ANewUserIsCheckedAsTyped_ThenSavedWithAvatarAndDifficulty()
        {
            using var play = new Play();
            play.Click("newUserButton");
            // The name is checked as it is typed: Al is too short and hides OK, and Ann? holds a
            // character that is not allowed. A name already taken, Player, is reported only after
            // OK, and the avatar panel stays closed.
            play.game.Type("newUserName", "Al");
            Assert.Equal("The name is too short.", play.Text("newUserFeedback"));
            Assert.False(play.Shown("newUserOkButton"));
            play.game.Type("newUserName", "Ann?");
            Assert.StartsWith("A name can't hold", play.Text("newUserFeedback"));
            play.game.Type("newUserName", "Player");
            play.Click("newUserOkButton");
            Assert.Equal("Username: Player already exists", play.Text("newUserFeedback"));
            Assert.False(play.Shown("avatarPanel"));

            play.game.Type("newUserName", "Ann");
            // A valid name leads through the avatar and difficulty choices to the menu. The user's
            // file keeps avatarId 3 and gameDifficulty hard.
            play.Click("newUserOkButton", "avatar-3", "gameDifficulty-hard");

            Assert.Equal("Ann", play.Text("menuUsername"));
            var saved = File.ReadAllText(Path.Combine(play.dataPath, "Users", "Ann.json"));
            Assert.Contains("\"avatarId\": 3", saved);
            Assert.Contains("\"gameDifficulty\": \"hard\"", saved);
        }

        [Fact]
        public void RemovingAUserAsksFirst_AndRemovingTheOnlyOneBringsTheDefaultBack()
        {
            using var play = new Play();
            play.NewUser("Ann");
            play.Click("logoutButton", "removeUserButton");
            Assert.Equal("Remove the user Ann?", play.Text("confirmTxt"));
            // Cancel keeps Ann listed as item 1; confirming deletes Ann.json, drops that list item
            // and selects Player.
            play.Click("cancelButton");
            Assert.Equal("Ann", play.Text("userListItem1"));

            play.Click("removeUserButton", "confirmButton");
            Assert.False(File.Exists(Path.Combine(play.dataPath, "Users", "Ann.json")));
            Assert.Null(play.game.Find("userListItem1"));
            Assert.Equal("Player", play.Text("userListSelected"));

            // Removing Player as the only user leaves Player listed again as item 0, with no
            // second item.
            play.Click("removeUserButton", "confirmButton");
            Assert.Equal("Player", play.Text("userListItem0"));
            Assert.Null(play.game.Find("userListItem1"));
        }

        [Fact]
        public void ALanguageSwitchesTextsContentAndLogo()
        {
            using var play = new Play();
            // The language panel hides the login panel until a language is picked. Spanish then
            // changes the logo sprite, the loaded question texts and the level selection labels.
            play.Click("languageButton");
            Assert.False(play.Shown("loginPanel"));
            play.Click("language-es");

            Assert.True(play.Shown("loginPanel"));
            Assert.Equal("logo-es", play.game.Find("logoErasmus").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal("¿Quién es el rey de los dioses?", play.game.Resolve<ContentManager>().difficultyLevels[0].questions[0].questionText);
            play.Click("loginButton", "playButton");
            Assert.Equal("Dificultad: Fácil", play.Text("difficultyTxt"));
            Assert.Equal("Nivel extra", play.Text("unit1Level3Txt"));
        }

        [Fact]
        public void ExitAsksToConfirm_ThenQuits()
        {
            using var play = new Play();
            play.Click("loginExitButton");
            Assert.Equal("Do you want to leave the game?", play.Text("confirmTxt"));
            // Cancel leaves quit false; confirming exit from the menu sets it.
            play.Click("cancelButton");
            Assert.False(play.game.quit);

            play.Click("loginButton", "menuExitButton", "confirmButton");
            Assert.True(play.game.quit);
        }

        [Fact]
        public void TheMenuShowsTheUser_ItsHelpPagesAndClose_AndLeadsOn()
        {
            using var play = new Play();
            play.Click("loginButton");
            Assert.Equal("Player", play.Text("menuUsername"));

            play.Click("helpButton");
            Assert.Equal("Page 1 of 3", play.Text("helpTitle"));
            // Three Next clicks from page 1 stop at the last page, 3 of 3. While help is open, the
            // play button is covered by menuBlocker.
            play.Click("helpNextButton", "helpNextButton", "helpNextButton");
            Assert.Equal("Page 3 of 3", play.Text("helpTitle"));
            Assert.True(play.Shown("helpPage3"));
            Assert.Equal("playButton is covered by menuBlocker", play.game.Click("playButton"));
            play.Click("closeHelpButton");
            Assert.False(play.Shown("helpPanel"));

            play.Click("menuOptionsButton");
            Assert.True(play.Shown("optionsPanel"));
            // Resume on the options panel leads to level selection; Back from there and then
            // logout return to the login panel.
            play.Click("resumeButton");
            Assert.True(play.Shown("levelSelectionPanel"));
            play.Click("levelBackButton", "logoutButton");
            Assert.True(play.Shown("loginPanel"));
        }
    }
}
