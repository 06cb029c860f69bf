/*
 * Keeps the list of user names and the active user index, plus the active user's saved progress,
 * and persists both through SaveUtility under the userList and userData file types. Init (or
 * LoadUserList) must run first, because every list method reads userListData, which is null until
 * then. LoadActiveUserData must run before the methods that read activeUserData. AddUser and
 * SetActiveUser change the list only in memory, while RemoveUser and SaveActiveUserSelection write
 * it back. UpdateUserDataLevels merges a finished level's report into the active user's level
 * entries and never lowers a stored status or completed difficulty.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;
using static Template.WhoIs.SceneStateManager;

namespace Template.WhoIs
{
    public class LoginManager
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool useUserList;
        }

        [Serializable]
        public class UserListData
        {
            public int activeUserIndex;
            public List<string> users = new();

            public UserListData() { }

            /// <summary>
            /// Shares the given object's users list instance rather than copying it, so later
            /// changes through either object show in both.
            /// </summary>
            public UserListData(UserListData userListData, int activeUserIndex)
            {
                users = userListData.users;
                this.activeUserIndex = activeUserIndex;
            }

            public UserListData(List<string> users, int activeUserIndex)
            {
                // Copies the caller's list, so later changes to the caller's list do not reach
                // this object.
                this.users = users.ToList();
                this.activeUserIndex = activeUserIndex;
            }
        }

        /// <summary>
        /// Null until LoadUserList runs. The list methods below assume it is set.
        /// </summary>
        private UserListData userListData;
        public UserSavedData activeUserData;
        public Settings settings = new();

        private SaveUtility saveUtility;
        private ContentManager contentManager;
        private GameManager gameManager;
        private LevelManager levelManager;

        [Inject]
        public void Construct(Settings settings, SaveUtility saveUtility, ContentManager contentManager, GameManager gameManager, LevelManager levelManager)
        {
            this.settings = settings;
            this.saveUtility = saveUtility;
            this.contentManager = contentManager;
            this.gameManager = gameManager;
            this.levelManager = levelManager;
        }

        public void Init()
        {
            LoadUserList();
        }

        public void LoadUserList()
        {
            // When Load yields null, a fresh list is built holding only the default user name,
            // with activeUserIndex left at 0, and it is saved at once so the next start finds a
            // file.
            userListData = saveUtility.Load<UserListData>(SaveFileType.userList, settings.debugOn);

            if (userListData == null)
            {
                if (settings.debugOn) Debug.Log("No loginData file found. Creating new loginData file");
                userListData = new();
                userListData.users.Add(gameManager.settings.defaultUserName);
                SaveUserListData(userListData);
            }
        }

        /// <summary>
        /// Only the in-memory index changes here. SaveActiveUserSelection persists it. The default
        /// of -1 makes ReturnActiveUserName return null until a real index is set.
        /// </summary>
        public void SetActiveUser(string userName, int userIndex = -1)
        {
            userListData.activeUserIndex = userIndex;

            saveUtility.SetActiveUser(userName);
        }

        public void SaveActiveUserSelection()
        {
            if (settings.debugOn) Debug.Log("Saved selected user index: " + userListData.activeUserIndex);
            SaveUserListData(userListData);
        }

        public bool AddUser(string userName, bool setActive = true)
        {
            // The name is trimmed before checking, so " Ann " and "Ann" count as the same user.
            // The check uses List.Contains, which is case-sensitive.
            userName = userName.Trim();

            if (string.IsNullOrEmpty(userName) || UserExists(userName))
            {
                Debug.LogWarning($"{userName} invalid user name");
                return false;
            }
            userListData.users.Add(userName);

            if (settings.debugOn) Debug.Log($"Add user {userName} to UserList");

            if (setActive)
            {
                // Duplicates are rejected above, so the index of the last item is always Count -
                // 1, the slot just added. The list itself is not saved here.
                SetActiveUser(userName, userListData.users.IndexOf(userListData.users.Last()));
                if (settings.debugOn) Debug.Log($"Set Active user {userName} to UserList");
            }

            return true;
        }

        public bool RemoveUser(int itemIndex)
        {
            // An itemIndex outside the list makes the indexer throw before anything is removed.
            string userName = userListData.users[itemIndex];

            if (userListData.users.Contains(userName))
            {
                userListData.users.Remove(userName);
                // Also deletes that user's data file. The log only runs when Delete reports
                // success.
                if (saveUtility.Delete(userName, SaveFileType.userData, null, true))
                    if (settings.debugOn) Debug.Log($"Removed user: {userName}");
            }
            else
            {
                Debug.LogWarning($"{userName} does not exist");
                return false;
            }

            // The first remaining user always becomes active. For example, removing index 1 from
            // [A, B, C] leaves [A, C] with A active at index 0. An emptied list gets the default
            // user, who is made active by AddUser.
            if (userListData.users.Any())
            {
                SetActiveUser(userListData.users.FirstOrDefault(), 0);
            }
            else if (AddUser(gameManager.settings.defaultUserName))
            {
                Debug.Log("Add Default user to empty list");
            }

            SaveUserListData(userListData);

            return true;
        }

        public void SaveUserListData(UserListData userListData)
        {
            // Writes the whole list, including activeUserIndex, as the userList file.
            saveUtility.Save(userListData, SaveFileType.userList, settings.debugOn);
        }

        public void LoadActiveUserData(bool useNewUserTestData = false)
        {
            // Load relies on the user that SetActiveUser passed to saveUtility. A new user with no
            // file gets a fresh record built from the active index, the name and the content's
            // difficulty levels, and that record is saved immediately.
            activeUserData = saveUtility.Load<UserSavedData>(SaveFileType.userData, settings.debugOn);

            if (activeUserData == null)
            {
                if (settings.debugOn) Debug.Log($"No UserData file found for {ReturnActiveUserName()} user. Creating new save file");
                activeUserData = new(ReturnActiveUserIndex(), ReturnActiveUserName(), contentManager.difficultyLevels); //Needed at start to avoid nullreference error
                SaveUserSavedData(activeUserData);
            }
        }

        public void SaveUserSavedData(UserSavedData userSavedData)
        {
            // This changes a setting on the shared saveUtility, so the file name stays set to this
            // user for later userData calls too.
            saveUtility.settings.userDataFileName = userSavedData.userName; //set filename to user name
            saveUtility.Save(userSavedData, SaveFileType.userData, settings.debugOn);
        }

        public void SaveActiveUserData()
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }
            SaveUserSavedData(activeUserData);
        }

        /// <summary>
        /// The avatar and difficulty setters only change memory unless save is true, so a caller
        /// can batch several changes and save once.
        /// </summary>
        public void UpdateUserAvatar(int avatarId, bool save = false)
        {
            if(activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }
            activeUserData.userSaveJson.avatarId = avatarId;
            if (save) SaveActiveUserData();
        }

        public void UpdateUserGameDifficulty(string gameDifficulty, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }
            activeUserData.userSaveJson.gameDifficulty = gameDifficulty;
            if (save) SaveActiveUserData();
        }

        public void UpdateUserDataLevels(Report report, bool perfectLevel)
        {
            // A completed report with perfectLevel gives completedPerfect, a completed report
            // without it gives completed, and anything else gives incomplete.
            string levelStatus = report.completeCondition == CompleteCondition.completed.ToString() ? perfectLevel ? LevelStatus.completedPerfect.ToString() : LevelStatus.completed.ToString() : LevelStatus.incomplete.ToString();

            //update userSaveData
            LevelSavedData prevLevelSaveData = activeUserData.ReturnLevelById(contentManager.levelData.contentId); 

            // Statuses are compared by their LevelStatus enum order, so replaying a level can
            // raise the stored status but never lower it. Incomplete runs leave
            // completedDifficulty untouched.
            if (prevLevelSaveData != null)//if user has already played the level
            {
                //only update userSave status if higher
                if (prevLevelSaveData.status.ToEnum<LevelStatus>() < levelStatus.ToEnum<LevelStatus>()) prevLevelSaveData.status = levelStatus;

                //only update userSave completeDifficulty if completed and is higher, doesn´t knows about incomplete
                if (levelStatus != LevelStatus.incomplete.ToString()) prevLevelSaveData.completedDifficulty = ReturnNewCompletedDifficulty(prevLevelSaveData, report.completedDifficulty);
            }
            else //add new levelSave
            {
                Debug.LogWarning("LevelId: " + report.lessonId + " not found in save file. Adding new entry");
                // A new entry passes a null record to ReturnNewCompletedDifficulty, which returns
                // the report's difficulty as it is. Incomplete runs store null instead.
                prevLevelSaveData = new LevelSavedData(gameManager.gameSession.level.levelData.unitId, report.lessonId, levelStatus, false, levelStatus != LevelStatus.incomplete.ToString() ? ReturnNewCompletedDifficulty(prevLevelSaveData, report.completedDifficulty) : null);
                activeUserData.levels.Add(prevLevelSaveData);
            }
            // The levels are re-sorted by levelId after every call, so new entries do not stay at
            // the end. Nothing is saved here, and activeUserData must already be loaded.
            activeUserData.levels = activeUserData.levels.OrderBy(item => item.levelId).ToList();
        }

        /// <summary>
        /// Keeps the stored difficulty when its LevelDifficulty enum rank is at least the new
        /// one's, and otherwise returns the new one. For example, a stored rank of 2 against a new
        /// rank of 1 keeps the stored value. A null record or null stored difficulty returns the
        /// new difficulty.
        /// </summary>
        private string ReturnNewCompletedDifficulty(LevelSavedData levelSavedData, string difficulty)
        {
            if (levelSavedData != null && levelSavedData.completedDifficulty != null)
            {
                if (levelSavedData.completedDifficulty == null || levelSavedData.completedDifficulty.ToEnum<LevelDifficulty>() >= difficulty.ToEnum<LevelDifficulty>()) return (levelSavedData.completedDifficulty);
            }
            return difficulty;
        }

        public string[] ReturnUserNames()
        {
            // Returns an array copy, so editing it does not change the user list.
            return userListData.users.ToArray();
        }

        public int ReturnActiveUserIndex()
        {
            return userListData.activeUserIndex;
        }

        public string ReturnActiveUserName()
        {
            // Returns null when the index is outside the list, as -1 is.
            return userListData.activeUserIndex >= 0 && userListData.users.Count > userListData.activeUserIndex ? userListData.users[userListData.activeUserIndex] : null;
        }

        public bool UserExists(string userName)
        {
            // Exact, case-sensitive match on the stored names.
            return userListData.users.Contains(userName);
        }
    }
}
