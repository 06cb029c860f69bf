using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// Runs small timed UI animations on its own object, so they go on while their targets are
    /// hidden and shown.
    /// </summary>
    public class AnimHelper : MonoBehaviour
    {
        /// <summary>
        /// After the delay, fades the image's colour alpha to 1 (fadeIn) or 0 over the duration.
        /// </summary>
        public void FadeImage(Image image, float delay, float duration, bool fadeIn)
        {
            StartCoroutine(FadeImageSeq(image, delay, duration, fadeIn ? 1f : 0f));
        }

        IEnumerator FadeImageSeq(Image image, float delay, float duration, float alpha)
        {
            yield return new WaitForSeconds(delay);
            float start = image.color.a;
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                image.color = image.color.SetColorAlpha(start + (alpha - start) * time / duration);
                yield return null;
            }
            image.color = image.color.SetColorAlpha(alpha);
        }

        /// <summary>
        /// After the delay, sets each object active (or not), interval seconds apart, then sends
        /// callbackMethod to callbackTarget when both are given.
        /// </summary>
        public void ActivateGameObjectsDelayed(float delay, float interval, bool enable, GameObject callbackTarget, string callbackMethod, params GameObject[] gameObjects)
        {
            StartCoroutine(ActivateGameObjectsSeq(delay, interval, enable, callbackTarget, callbackMethod, gameObjects));
        }

        IEnumerator ActivateGameObjectsSeq(float delay, float interval, bool enable, GameObject callbackTarget, string callbackMethod, GameObject[] gameObjects)
        {
            yield return new WaitForSeconds(delay);
            foreach (GameObject item in gameObjects)
            {
                item.SetActive(enable);
                yield return new WaitForSeconds(interval);
            }
            if (callbackTarget != null && callbackMethod != null)
                callbackTarget.SendMessage(callbackMethod);
        }
    }
}
