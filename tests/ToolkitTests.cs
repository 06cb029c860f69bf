/*
 * These tests cover shared UI and utility parts apart from the quiz rules: the disclaimer dialog,
 * the postcard sparkle spawner, service resolution, lesson lookups, menu panels and
 * RandomSpawning. Most of them run inside a started game through Play. The lesson test and the
 * spawning test build their objects directly, and the spawning test advances PlayerLoop frames by
 * hand to control time exactly.
 */
using System.Collections.Generic;
using System.Linq;
using Template.Client.old;
using Template.Helpers;
using Template.WhoIs;
using UnityEngine;
using Xunit;

namespace WhoIs.Tests
{
    public class ToolkitTests
    {
        [Fact]
        public void TheDisclaimersMenuSetDialogStepsWithContinue_AndClosesAfterTheLastStep()
        {
            using var play = new Play();
            Assert.Equal("This quiz is made for learning; its stories come from Greek myths.", play.Text("disclaimerText"));
            // Right after a step appears, Continue is not interactable; each step needs a 0.35
            // second wait before the click goes through.
            Assert.Equal("disclaimerContinueButton is not interactable", play.game.Click("disclaimerContinueButton"));
            foreach (var message in new[] { "Your progress is saved on this device only, under your user name.", "Have fun finding out who is who!" })
            {
                play.game.Wait(0.35f);
                play.Click("disclaimerContinueButton");
                Assert.Equal(message, play.Text("disclaimerText"));
            }
            play.game.Wait(0.35f);
            // A click after the last of the three steps closes the panel.
            play.Click("disclaimerContinueButton");
            Assert.False(play.Shown("disclaimerPanel"));

            play.Click("disclaimerButton");
            // Reopening the disclaimers starts again at the first step.
            Assert.Equal("This quiz is made for learning; its stories come from Greek myths.", play.Text("disclaimerText"));
        }

        [Fact]
        public void APostcardsEffectSpawnsItsSetsPrefabs_ThenEnds()
        {
            using var play = new Play();
            play.Click("loginButton");
            // Every level of the user is marked completed before the album is opened.
            play.CompleteLevels();
            play.Click("playButton", "collectionButton");
            play.game.Wait(1);
            play.Click("albumItem1Card");
            play.game.Wait(0.5f);
            // The spawn delays are random: count the spawned prefabs until the spawner ends.
            int spawned = 0;
            for (int frame = 0; frame < 40 && play.game.Find("spawner") is GameObject spawner; frame++, play.game.Frame())
                spawned = spawner.GetComponentsInChildren<Transform>().Count(t => t.name == "Sparkle(Clone)");
            Assert.Equal(3, spawned);
            Assert.Null(play.game.Find("spawner"));
        }

        [Fact]
        public void TheProjectContextIsInstalled_AndItsReportManagerResolves()
        {
            using var play = new Play();
            // Two resolutions return the same instance, so the service is bound as a single shared
            // object.
            Assert.Same(play.game.Resolve<ReportManager>(), play.game.Resolve<ReportManager>());
        }

        [Fact]
        public void LessonLookUpsFollowTheNodesLessonIds()
        {
            var settings = new LessonManager.Settings();
            settings.lessonData.levelLessons.Add(new LevelLessons
            {
                level = 2,
                lessons = { new Lesson { lessonId = 5, contentId = 50 }, new Lesson { lessonId = 7, contentId = 70 } },
                nodeLessonsAssigns = { new LessonAssign { nodeId = 1, nodeTitle = "first", lessonIds = new[] { 7, 9, 5 } } }
            });
            var lessonManager = new LessonManager();
            lessonManager.Construct(settings);

            // Lessons come back in the node's id order 7, 9, 5; id 9 has no lesson on level 2, so
            // its place holds null.
            Assert.Equal(new int?[] { 70, null, 50 }, lessonManager.ReturnAssignedNodeLessons(2, 1).Select(lesson => lesson?.contentId));
            Assert.Equal("first", lessonManager.ReturnLessonAssingByLevelAndUnit(2, 1).nodeTitle);
            Assert.Equal(50, lessonManager.ReturnLesson(2, 5).contentId);
            // Level 3 has no lessons entry, and the lookup throws a NullReferenceException instead
            // of returning null.
            Assert.Throws<System.NullReferenceException>(() => lessonManager.ReturnLesson(3, 5));
        }

        [Fact]
        public void AMissingPanelOnlyWarns_AndClosingAPanelHidesTheBlocker()
        {
            using var play = new Play();
            play.Click("loginButton");
            var menuManager = play.game.Resolve<MenuManager>();
            menuManager.ActivatePanel("nowhere", true, true);
            // A missing panel only logs a warning and leaves the menu panel shown; a warning is
            // not one of the tags that make Play fail on dispose.
            Assert.Contains("[Warning] nowhere MenuPanel not found", play.Log);
            Assert.True(play.Shown("menuPanel"));

            play.Click("helpButton");
            Assert.True(play.Shown("menuBlocker"));
            play.Click("helpPrevButton");
            // "Previous" on the first help page stays on page 1 of 3.
            Assert.Equal("Page 1 of 3", play.Text("helpTitle"));
            play.Click("closeHelpButton");
            Assert.False(play.Shown("menuBlocker"));
            Assert.True(play.Shown("menuPanel"));
        }

        [Fact]
        public void ASpawningSetWithoutLoopsSpawnsNothingAndEndsAfterItsDelay()
        {
            // PlayerLoop is reset so that frames run only for objects made in this test.
            PlayerLoop.Reset();
            var go = new GameObject("spawner");
            // The object is kept inactive until its settings are filled in and PlayerLoop is
            // loaded.
            go.SetActive(false);
            var spawning = go.AddComponent<RandomSpawning>();
            spawning.settings.selectedSet = "none";
            spawning.settings.spawningSets.Add(new RandomSpawning.SpawningSet { description = "none", startDelay = 0.5f, loops = 0, prefabs = new List<GameObject> { new GameObject("prefab") } });
            PlayerLoop.Load();
            go.SetActive(true);

            for (int i = 0; i < 5; i++) PlayerLoop.Frame(0.05f);
            // Five frames of 0.05 seconds make 0.25 seconds, still before the 0.5 second start
            // delay, so the spawner is still active.
            Assert.True(go.activeSelf);
            for (int i = 0; i < 6; i++) PlayerLoop.Frame(0.05f);
            // Six more frames bring the total to 0.55 seconds, past the delay; with zero loops the
            // spawner deactivates without spawning any child.
            Assert.False(go.activeSelf);
            Assert.Equal(0, go.transform.childCount);
        }
    }
}
