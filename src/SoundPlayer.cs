using UnityEngine;

public class SoundPlayer : MonoBehaviour {
	public static SoundPlayer I;
	public AudioSource hitSound;
	public float loudestHit = 20f;

	void Awake () {
		I = this;
	}

	// The volume is the impact over the loudest hit, clamped to 0..1.
	public static void PlayHitSound (float impact) {
		I.hitSound.volume = Mathf.Clamp01(impact / I.loudestHit);
		I.hitSound.Play();
	}
}
