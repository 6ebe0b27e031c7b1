// Sound stand-in: there is no audio device here, so a played sound is recorded by name and logged.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        /// <summary>The names of the sounds played so far, oldest first.</summary>
        public static readonly List<string> PlayedSounds = new List<string>();

        public static void PlaySound(string soundName)
        {
            PlayedSounds.Add(soundName);
            UnityEngine.Debug.Log("Sound: " + soundName);
        }
    }
}
