using UnityEngine;

/// <summary>
/// Keeps the camera at a fixed offset from its target.
/// </summary>
public class DiveCamera : MonoBehaviour {
	public static DiveCamera I;
	public Transform target;
	public Vector3 offset;

	void Awake () {
		I = this;
	}

	void LateUpdate () {
		transform.position = target.position + offset;
	}
}
