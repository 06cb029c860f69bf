using System;
using System.IO;
using System.Linq;
using Template.WhoIs;
using WhoIs.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WhoIs.Tests
{
    /// <summary>
    /// One run of the game from the start, on a fresh save folder, driven as a player's clicks
    /// would; its log is kept, and an exception or error in it fails the test.
    /// </summary>
    public sealed class Play : IDisposable
    {
        public readonly Game game = new Game();
        public readonly string dataPath;
        readonly StringWriter log = new StringWriter();
        readonly TextWriter console = Console.Out;
        readonly bool ownsDataPath;

        /// <summary>With a data path, a later run on an earlier run's save folder.</summary>
        public Play(string dataPath = null)
        {
            ownsDataPath = dataPath == null;
            this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "whois-tests", Guid.NewGuid().ToString());
            Console.SetOut(log);
            game.Start(this.dataPath);
        }

        public string Log => log.ToString();

        public void Dispose()
        {
            Console.SetOut(console);
            if (ownsDataPath && Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
            Assert.DoesNotContain("[Exception]", Log);
            Assert.DoesNotContain("[Error]", Log);
        }

        /// <summary>Each click must go through.</summary>
        public void Click(params string[] names)
        {
            foreach (var name in names)
                Assert.Null(game.Click(name));
        }

        public string Text(string name) => game.Text(name);
        public bool Shown(string name) => game.Shown(name);

        /// <summary>A new user through the new user, avatar and game difficulty panels.</summary>
        public void NewUser(string name, string avatar = "avatar-1", string difficulty = "easy")
        {
            Click("newUserButton");
            Assert.Null(game.Type("newUserName", name));
            Click("newUserOkButton", avatar, "gameDifficulty-" + difficulty);
        }

        /// <summary>Opens a level from the menu; a standard level with the given difficulty.</summary>
        public void OpenLevel(string level, string difficulty = "medium")
        {
            if (Shown("menuPanel"))
                Click("playButton");
            Click(level);
            if (difficulty != null)
                Click("difficulty-" + difficulty);
            game.Wait(1);
        }

        public AnswerItem Answer(bool correct) => Enumerable.Range(1, 3).Select(i => game.Find("answer" + i).GetComponent<AnswerItem>()).First(item => item.gameObject.activeSelf && item.isCorrect == correct);

        /// <summary>Unlocks the active user's levels and marks all but the given ids completed, and saves them.</summary>
        public void CompleteLevels(params int[] except)
        {
            var loginManager = game.Resolve<LoginManager>();
            foreach (var level in loginManager.activeUserData.levels)
            {
                level.status = except.Contains(level.levelId) ? level.status : LevelStatus.completed.ToString();
                level.locked = false;
            }
            loginManager.SaveActiveUserData();
        }

        /// <summary>Answers the shown question and waits for the next one.</summary>
        public void Reply(bool correct)
        {
            Click(Answer(correct).name);
            game.Wait(3.5f);
        }
    }
}
