using System;
using UnityEngine;

public class AudioManager : MonoBehaviour {
	
	//Define a Sound called sounds, it is an array
	public Sound[] sounds;

	/// <summary>
	/// Each Sound gets its own AudioSource on this object in Awake, so Play works from any Start
	/// onward. Volume, pitch and loop are copied once here, so later edits to a Sound's fields do
	/// not reach its source.
	/// </summary>
	void Awake() {
		foreach (Sound sound in sounds) {
			sound.source = gameObject.AddComponent<AudioSource>();
			sound.source.clip = sound.clip;

			sound.source.volume = sound.volume;
			sound.source.pitch = sound.pitch;
			sound.source.loop = sound.loop;
		}
	}

	// Start and Update methods are not needed since there is no need to call on the methods in the Start or Update methods.

	public void Play(string name) {
		// Only the first Sound with a matching name is played. An unknown name only logs a
		// warning.
		Sound s = Array.Find(sounds, sound => sound.name == name);
		if (s == null) {
			Debug.LogWarning("Sound: " + name + " not found!");
			return;
		}
		s.source.Play();
	}
}
