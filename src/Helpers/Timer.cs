using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Level countdown in milliseconds. It counts only while started, active and in game, so a
    /// paused game keeps its time; at zero it stops and raises onTimeUp.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        public bool timerOn;
        public int totalTime;
        public UnityEvent onTimeUp = new UnityEvent();

        float remainingTime;
        bool active;
        bool running;
        StateManager stateManager;

        [Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }

        /// <summary>
        /// Back to the full totalTime, stopped.
        /// </summary>
        public void Reset()
        {
            remainingTime = totalTime;
            running = false;
        }

        public void Activate(bool enable)
        {
            active = enable;
        }

        public void StartTimer()
        {
            running = true;
        }

        public void Stop()
        {
            running = false;
        }

        /// <summary>
        /// Adds (or with a negative value takes) seconds; the time never goes below zero.
        /// </summary>
        public void AdjustTimer(int seconds, bool debugOn)
        {
            remainingTime = Mathf.Max(0, remainingTime + seconds * 1000f);
            if (debugOn) Debug.Log("Timer adjusted by " + seconds + " s to " + ReturnTimer() + " ms");
        }

        /// <summary>
        /// Remaining milliseconds.
        /// </summary>
        public int ReturnTimer()
        {
            return Mathf.CeilToInt(remainingTime);
        }

        void Update()
        {
            if (!timerOn || !active || !running || stateManager.gameState != GameState.inGame)
                return;

            remainingTime -= Time.deltaTime * 1000f;
            if (remainingTime <= 0)
            {
                remainingTime = 0;
                running = false;
                onTimeUp.Invoke();
            }
        }
    }
}
