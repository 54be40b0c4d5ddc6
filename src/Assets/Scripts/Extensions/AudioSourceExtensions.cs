/*
 * Adds a FadeOut extension that lowers an AudioSource's volume through a coroutine hosted by a
 * MonoBehaviour on the same object, then stops it and restores the starting volume.
 */
using System.Collections;
using UnityEngine;

namespace UnityEngine
{
    public static class AudioSourceExtensions
    {
        public static void FadeOut(this AudioSource a, float duration)
        {
            a.GetComponent<MonoBehaviour>().StartCoroutine(a.FadeOutCore(duration));
        }

        private static IEnumerator FadeOutCore(this AudioSource a, float duration)
        {
            float startVolume = a.volume;

            while (a.volume > 0)
            {
                // Example: with duration 2, volume drops by startVolume/2 per second, reaching
                // zero after about 2 seconds.
                a.volume -= startVolume * Time.deltaTime / duration;
                yield return new WaitForEndOfFrame();
            }

            a.Stop();
            a.volume = startVolume;
        }
    }
}
