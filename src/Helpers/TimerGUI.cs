/*
 * Init shows a starting duration, which the next Update replaces with the injected Timer's
 * remaining time. That time is converted from milliseconds to whole seconds every frame.
 */
using TMPro;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Shows the timer's remaining whole seconds.
    /// </summary>
    public class TimerGUI : MonoBehaviour
    {
        public TextMeshProUGUI timerTxt;

        Timer timer;

        [Inject]
        public void Construct(Timer timer)
        {
            this.timer = timer;
        }

        public void Init(int duration)
        {
            UpdateTimerText(duration);
        }

        void Update()
        {
            // Rounding up means 1200 ms shows 2, and 0 appears only at 0 ms.
            UpdateTimerText(Mathf.CeilToInt(timer.ReturnTimer() / 1000f));
        }

        void UpdateTimerText(int seconds)
        {
            timerTxt.UpdateText(seconds.ToString());
        }
    }
}
