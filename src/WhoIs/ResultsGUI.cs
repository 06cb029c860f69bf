/*
 * Fills in an end-of-round results screen. Once Zenject injects localization and audio, the caller
 * passes a report and session to UpdateStandardResults. It decides win or loss from the report,
 * sets the title and the correct and wrong answer counts, then picks a ResultSet for the same
 * outcome. That set swaps the sprites, spawns a particle and starts a sound coroutine. Extra lines
 * are found by their description key and shown or hidden one at a time or as a group, and
 * disabling the object hides the extra lines and destroys the spawned particle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

namespace Template.WhoIs
{
    public class ResultsGUI : MonoBehaviour
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI subTitle;
        public Image background;
        public Image foreground;
        public Image decor;

        public Transform particlePoint;

        public Transform resultLinesParent;
        public List<ResultLine> resultLines = new List<ResultLine>();
        public List<ResultLine> extraLines = new List<ResultLine>();

        public List<Toggle> starToggles;

        public List<ResultSet> resultSets = new List<ResultSet>();

        /// <summary>
        /// Set only in UpdateStandardResults and read by the title and result-set choice, so both
        /// must run after it in that call.
        /// </summary>
        private bool win = false;
        private GameObject activeParticle;

        Localization localization;
        AudioManager audioManager;

        [Inject]
        public void Construct(Localization localization, AudioManager audioManager)
        {
            this.localization = localization;
            this.audioManager = audioManager;

            Init();
        }

        private void Init()
        {
            // Collects ResultLine children of resultLinesParent only when the inspector list is
            // null or empty; a filled list is kept as it is.
            if(resultLines == null || resultLines != null && !resultLines.Any())
                resultLines = resultLinesParent.ReturnChildListMonoBehaviour<ResultLine>();
        }

        #region Results
        public void UpdateStandardResults(Report report, GameSession gameSession)
        {
            // Win only when completeCondition equals the name of CompleteCondition.completed; any
            // other string, null included, counts as a loss.
            win = report.completeCondition == CompleteCondition.completed.ToString();

            UpdateTextsAndStandardValues(report, gameSession);

            ResultSet resultSet = SelectResultSet(gameSession);
            // With no ResultSet matching the outcome, images, particle and sound are skipped,
            // though the texts were already updated.
            if (resultSet != null)
            {
                UpdateResultImages(resultSet);
                PlayParticle(resultSet);
                StartCoroutine(PlaySfxSeq(resultSet));
            }
        }

        private void UpdateTextsAndStandardValues(Report report, GameSession gameSession)
        {
            // Three outcomes: a perfect win gives "finishPerfect", any other win "finish", and a
            // loss "tryAgain".
            UpdateText(title, localization.Txt((win) ? (gameSession.perfectLevel) ? "finishPerfect" : "finish" : "tryAgain"));
            ReturnLine("correctAnswers").UpdateValue(report.correct.ToString());
            ReturnLine("wrongAnswers").UpdateValue(report.wrong.ToString());
        }

        /// <summary>
        /// Keys are looked up in resultLines, not extraLines; an unknown key is ignored, and a
        /// found line is also made visible.
        /// </summary>
        public void UpdateExtraResultLineValue(string Key, int Value)
        {
            ResultLine line = ReturnLine(Key);
            if (line != null)
            {
                line.UpdateValue(Value.ToString());
                line.Show(true);
            }
        }

        public void UpdateExtraResultLineLabel(string Key, string txt)
        {
            ResultLine line = ReturnLine(Key);
            if (line != null)
            {
                line.UpdateLabel(txt);
                line.Show(true);
            }
        }

        public void DisableExtraResults()
        {
            foreach (ResultLine line in extraLines)
                if (line != null)
                    line.Show(false);
        }

        public void DisableExtraResultLine(string Key)
        {
            ResultLine line = ReturnLine(Key);
            if (line != null)
                line.Show(false);
        }

        /// <summary>
        /// A null list does nothing; repeated keys update the same line in order, so the last value
        /// stays.
        /// </summary>
        public void UpdateExtraResults(List<KeyValuePair<string, int>> extraResultList = null)
        {
            if (extraResultList != null)
            {
                foreach (KeyValuePair<string, int> kvp in extraResultList)
                    UpdateExtraResultLineValue(kvp.Key, kvp.Value);
            }
        }

        public void EnableExtraResults(bool enable)
        {
            foreach (ResultLine line in extraLines)
                if (line != null)
                    line.Show(enable);
        }

        public void ShowLineTexts(bool enable)
        {
            foreach (ResultLine line in resultLines)
                if (line != null)
                    line.Show(enable);
        }

        private void UpdateText(TextMeshProUGUI textMesh, string txt)
        {
            if (textMesh != null)
                textMesh.text = txt;
        }

        private void UpdateResultImages(ResultSet resultSet)
        {
            if (resultSet != null)
            {
                background.UpdateSprite(resultSet.background);
                foreground.UpdateSprite(resultSet.foreground);
                decor.UpdateSprite(resultSet.decor);
            }
        }

        public void UpdateScore(float value)
        {
            // Star i is on when value is above i, so 2.5 lights stars 0, 1 and 2, while zero or a
            // negative value lights none.
            for (int i = 0; i < starToggles.Count; i++)
                starToggles[i].isOn = (value != 0 && value > i) ? true : false;

            // Applies the canvas update at once so the new toggle states show in this frame.
            Canvas.ForceUpdateCanvases();
        }
        #endregion

        #region Particle
        private void PlayParticle(ResultSet resultSet)
        {
            // Spawned under particlePoint; only the latest instance is kept in activeParticle, so
            // RemoveParticle destroys only that one.
            if (resultSet != null && resultSet.particle != null)
                activeParticle = Instantiate(resultSet.particle, particlePoint);
        }
        #endregion

        #region SFX
        private IEnumerator PlaySfxSeq(ResultSet resultSet)
        {
            do
            {
                PlaySfx(resultSet);
                // Waits a random 20 to 40 percent of the clip length, so a 2 second clip plays
                // again after 0.4 to 0.8 seconds; without a clip the wait is zero seconds.
                yield return new WaitForSeconds(((resultSet.audioClip != null) ? resultSet.audioClip.length : 0) * Random.Range(0.2f, 0.4f));
            } while (gameObject.activeInHierarchy && resultSet.repeatAudio);
        }

        private void PlaySfx(ResultSet resultSet)
        {
            if (resultSet != null && resultSet.audioClip != null)
                audioManager.PlayEffectImmediately(resultSet.audioClip, true);
        }
        #endregion

        #region Clean
        private void OnDisable()
        {
            EnableExtraResults(false);
            RemoveParticle();
        }

        private void RemoveParticle()
        {
            if (activeParticle != null)
                Destroy(activeParticle);
        }
        #endregion

        #region Helpers
        private ResultLine ReturnLine(string description)
        {
            // Returns the first line whose description matches, or null; later lines with the same
            // description are never reached.
            return resultLines.FirstOrDefault(item => item.description == description);
        }

        private ResultSet SelectResultSet(GameSession gameSession)
        {
            // These keys differ from the title keys: "completedPerfect", "completed" or
            // "incomplete".
            return ReturnResultSet((win) ? (gameSession.perfectLevel) ? "completedPerfect" : "completed" : "incomplete");
        }

        private ResultSet ReturnResultSet(string description)
        {
            return resultSets.FirstOrDefault(item => item.description == description);
        }

        /// <summary>
        /// Serializable so entries can be edited in the inspector; description is the key
        /// SelectResultSet matches.
        /// </summary>
        [System.Serializable]
        public class ResultSet
        {
            public string description;
            public Sprite background;
            public Sprite foreground;
            public Sprite decor;
            public GameObject particle;

            public AudioClip audioClip;
            public bool repeatAudio;
        }
        #endregion
    }
}
