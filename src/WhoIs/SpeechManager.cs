/*
 * Plays a scripted conversation between characters for the sequence named in
 * settings.selectedSequence. A coroutine advances one step per defaultStepDelay. Each step shows
 * only the characters listed in it and moves each speaker to its next localized line. A step's
 * particles and audio play once, and the audio can repeat until the next step. Init must run
 * before StartSequence: it resets the shared step index and creates a per-character line counter
 * that PlaySequenceStep reads. After the last step, a TreasureSpeechCompleted player event is
 * sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using TMPro;
using UnityEngine;
using Zenject;

namespace Template.WhoIs
{
    public class SpeechManager : MonoBehaviour
    {

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string selectedSequence;
            public List<CharacterSet> characterSets = new();
            public List<SpeechSet> speechSets = new();
            public List<SequenceSet> sequenceSets = new();

            public CharacterSet ReturnCharacterSet(string description)
            {
                return characterSets.FirstOrDefault(item => item.description == description);
            }

            public SpeechSet ReturnSpeechSet(string description)
            {
                return speechSets.FirstOrDefault(item => item.description == description);
            }

            public SequenceSet ReturnSequenceSet(string description)
            {
                return sequenceSets.FirstOrDefault(item => item.description == description);
            }
        }

        [Serializable]
        public class CharacterSet
        {
            public string description;
            public GameObject characterParent;
            public TextMeshProUGUI speechBubble;
        }

        [Serializable]
        public class SpeechSet
        {
            public string description;
            public List<SpeechStep> speechSteps = new();
        }

        [Serializable]
        public class SpeechStep
        {
            public string localizationKey;
        }

        [Serializable]
        public class SequenceSet
        {
            public string description;
            public float defaultStepDelay;
            public List<SequenceStep> sequenceSteps = new();
        }

        [Serializable]
        public class SequenceStep
        {
            public AudioClip audioClip;
            public bool repeatAudio;
            public List<string> speechs = new();
            public List<GameObject> particles = new();
        }

        public Transform particlePoint;
        private GameObject activeParticle;

        /// <summary>
        /// Index of the next step to play. SpeechSeq, the public AdvanceSequence and PlaySfxSeq all
        /// share it, and PlaySfxSeq stops repeating once it changes.
        /// </summary>
        private int speechCounter = 0;

        /// <summary>
        /// For each character description, the number of lines that character has already spoken.
        /// </summary>
        private Dictionary<string, int> stepCounters = new();

        public Settings settings = new();

        private Localization localization;
        private SceneStateManager sceneStateManager;
        private AudioManager audioManager;

        [Inject]
        public void Construct(Localization localization, SceneStateManager sceneStateManager, AudioManager audioManager)
        {
            this.localization = localization;
            this.sceneStateManager = sceneStateManager;
            this.audioManager = audioManager;
        }

        public void Init()
        {
            speechCounter = 0;

            stepCounters.Clear();

            //set stepCounters
            foreach (CharacterSet characterSet in settings.characterSets)
            {
                // Dictionary.Add throws if two character sets share a description.
                stepCounters.Add(characterSet.description, 0);
            }
        }

        public void StartSequence()
        {
            // When no sequence set matches selectedSequence, FirstOrDefault gives null and the
            // coroutine throws when it reads the steps.
            StartCoroutine(SpeechSeq(0f, settings.ReturnSequenceSet(settings.selectedSequence)));
        }

        IEnumerator SpeechSeq(float startDelay, SequenceSet sequenceSet)
        {
            yield return new WaitForSeconds(startDelay);

            // With 3 steps and a defaultStepDelay of 2, steps play at 0, 2 and 4 seconds, and
            // completion fires at 6 seconds. Extra AdvanceSequence calls from elsewhere use up
            // steps, so later loop passes do nothing.
            for (int i = 0; i < sequenceSet.sequenceSteps.Count; i++)
            {
                AdvanceSequence(sequenceSet);
                yield return new WaitForSeconds(sequenceSet.defaultStepDelay);
            }
            SequenceCompleted();
        }

        public void AdvanceSequence(SequenceSet sequenceSet)
        {
            // Plays the step at the current index and then advances the index. Once the index
            // reaches the end, calls do nothing.
            if (speechCounter < sequenceSet.sequenceSteps.Count) PlaySequenceStep(sequenceSet.sequenceSteps[speechCounter++]);
        }

        private void PlaySequenceStep(SequenceStep sequenceStep)
        {
            bool stepEffectsPlayed = false;
            foreach (CharacterSet characterSet in settings.characterSets)
            {
                // A character speaks in a step only if its description is in that step's speechs
                // list. The step's audio and particles play once, with the first one that speaks.
                bool active = sequenceStep.speechs.Contains(characterSet.description); //All sounds are also in the speechbuble list. If not, it won´t play.

                // Characters not named in the step are hidden, so only the speakers of the current
                // step are visible.
                EnableCharacter(characterSet, active);

                if (active)
                {
                    string id = characterSet.description;

                    //update speech bubble text
                    SpeechSet speechSet = settings.ReturnSpeechSet(id);
                    // A speech set with the same description must exist. When a character has used
                    // all its lines, its bubble keeps the last text.
                    if (stepCounters[id] < speechSet.speechSteps.Count)
                        characterSet.speechBubble.UpdateText(localization.Txt(speechSet.speechSteps[stepCounters[id]++].localizationKey));

                    //add particles
                    if (!stepEffectsPlayed && sequenceStep.particles.Any())
                    {
                        foreach (GameObject particle in sequenceStep.particles)
                        {
                            PlayParticle(particle);
                        }
                    }

                    //play audio
                    if (!stepEffectsPlayed && sequenceStep.audioClip != null)
                    {
                        // speechCounter has already been advanced past this step, so the repeat
                        // loop ends as soon as another step plays.
                        StartCoroutine(PlaySfxSeq(sequenceStep, speechCounter));
                    }
                    stepEffectsPlayed = true;
                }
            }
        }

        private void EnableCharacter(CharacterSet characterSet, bool enable)
        {
            characterSet.characterParent.SetActive(enable);
        }

        private void PlayParticle(GameObject particlePrefab)
        {
            // activeParticle keeps only the most recent instance, and that is the one
            // RemoveParticle destroys.
            if (particlePrefab != null) activeParticle = Instantiate(particlePrefab, particlePoint);
        }

        IEnumerator PlaySfxSeq(SequenceStep sequenceStep, int startSpeechCounter)
        {
            do
            {
                PlaySfx(sequenceStep);
                // Waits 20–40% of the clip length before repeating, so a 5-second clip waits
                // between 1 and 2 seconds. The clip always plays at least once. It repeats only
                // while the object is active, repeatAudio is set and no new step has played.
                yield return new WaitForSeconds(sequenceStep.audioClip.length * UnityEngine.Random.Range(0.2f, 0.4f));
            } while (gameObject.activeInHierarchy && sequenceStep.repeatAudio && (speechCounter == startSpeechCounter));
        }

        private void PlaySfx(SequenceStep sequenceStep)
        {
            if (sequenceStep != null && sequenceStep.audioClip != null)
            {
                audioManager.PlayEffectImmediately(sequenceStep.audioClip, true);
            }
        }

        private void SequenceCompleted()
        {
            // Signals the end of the sequence to the scene state by the action's name string.
            sceneStateManager.PlayerEvent(nameof(SceneStateManager.PlayerActionType.TreasureSpeechCompleted));
        }

        private void OnDisable()
        {
            // Destroys the tracked particle when the manager is disabled.
            RemoveParticle();
        }

        private void RemoveParticle()
        {
            if (activeParticle != null) Destroy(activeParticle);
        }
    }
}
