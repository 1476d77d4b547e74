/*
 * Each time the object is enabled, plays its AudioSource at a random pitch between pitchMin and
 * pitchMax, after a random delay of up to delayMax seconds.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
	private AudioSource audioSource;

	public float pitchMin = 1f;
	public float pitchMax = 1f;
	public float delayMax;

	private void Awake()
	{
		// Fetched in Awake so it is ready when OnEnable runs.
		audioSource = GetComponent<AudioSource>();
	}

	void OnEnable()
	{
		audioSource.pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
		float delay = delayMax * UnityEngine.Random.value;
		audioSource.PlayDelayed(delay);
	}
}
