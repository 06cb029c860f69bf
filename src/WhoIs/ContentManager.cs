/*
 * Loads quiz levels from a JSON content file, narrows them to one difficulty, and hands out the
 * questions of a chosen level one at a time. LoadTaskSets fills allLevels, PrepareDifficultyLevels
 * filters it into difficultyLevels, the lookup methods search only that filtered list, and
 * PrepareLesson copies a level's questions into remainingItems for SelectNextItem to consume.
 * Calls must follow that order: lookups find nothing until a difficulty is prepared, and
 * SelectNextItem reads levelData, which only PrepareLesson sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;

using Template.Helpers;

namespace Template.WhoIs
{
    public class ContentManager
    {
        public DataManager dataManager;

        public List<LevelData> allLevels = new List<LevelData>();
        public List<LevelData> difficultyLevels = new List<LevelData>();

        public LevelData levelData;

        public List<QuestionData> remainingItems = new List<QuestionData>();

        public QuestionData selectedItem;

        public int curQuestionIndex;

        public int questionCounter;

        public Settings settings;

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool singleLanguageFile; 
            public string contentFileNameOverride;
            public bool randomItemOrder;
            public bool recycleItems;
            public int totalUnits;
            public int levelsPerUnit;
            public int lockLevelsEvery;
            public List<GameDifficulty> difficulties = new List<GameDifficulty>();
            public List<string> types = new List<string>();
        }

        [Inject]
        public void Construct(DataManager dataManager, Settings settings)
        {
            this.dataManager = dataManager;
            this.settings = settings;
        }     
      
        /// <summary>
        /// Replaces allLevels wholesale with the levels of the content file named "multipleChoice",
        /// whose full path comes from PrepareFilePath.
        /// </summary>
        public void LoadTaskSets()
        {
            ContentData contentData = new ContentData();
            contentData = Tools.LoadDataModelFromJsonFile<ContentData>(contentData, PrepareFilePath("multipleChoice"), true, true);
            allLevels = contentData.levels;
        }

        /// <summary>
        /// A level matches when its lessons string equals the difficulty's enum name in upper case,
        /// so a value named Easy would keep only levels whose lessons is "EASY".
        /// </summary>
        public void PrepareDifficultyLevels(GameDifficulty gameDifficulty)
        {
            difficultyLevels = allLevels.Where(item => item.lessons == gameDifficulty.ToString().ToUpper()).ToList();
        }
        public void PrepareLesson(LevelData levelData)
        {
            if (levelData != null)
            {
                this.levelData = levelData;
                if (settings.debugOn)
                    Debug.Log("Question items:\n" + Newtonsoft.Json.JsonConvert.SerializeObject(levelData));
                RecycleQuestions();
            }
            else
                Debug.LogWarning("Missing Lesson data");
        }
        /// <summary>
        /// Copies the question list, so removing selected items never alters levelData.questions,
        /// and restarts both counters from zero.
        /// </summary>
        public void RecycleQuestions()
        {
            remainingItems = levelData.questions.ToList();
            curQuestionIndex = 0;
            questionCounter = 0;
        }
        /// <summary>
        /// On an empty pool it refills when recycleItems is set and otherwise returns null. With
        /// randomItemOrder a uniform index in [0, Count) is picked; otherwise the first remaining
        /// item is taken and curQuestionIndex advances, so that index counts sequential picks only.
        /// Example: three questions in fixed order give q1, q2 and q3, then null or, with
        /// recycling, q1 again with the counters reset.
        /// </summary>
        public QuestionData SelectNextItem()
        {
            if (!remainingItems.Any())
            {
                if (settings.recycleItems)
                {
                    if (settings.debugOn)
                       Debug.Log("Recycling items");
                    RecycleQuestions();
                }
                else
                {
                    Debug.Log("No more items");
                    return null;
                }
            }
            selectedItem = remainingItems[settings.randomItemOrder ? UnityEngine.Random.Range(0, remainingItems.Count) : 0];
            if (!settings.randomItemOrder)
                curQuestionIndex++;
            remainingItems.Remove(selectedItem);
            questionCounter++;
            return selectedItem;
        }
        /// <summary>
        /// True once the item just returned was the last one, not while that item is still pending.
        /// </summary>
        public bool IsLastItem()
        {
            return !remainingItems.Any();
        }
       
        /// <summary>
        /// Searches only difficultyLevels and returns null if no level matches or no difficulty was
        /// prepared.
        /// </summary>
        public LevelData ReturnLeveDataByContentId(int contentId)
        {
            return difficultyLevels.FirstOrDefault(item => item.contentId == contentId);
        }

        public LevelData ReturnLeveData(int unitId, string lessons, string type)
        {
            return difficultyLevels.FirstOrDefault(item => item.unitId == unitId && item.lessons == lessons && item.type == type);
        }      

        private string PrepareFilePath(string baseFilename)
        {
            // Content folder plus base name, then the data manager's separator and language unless
            // singleLanguageFile is set; a separator "_" and language "en" turn "multipleChoice"
            // into "multipleChoice_en".
            return dataManager.ReturnFolderPath(PathFolderType.content) + baseFilename + (settings.singleLanguageFile ? "" : dataManager.settings.fileNameSeparator + dataManager.settings.language);
        }
    }
}
