using UnityEngine;

namespace Fenledex.DefendersOfTheForest {
    public class SoundQueue {
        public SoundQueue() {
        }

        private static SoundQueue instance = null;
        public static SoundQueue Instance {
            get {
                if (instance == null)
                    instance = new SoundQueue();

                return instance;
            }
        }

        public void TryToPlay(string sound, AudioSource src) {
			// Any call is dropped while the previously used source still plays, even for a
			// different source.
			if (source != null && source.isPlaying) {
				return;
			}
			if (src.isPlaying) {
				return;
			}
			
            // Kept for the next call's check.
            source = src;
            source.PlayOneShot(SoundPlayer.Sounds[sound]);
        }

        AudioSource source = null;
    }
}
