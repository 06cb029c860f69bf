/*
 * Spawns random prefabs around random targets on a timer. Awake picks the spawning set named by
 * selectedSet and, when that set has no targets, adds this object's own transform. Start runs one
 * coroutine that waits startDelay, then for each of loops iterations spawns one prefab as a child
 * of a target at a random offset and waits a random delay. At the end it destroys or disables this
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TMPro;
using Zenject;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class RandomSpawning : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public string selectedSet;
            public SpawningSet ReturnSelectedSpawningSet() => ReturnSpawningSet(selectedSet);
            public SpawningSet ReturnSpawningSet(string description) => spawningSets.FirstOrDefault(item => item.description == description);
            public List<SpawningSet> spawningSets = new List<SpawningSet>();
        }

        [Serializable]
        public class SpawningSet
        {
            public string description;
            public float startDelay;
            public int loops;
            [Range(0, 100)]
            public float minSpawnDelay;
            [Range(0, 100)]
            public float maxSpawnDelay;
            [Range(0, 1000)]
            public float minRandomPosition;
            [Range(0, 1000)]
            public float maxRandomPosition;
            public float endDelay;
            public bool destoyOnEnd;

            public List<GameObject> prefabs = new List<GameObject>();
            public List<Transform> targets = new List<Transform>();
        }

        public Settings settings = new Settings();
        SpawningSet activeSpawningSet;

        void Awake()
        {
            activeSpawningSet = settings.ReturnSelectedSpawningSet();
            CheckReferences();
        }

        private void Start()
        {
            StartCoroutine(SpawningSeq());
        }

        IEnumerator SpawningSeq()
        {
            yield return new WaitForSeconds(activeSpawningSet.startDelay);

            // With loops 3 this spawns three times, and a random wait of minSpawnDelay to
            // maxSpawnDelay seconds also follows the last spawn before the end step.
            for (int i = 0; i < activeSpawningSet.loops; i++)
            {
                if (gameObject.activeSelf)
                {
                    var target = activeSpawningSet.targets.RandomOption();
                    GameObject FxGameObject = Instantiate(activeSpawningSet.prefabs.RandomOption(), target);
                    // Offset lies in the target's local XY plane, in a random direction, between
                    // minRandomPosition and maxRandomPosition away; e.g. a distance of 10 and the
                    // direction (0.6, 0.8) gives (6, 8).
                    FxGameObject.transform.localPosition = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(activeSpawningSet.minRandomPosition, activeSpawningSet.maxRandomPosition);

                    yield return new WaitForSeconds(UnityEngine.Random.Range(activeSpawningSet.minSpawnDelay, activeSpawningSet.maxSpawnDelay));
                }
            }

            // Destroy waits endDelay seconds, while the disable branch happens at once and ignores
            // endDelay. Since Start runs only once, re-enabling the object does not start spawning
            // again.
            if (activeSpawningSet.destoyOnEnd)
                Destroy(this.gameObject, activeSpawningSet.endDelay);
            else
                this.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // Any disable stops the spawning coroutine, so it does not resume when the object is
            // enabled again.
            StopAllCoroutines();
        }

        void CheckReferences()
        {
            if (!activeSpawningSet.targets.Any())
                activeSpawningSet.targets.Add(transform);
        }
    }
}
