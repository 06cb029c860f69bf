using System.Collections;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// A scroll that rolls its content open or shut. After a delayed toggle has taken its toggle
    /// time, the named callback gets the new state, sent upwards from this object to its parents.
    /// </summary>
    public class ScrollGUI : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public float startDelay;
            public float toggleDuration;
        }

        public Settings settings = new Settings();
        public GameObject content;

        public void ToggleImmediate(bool enable)
        {
            StopAllCoroutines();
            content.SetActive(enable);
        }

        public void Toggle(float delay, bool enable = true, string callbackMethod = null)
        {
            StopAllCoroutines();
            StartCoroutine(ToggleSeq(delay, enable, callbackMethod));
        }

        IEnumerator ToggleSeq(float delay, bool enable, string callbackMethod)
        {
            yield return new WaitForSeconds(delay);
            // Opening shows the content as it starts to unroll; closing hides it once rolled up.
            if (enable)
                content.SetActive(true);
            yield return new WaitForSeconds(settings.toggleDuration);
            content.SetActive(enable);

            if (callbackMethod != null)
                SendMessageUpwards(callbackMethod, enable);
        }
    }
}
