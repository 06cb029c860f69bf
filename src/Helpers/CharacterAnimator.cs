using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Plays queued animation triggers on a character, each for its repeats times the step time;
    /// with idle animations on, an empty queue falls back to the idle trigger. The trigger playing
    /// is shown in the state text.
    /// </summary>
    public class CharacterAnimator : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public bool useIdleAnimations;
            public string idleTrigger;
            public float stepDuration;
        }

        public Settings settings = new Settings();
        public TextMeshProUGUI stateTxt;
        public string currentTrigger;

        Queue<TriggerAnimationEvent> queue = new Queue<TriggerAnimationEvent>();
        float playingUntil;

        public void ClearAnimation()
        {
            queue.Clear();
        }

        public void AddTriggerAnimationEvent(TriggerAnimationEvent triggerAnimationEvent)
        {
            queue.Enqueue(triggerAnimationEvent);
        }

        /// <summary>
        /// Drops what is queued and plays this one at once.
        /// </summary>
        public void PlayTriggerAnimationEvent(TriggerAnimationEvent triggerAnimationEvent)
        {
            queue.Clear();
            Play(triggerAnimationEvent);
        }

        void Update()
        {
            if (Time.time < playingUntil)
                return;
            if (queue.Count > 0)
                Play(queue.Dequeue());
            else if (currentTrigger != (settings.useIdleAnimations ? settings.idleTrigger : null))
                SetTrigger(settings.useIdleAnimations ? settings.idleTrigger : null);
        }

        void Play(TriggerAnimationEvent triggerAnimationEvent)
        {
            SetTrigger(triggerAnimationEvent.trigger);
            playingUntil = Time.time + settings.stepDuration * triggerAnimationEvent.repeats;
        }

        void SetTrigger(string trigger)
        {
            currentTrigger = trigger;
            stateTxt.UpdateText(trigger);
        }
    }
}
