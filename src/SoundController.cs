/*
 * Plays sounds by name through static methods. Awake publishes the instance in _instance, and
 * Start builds a name-to-AudioSource map from audioDatas. The static methods then play one sound,
 * stop one, or stop all of them. Unknown names are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
public class SoundController : MonoBehaviour {
	[System.Serializable]
	public class AudioData 
	{
		public string audioName;
		public AudioSource audioSrc;
	}

	public static SoundController _instance;

	public List<AudioData> audioDatas;

	Dictionary<string, AudioSource> m_AudioMap = new Dictionary<string, AudioSource>();

	void Awake()
	{
		_instance = this;
	}

	public static void PlaySound(string soundName)
	{
		AudioSource audioSrc;
		if (_instance.m_AudioMap.TryGetValue(soundName, out audioSrc))
		{
			audioSrc.Play();
		}
	}

	public static void StopSound(string soundName)
	{
		AudioSource audioSrc;
		if (_instance.m_AudioMap.TryGetValue(soundName, out audioSrc))
		{
			audioSrc.Stop();
		}
	}

	public static void StopAllSound()
	{
		foreach (var item  in _instance.m_AudioMap)
		{
			item.Value.Stop();
		}
	}

	void Start()
	{
		// The map is rebuilt here, so it stays empty until Start runs.
		m_AudioMap = new Dictionary<string, AudioSource>();
		for (int i = 0; i < audioDatas.Count; i++)
		{
			// Assigning by indexer means a repeated audioName keeps the last source listed.
			m_AudioMap[audioDatas[i].audioName] = audioDatas[i].audioSrc;
		}
	}
}
