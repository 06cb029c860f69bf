/*
 * Defines serializable data shapes for a user's save state, avatar choices, level content with
 * questions and answers, per-item reports with their attempts, and result tallies. The Root
 * wrappers hold a single payload, and their constructors fill it through Tools.CloneJson when one
 * is passed in. LevelData trims its own text fields and passes the trimming down to its questions
 * and their answers. UserSavedData turns a list of LevelData into per-level progress records. It
 * answers completion queries by counting the levels whose status is anything other than
 * LevelStatus.incomplete.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Zenject;

namespace Template.WhoIs {
  [System.Serializable]
  public class UserSaveJson {
    public int score;
    public int finalScore;
    public string gameStatus;
    public string gameResult;
    public bool showIntro;
    public string mentor;
    public int avatarId;
    /// <summary>
    /// This default only holds for objects made with the parameterless constructor; the full
    /// constructor overwrites it, even with null.
    /// </summary>
    public string gameDifficulty = "easy";

    public UserSaveJson() { }
    public UserSaveJson(int score, int finalScore, string gameStatus, string gameResult, bool showIntro, string mentor, int avatarId, string gameDifficulty) {
      this.score = score;
      this.finalScore = finalScore;
      this.gameStatus = gameStatus;
      this.gameResult = gameResult;
      this.showIntro = showIntro;
      this.mentor = mentor;
      this.avatarId = avatarId;
      this.gameDifficulty = gameDifficulty;
    }
  }

  [System.Serializable]
  public class RootUserSaveJson {
    public UserSaveJson userSaveJson = new UserSaveJson();

    public RootUserSaveJson() { }
    public RootUserSaveJson(UserSaveJson userSaveJson) {
      // Stores the value that Tools.CloneJson returns for the argument in place of the argument
      // itself.
      this.userSaveJson = Template.Helpers.Tools.CloneJson<UserSaveJson>(userSaveJson);
    }
  }

  [System.Serializable]
  public class AvatarOptions {
    public int version;
    public List<Avatar> avatars = new List<Avatar>();

    [System.Serializable]
    public class Avatar {
      public int id;
      public string name;
      public string description;
      public string imageUrl;
      public int categoryId;
      public UnityEngine.Sprite sprite;
      public int order;
    }

    [System.Serializable]
    public class Category {
      public int id;
      public string name;
      public string description;
      public string imageUrl;
      /// <summary>
      /// Unlike Avatar.sprite, this field is marked NonSerialized, so serializers that honour the
      /// attribute skip it.
      /// </summary>
      [System.NonSerialized]
      public UnityEngine.Sprite sprite;
    }

    /// <summary>
    /// Returns the first avatar with this id, or null if none matches.
    /// </summary>
    public Avatar ReturnAvatarById(int id) {
      return avatars.FirstOrDefault(item => item.id == id);
    }

    /// <summary>
    /// Uses exact, case-sensitive string equality and returns the first match, or null if none
    /// matches.
    /// </summary>
    public Avatar ReturnAvatarByName(string name) {
      return avatars.FirstOrDefault(item => item.name == name);
    }
  }

  [System.Serializable]
  public class RootAvatarOptions {
    public AvatarOptions avatarOptions;

    public RootAvatarOptions() { }
    public RootAvatarOptions(AvatarOptions avatarOptions) {
      this.avatarOptions = Template.Helpers.Tools.CloneJson<AvatarOptions>(avatarOptions);
    }
  }

  [System.Serializable]
  public class LevelData {
    public int contentId;
    public int unitId;
    /// <summary>
    /// Lesson references are held as a single string, defaulting to "0" rather than a list.
    /// </summary>
    public string lessons = "0";
    public string type = "standard";
    public List<QuestionData> questions = new List<QuestionData>();

    public LevelData() { }
    public LevelData(int contentId, int unitId, string lessons, string type) {
      this.contentId = contentId;
      this.unitId = unitId;
      this.lessons = lessons;
      this.type = type;
    }

    /// <summary>
    /// Null strings and a null questions list are left as they are; each question then trims its
    /// own text and answers.
    /// </summary>
    public void TrimFields() {
      if (lessons != null)
        lessons = lessons.Trim();
      if (type != null)
        type = type.Trim();
      if (questions != null) {
        foreach (QuestionData item in questions) {
          item.TrimFields();
        }
      }
    }
  }

  [System.Serializable]
  public class QuestionData {
    public int questionId;
    public string questionText;
    public string helperImage;
    public List<AnswerData> answers = new List<AnswerData>();

    public void TrimFields() {
      if (questionText != null)
        questionText = questionText.Trim();
      // Null answer entries are skipped instead of being dereferenced.
      if (answers != null) {
        foreach (AnswerData answerData in answers) {
          if (answerData != null)
            answerData.TrimFields();
        }
      }
    }
  }

  [System.Serializable]
  public class AnswerData {
    public string answerText;
    public bool isCorrect;

    public void TrimFields() {
      if (answerText != null)
        answerText = answerText.Trim();
    }
  }

  [System.Serializable]
  public class ReportItem : Template.Helpers.ToStringSerializedJson, Template.Helpers.IReportItem {
    public int itemId;
    public string result;
    public int duration;
    public List<Attempt> attempts = new List<Attempt>();

    public ReportItem() { }
    public ReportItem(int itemId) {
      this.itemId = itemId;
    }

    /// <summary>
    /// Exposes only itemId, as a one-element array; result, duration and attempts are not part of
    /// it.
    /// </summary>
    public object[] ReturnValues() {
      return new object[] {
            this.itemId
        };
    }
  }

  [System.Serializable]
  public class Attempt : Template.Helpers.ToStringSerializedJson {
    public string answer;
    public string status;

    public Attempt() { }
    public Attempt(string answer, string status) {
      this.answer = answer;
      this.status = status;
    }
  }

  [System.Serializable]
  public class Results {
    public Template.Helpers.CompleteCondition completeCondition;
    public int coins = 0;
    public int correct = 0;
    public int wrong = 0;
    public List<int> durations = new List<int>();

    [Inject]
    void Construct() {

    }

    /// <summary>
    /// Copies the tallies from another Results; ToList gives this object its own durations list, so
    /// later changes to either list do not reach the other.
    /// </summary>
    public void SendValues(Results results) {
      completeCondition = results.completeCondition;
      coins = results.coins;
      correct = results.correct;
      wrong = results.wrong;
      durations = results.durations.ToList();
    }

    /// <summary>
    /// Returns this same instance rather than a copy, so changes the caller makes show up here.
    /// </summary>
    public Template.WhoIs.Results RetrieveValues() {
      return this;
    }
  }

  [System.Serializable]
  public class UserSavedData {
    public int userListIndex;
    public string userName;
    public int coins;
    public UserSaveJson userSaveJson = new UserSaveJson();
    public List<LevelSavedData> levels = new List<LevelSavedData>();

    public UserSavedData() { }
    /// <summary>
    /// Builds one LevelSavedData per LevelData, in order, using contentId as levelId and starting
    /// every level as incomplete. Because the fourth argument is locked, only "bonus" levels start
    /// locked.
    /// </summary>
    public UserSavedData(int userListIndex, string userName, List<LevelData> levelDatas) {
      this.userListIndex = userListIndex;
      this.userName = userName;
      foreach (var item in levelDatas) {
        this.levels.Add(new LevelSavedData(item.unitId, item.contentId, LevelStatus.incomplete.ToString(), item.type == "bonus", null));
      }
      // Needs at least two levels, or this throws ArgumentOutOfRangeException; with types
      // [standard, bonus, bonus], locked goes [false, true, true] to [false, false, true].
      this.levels[1].locked = false;
    }

    /// <summary>
    /// True when no level is still incomplete; an empty list also gives true, since 0 equals 0.
    /// </summary>
    public bool LastLevelForCompletion() {
      return levels.Where(item => item.status != LevelStatus.incomplete.ToString()).ToList().Count == levels.Count;
    }

    public bool IsUnitCompleted(int unitId) {
      // This local shadows the field, and an unknown unit gives an empty list, which counts as
      // completed.
      var levels = ReturnLevelsByUnitId(unitId);
      return levels.Where(item => item.status != LevelStatus.incomplete.ToString()).ToList().Count == levels.Count;
    }
    public LevelSavedData ReturnLevelById(int levelId) {
      if (levels == null)
        return null;
      return levels.FirstOrDefault(item => item.levelId == levelId);
    }
    public List<LevelSavedData> ReturnLevelsByUnitId(int unitId) {
      if (levels == null)
        return new List<LevelSavedData>();
      return levels.Where(item => item.unitId == unitId).ToList();
    }
    public LevelSavedData ReturnLevelByIndex(int index) {
      // Only indexes at or beyond Count map to null; a negative index reaches the list indexer,
      // which throws.
      if (levels == null || levels.Count <= index)
        return null;
      return levels[index];
    }
  }

  [System.Serializable]
  public class LevelSavedData {
    public int unitId;
    public int levelId;
    public string completedDifficulty;
    /// <summary>
    /// These defaults describe a fresh level made by the parameterless constructor: locked and
    /// incomplete.
    /// </summary>
    public bool locked = true;
    public string status = LevelStatus.incomplete.ToString();

    public LevelSavedData() { }

    /// <summary>
    /// Takes status before locked, the reverse of how the fields are declared, so callers must pass
    /// the arguments in this order.
    /// </summary>
    public LevelSavedData(int unitId, int levelId, string status, bool locked, string completedDifficulty) {
      this.unitId = unitId;
      this.levelId = levelId;
      this.locked = locked;
      this.status = status;
      this.completedDifficulty = completedDifficulty;
    }
  }
}
