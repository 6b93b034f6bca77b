// Stand-in for ClockStone Audio Toolkit's AudioController and AudioObject: remembers what plays and the category volumes; no sound.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	static AudioController instance;
	readonly List<AudioObject> playing = new List<AudioObject>();
	readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	static AudioController Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("[AudioController]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AudioController>();
			}
			return instance;
		}
	}

	// host-facing: the audio IDs playing now, oldest first
	public static List<string> Playing => Instance.playing.ConvertAll(o => o.audioID);

	public static AudioObject Play(string audioID)
	{
		var audioObject = new AudioObject(audioID);
		// An entry stays until it is stopped here, because nothing in this stub finishes playing;
		// the toolkit's sounds end with their clips.
		Instance.playing.Add(audioObject);
		return audioObject;
	}

	public static void Stop(string audioID) { Instance.playing.RemoveAll(o => o.audioID == audioID); }

	public static bool IsPlaying(string audioID) => Instance.playing.Exists(o => o.audioID == audioID);

	public static void SetCategoryVolume(string name, float volume) { Instance.categoryVolumes[name] = volume; }

	public static float GetCategoryVolume(string name) => Instance.categoryVolumes.TryGetValue(name, out float v) ? v : 1f;

	internal static void Stop(AudioObject audioObject) { Instance.playing.Remove(audioObject); }
}

public class AudioObject
{
	public readonly string audioID;

	internal AudioObject(string audioID) { this.audioID = audioID; }

	/// <summary>
	/// Empty in this stub; the toolkit fades the sound's volume in over fadeInTime.
	/// </summary>
	public void FadeIn(float fadeInTime) { }
	public void Stop() { AudioController.Stop(this); }
}
