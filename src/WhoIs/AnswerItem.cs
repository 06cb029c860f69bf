using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// One answer button; a click goes to AnswerGUI, and the marks show whether it is right.
    /// </summary>
    public class AnswerItem : MonoBehaviour
    {
        public TextMeshProUGUI answerTxt;
        public Button button;
        public GameObject correctMark;
        public GameObject wrongMark;

        public bool isCorrect;
        public AnswerData answerData;

        AnswerGUI answerGUI;

        [Inject]
        public void Construct(AnswerGUI answerGUI)
        {
            this.answerGUI = answerGUI;
        }

        public void Init(AnswerData answerData)
        {
            this.answerData = answerData;
            isCorrect = answerData.isCorrect;
            answerTxt.UpdateText(answerData.answerText);
            button.interactable = true;
            correctMark.SetActive(false);
            wrongMark.SetActive(false);
        }

        public void ButtonClicked()
        {
            answerGUI.AnswerClicked(this);
        }

        public void ShowFeedback()
        {
            correctMark.SetActive(isCorrect);
            wrongMark.SetActive(!isCorrect);
        }

        /// <summary>
        /// A helper's hint: the mark shows, and a wrong answer can no longer be chosen.
        /// </summary>
        public void ShowHint()
        {
            ShowFeedback();
            if (!isCorrect)
                button.interactable = false;
        }
    }
}
