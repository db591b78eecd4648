/*
 * Publishes the scene's splash particles and water plane, found by object name in Start, through a
 * static instance.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
	public static GameManager I;
	public ParticleSystem waterParticles;
	public Transform waterPlane;

	void Start () {
		I = this;
		waterParticles = GameObject.Find("SplashParticles").GetComponent<ParticleSystem>();
		waterPlane = GameObject.Find("Water Plane").transform;
	}

	void OnDestroy () {
		I = null;
	}

	void Update () {
	}
}
