/*
 * A scene singleton. Its static Play fires a clip one-shot on its audio source and does nothing if
 * the asset, the instance or the source is missing.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioEngine : MonoBehaviour
{
	public AudioMixer m_masterMixer;
	public AudioSource m_audioSource;

	private static AudioEngine m_instance;

	public static AudioEngine Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	public static void Play(AudioData audio)
	{
		if (audio && m_instance && m_instance.m_audioSource)
			m_instance.m_audioSource.PlayOneShot(audio.m_clip);
	}
}
