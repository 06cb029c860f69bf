using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Sound switches and volumes, which the options panel changes and GameSavedSettings keeps,
    /// and the music and effect clips found by name.
    /// </summary>
    [System.Serializable]
    public class SoundSettings
    {
        public bool musicOn;
        public bool effectsOn;
        public float musicVolume;
        public float effectsVolume;
        public List<AudioClip> musicClips = new List<AudioClip>();
        public List<AudioClip> effectClips = new List<AudioClip>();

        public AudioClip ReturnMusicClip(string clipName)
        {
            return musicClips.FirstOrDefault(clip => clip != null && clip.name == clipName);
        }

        public AudioClip ReturnEffectClip(string clipName)
        {
            return effectClips.FirstOrDefault(clip => clip != null && clip.name == clipName);
        }
    }
}
