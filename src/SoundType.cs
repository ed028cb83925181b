/*
 * Sound definition asset: a set of clips with volume and pitch ranges, played with a randomly
 * chosen clip and a random volume and pitch on each call. Play and PlayAt route through
 * AudioManager, while PlayInEditor drives a supplied AudioSource directly.
 */
using UnityEngine;
using LandeLor;

[CreateAssetMenu(menuName = "Match3Framework/Data/SoundType")]
public class SoundType : ScriptableObject
{	    
	[SerializeField] [TextArea(3,6)]
	private string description;
	
	public AudioClip[] clips;

	[MinMaxRange(0.1f, 3f)]
	public RangedFloat volume;
	[MinMaxRange(0.1f, 3f)]
	public RangedFloat pitch;

	public void PlayInEditor(AudioSource source)
	{
		// An empty clip array makes every play method return silently.
		if (clips.Length == 0)
			return;

		source.clip = clips[Random.Range(0, clips.Length)];
		source.volume = Random.Range(volume.minValue, volume.maxValue);
		source.pitch = Random.Range(pitch.minValue, pitch.maxValue);
		source.Play();
	}

	public void PlayAt(Vector3 position, float volumeOverride = -1)
	{
		if (clips.Length == 0)
			return;

		// A volumeOverride of exactly -1 means the volume is drawn from its range; pitch is always
		// drawn here.
		AudioManager.Instance.PlaySoundAt(
			clips[Random.Range(0, clips.Length)],
			position,
			volumeOverride == -1 ? Random.Range(volume.minValue, volume.maxValue) : volumeOverride,
			Random.Range(pitch.minValue, pitch.maxValue));
	}

	public void Play(float volumeOverride = -1, float pitchOverride = -1)
	{
		if (clips.Length == 0)
			return;

		// Passes 0f where PlayAt passes a position. A value of -1 for either override selects the
		// random range.
		AudioManager.Instance.PlaySoundAt(
			clips[Random.Range(0, clips.Length)],
			0f,
			volumeOverride == -1 ? Random.Range(volume.minValue, volume.maxValue) : volumeOverride,
			pitchOverride == -1 ? Random.Range(pitch.minValue, pitch.maxValue) : pitchOverride);
	}
}
