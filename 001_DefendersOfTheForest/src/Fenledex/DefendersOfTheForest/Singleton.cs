/*
 * Keeps one persistent background-music object alive across scene loads. The first instance starts
 * its AudioSource, muted according to HedeSettings.Music, and marks itself DontDestroyOnLoad. Any
 * later copy unhooks its settings handler and destroys its own GameObject. The static Stop, Start
 * and Shutdown calls all act on the stored instance, so they require one to exist.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class Singleton : MonoBehaviour {
		
		static Singleton instance = null;
		public static Singleton Instance{
			get{
				return instance;
			}
		}

		void Awake(){
			if(instance == null){
				GetComponent<AudioSource>().Play();
                GetComponent<AudioSource>().mute = !HedeSettings.Music;
            }

            HedeSettings.SettingsChangedEvent += SettingsChanged;

			// A duplicate removes the handler it subscribed just above, so that only the surviving
			// instance reacts to settings changes.
			if(instance != null && instance != this){
				HedeSettings.SettingsChangedEvent -= SettingsChanged;
				Destroy(this.gameObject);
			}
			else{
				instance = this;
				DontDestroyOnLoad(this.gameObject);
			}
		}
		
		void SettingsChanged ()
		{
			if(instance != null){
				instance.GetComponent<AudioSource>().mute = !HedeSettings.Music;
			}
		}

		public static void Shutdown(){
            HedeSettings.SettingsChangedEvent -= instance.SettingsChanged;
			Destroy(instance.gameObject);
		}

		public static void Stop(){
			instance.GetComponent<AudioSource>().Stop();
		}
		
		public static void Start(){
			instance.GetComponent<AudioSource>().Play();
		}
	}
}
