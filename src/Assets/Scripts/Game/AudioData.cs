/*
 * A clip as an asset; AudioEngine.Play plays it one-shot and skips null assets.
 */
using UnityEngine;

public class AudioData : ScriptableObject
{
	public AudioClip m_clip;
}
