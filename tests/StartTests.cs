/*
 * Two starts on one save folder check that the first start writes default sound settings and the
 * second reads them back.
 */
using System.IO;
using Template.Helpers;
using Xunit;

namespace WhoIs.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartSavesTheSoundSettingsAndOpensLogin_ASecondAppliesTheSavedVolumes()
        {
            // A fixed folder is used instead of Play's random one and is emptied first, so the
            // first run is a first start; because the path is passed in, Play does not delete it,
            // and the second run finds the first run's files.
            string dataPath = Path.Combine(Path.GetTempPath(), "whois-tests", "start");
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
            using (var play = new Play(dataPath))
            {
                Assert.Contains("Who Is 1.0.0", play.Log);
                Assert.True(play.Shown("loginPanel"));
                Assert.Contains("\"musicVolume\": \"0.8\"", File.ReadAllText(Path.Combine(dataPath, "gameSettings.json")));
            }
            string file = Path.Combine(dataPath, "gameSettings.json");
            // The saved music volume is changed from 0.8 to 0.25 by editing the JSON text
            // directly.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"musicVolume\": \"0.8\"", "\"musicVolume\": \"0.25\""));

            using (var play = new Play(dataPath))
            {
                Assert.Equal(0.25f, play.game.Resolve<AudioManager>().musicSource.volume);
                Assert.True(play.Shown("loginPanel"));
            }
        }
    }
}
