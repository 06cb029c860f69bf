/*
 * Looks up lessons and node-to-lesson assignments by level, working over serializable lesson data
 * that the container injects as Settings. Construct swaps in the injected Settings and then calls
 * LoadLessonData, which only writes the data as JSON to the log when debugOn is set. Each lookup
 * first finds the LevelLessons entry for a level and then searches that entry by lesson id or node
 * id. Unknown ids give null. An unknown level also gives null from ReturnLessonsByLevel, so the
 * chained call after it throws NullReferenceException.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Template.Client.old {
  public class LessonManager {
    /// <summary>
    /// Starts with an empty Settings so the lookups have an object to read before injection
    /// replaces it.
    /// </summary>
    public Settings settings = new Settings();

    [Inject]
    public void Construct(Settings settings) {
      this.settings = settings;
      // Runs after the assignment so that the debug log shows the injected data rather than the
      // default.
      LoadLessonData();
    }

    public void LoadLessonData() {
      if (settings.debugOn)
        Debug.Log(JsonConvert.SerializeObject(new RootLessonData() { lessonData = settings.lessonData }));
    }

    public LessonAssign ReturnLessonAssingByLevelAndUnit(int level, int nodeId) {
      return settings.ReturnLessonsByLevel(level).ReturnLessonAssignByNodeId(nodeId);
    }

    /// <summary>
    /// The result keeps the order of lessonIds, including any repeats, and adds null for ids with
    /// no matching lesson; for example, lessonIds [3, 7] with only lesson 3 present gives [lesson
    /// 3, null].
    /// </summary>
    public List<Lesson> ReturnAssignedNodeLessons(int level, int nodeId) {
      var levelLessons = settings.ReturnLessonsByLevel(level);
      var lessonAssign = levelLessons.ReturnLessonAssignByNodeId(nodeId);
      var result = new List<Lesson>();
      foreach (var lessonId in lessonAssign.lessonIds) {
        result.Add(levelLessons.ReturnLessonByLessonId(lessonId));
      }
      return result;
    }

    public Lesson ReturnLesson(int level, int lessonId) {
      return settings.ReturnLessonsByLevel(level).ReturnLessonByLessonId(lessonId);
    }

    [System.Serializable]
    public class Settings {
      public bool debugOn;
      public LessonData lessonData = new LessonData();

      public LevelLessons ReturnLessonsByLevel(int level) {
        // If several entries share a level, the first one in list order wins.
        return lessonData.levelLessons.FirstOrDefault(levelLessons => levelLessons.level == level);
      }
    }
  }

  [System.Serializable]
  public class RootLessonData {
    public LessonData lessonData = new LessonData();
  }

  [System.Serializable]
  public class LessonData {
    public List<LevelLessons> levelLessons = new List<LevelLessons>();
  }

  [System.Serializable]
  public class LevelLessons {
    public int level;
    public List<Lesson> lessons = new List<Lesson>();
    public List<LessonAssign> nodeLessonsAssigns = new List<LessonAssign>();

    /// <summary>
    /// Returns the first lesson with this id, or null if there is none.
    /// </summary>
    public Lesson ReturnLessonByLessonId(int lessonId) {
      return lessons.FirstOrDefault(lesson => lesson.lessonId == lessonId);
    }

    public LessonAssign ReturnLessonAssignByNodeId(int nodeId) {
      return nodeLessonsAssigns.FirstOrDefault(lesson => lesson.nodeId == nodeId);
    }
  }

  [System.Serializable]
  public class LessonAssign {
    public int nodeId;
    public string nodeTitle;
    public int[] lessonIds;
  }

  [System.Serializable]
  public class Lesson {
    public int lessonId;
    public int gameId;
    public int contentId;
    public string[] pages;
  }
}
