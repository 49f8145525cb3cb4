using UnityEngine;

/// <summary>
/// Serializable so that entries can be edited in the AudioManager's inspector array.
/// </summary>
[System.Serializable]
public class Sound
{
	//This is the sounds created, the name
	public string name;
	//This is to add a audio clip, so we can choose an audio to add to our listed "Sound"
	public AudioClip clip;
	//Allows to control the volume slider by using 0f to 1f
	[Range(0f, 1f)]
	public float volume;
	//Allows to control the pitch 
	[Range(.1f, 3f)]
	public float pitch;
	//If True/False, used for background music
	public bool loop;
	//Not to expose them in the Inspector
	[HideInInspector]
	public AudioSource source;
}
