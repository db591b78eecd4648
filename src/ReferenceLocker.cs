using UnityEngine;

/// <summary>
/// Scene references that the diver copies when it starts.
/// </summary>
public class ReferenceLocker : MonoBehaviour {
	public UILabel divePower;
	public UILabel altitude;
	public ParticleSystem splash;
	public Transform platform;
	public Transform waterPlane;
	public UIButton tuckButton;
	public UIButton pikeButton;
	public UIButton startDiveButton;
}
