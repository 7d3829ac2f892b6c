using UnityEngine;

namespace Game.Managers
{
    public static class SoundManager
    {
        public enum SoundType
        {
            Sound,
        }

        /// <summary>
        /// Plays the clip once at the point; without a clip nothing plays.
        /// </summary>
        public static void PlaySoundAtPosition(AudioClip clip, Vector3 position, SoundType soundType)
        {
            if (clip == null)
            {
                return;
            }
            AudioSource.PlayClipAtPoint(clip, position);
        }
    }
}
