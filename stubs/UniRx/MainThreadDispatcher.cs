// Stand-in for UniRx's MainThreadDispatcher: runs a coroutine on the engine stand-in's player loop,
// tied to no game object, so deactivating an object never stops it.
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.StartCoroutine(null, routine);
        }
    }
}
