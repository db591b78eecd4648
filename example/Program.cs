/*
 * Builds a small diving scene and plays it through from the console. BuildScene wires the global
 * managers, the interface objects, a diver with two limbs and a camera, and returns the diver.
 * Main adds console listeners to the Messenger events and then drives two dives with Frames and
 * HoldStart, pressing buttons and sending contacts by SendMessage. Frames also raises the water
 * trigger itself, because the physics in UnityEngine here has no collisions.
 */
using System;
using UnityEngine;

/// <summary>
/// The program's start, doing the engine's part: it builds the scene, runs a session frame by frame,
/// presses the buttons, sends the water and rock contacts and prints what the scripts do.
/// </summary>
public static class Example {
	/// <summary>
	/// At 1/64 s a frame, 64 frames make one second, so the diver's maxPressTime of 1 is 64 frames
	/// and its respawnTime of 2 is 128 frames.
	/// </summary>
	public const float FrameTime = 1 / 64f;

	/// <summary>
	/// AddComponent runs Awake at once, but Start waits for the first Engine.Frame. Every field set
	/// below is therefore in place before any Start reads it, so call Frames only after this
	/// returns.
	/// </summary>
	public static Diver BuildScene () {
		GameObject global = new GameObject("- Global");
		ReferenceLocker references = global.AddComponent<ReferenceLocker>();
		GUIInteraction gui = global.AddComponent<GUIInteraction>();
		DiveMananger dives = global.AddComponent<DiveMananger>();
		global.AddComponent<GameManager>();
		SoundPlayer sound = global.AddComponent<SoundPlayer>();
		sound.hitSound = global.AddComponent<AudioSource>();

		references.splash = new GameObject("SplashParticles").AddComponent<ParticleSystem>();
		references.waterPlane = new GameObject("Water Plane").transform;
		references.waterPlane.gameObject.AddComponent<Collider>();
		references.platform = new GameObject("Platform").transform;
		references.platform.position = new Vector3(0, 20, 0);
		references.divePower = new GameObject("Power Label").AddComponent<UILabel>();
		references.altitude = new GameObject("Altitude Label").AddComponent<UILabel>();
		references.tuckButton = new GameObject("Tuck Button").AddComponent<UIButton>();
		references.pikeButton = new GameObject("Pike Button").AddComponent<UIButton>();
		references.startDiveButton = new GameObject("Start Dive Button").AddComponent<UIButton>();

		gui.tutorialPanel = new GameObject("Tutorial Panel");
		gui.toggleTutorial = gui.tutorialPanel.AddComponent<UIToggle>();
		gui.toggleTutorial.value = true;
		gui.tuturialOne = new GameObject("Tutorial One");
		gui.tuturialTwo = new GameObject("Tutorial Two");
		gui.tuturialTwo.SetActive(false);
		gui.tuturialThree = new GameObject("Tutorial Three");
		gui.tuturialThree.SetActive(false);
		gui.panelDiveAttempt = new GameObject("Dive Attempt Panel");
		gui.panelOverlay = new GameObject("Overlay Panel");

		dives.hiddenJumpButton = new GameObject("Hidden Jump Button");
		dives.advancedMode = true;
		// DiveMananger picks from these by player.currentDive. When the second one's dive
		// completes, currentDive reaches the array's length and the game ends.
		dives.performances = new[] {
			new DiveMananger.Performance { divePower = 100, rotateDirection = 1, targetRotations = 1 },
			new DiveMananger.Performance { divePower = 60, rotateDirection = -1, targetRotations = 0.5f, feetFirst = true }
		};

		GameObject body = new GameObject("Diver");
		body.AddComponent<Rigidbody>();
		body.AddComponent<Collider>();
		Diver diver = body.AddComponent<Diver>();
		diver.animator = body.AddComponent<Animator>();
		diver.respawnTime = 2;
		diver.maxPressTime = 1;
		diver.spawnOffset = new Vector3(0, 1, 0);
		body.transform.position = references.platform.position + diver.spawnOffset;
		diver.cameraTarget = body.transform;
		// Each limb starts at the body and is parented to it, so a change of the body's position
		// moves the limb by the same amount. The ?? keeps the first limb, the Arm, as the ragdoll
		// camera target.
		foreach (string limb in new[] { "Arm", "Leg" }) {
			Transform part = new GameObject(limb).transform;
			part.position = body.transform.position;
			part.parent = body.transform;
			part.gameObject.AddComponent<Rigidbody>();
			diver.ragdollCameraTarget = diver.ragdollCameraTarget ?? part;
		}

		DiveCamera camera = new GameObject("Camera").AddComponent<DiveCamera>();
		camera.target = diver.cameraTarget;
		camera.offset = new Vector3(0, 2, -10);
		return diver;
	}

	// Runs frames; the diver's collider, while enabled, meets the water when it crosses the plane.
	public static void Frames (Diver diver, int count) {
		// The water trigger goes out only on the frame where the diver moves from above the plane
		// to on or below it. It goes out never while the diver's collider is disabled, as it is
		// after the rocks.
		for (int i = 0; i < count; i++) {
			float before = diver.transform.position.y;
			Engine.Frame(FrameTime);
			Transform water = GameManager.I.waterPlane;
			if (before > water.position.y && diver.transform.position.y <= water.position.y && diver.collider.enabled) {
				diver.gameObject.SendMessage("OnTriggerEnter", water.GetComponent<Collider>());
			}
		}
	}

	// Holds the start button, with the mouse held, for a number of frames, then lets go.
	public static void HoldStart (Diver diver, int frames) {
		// The held frames count toward the one-second charge. Engine.Frame clears mouseUp, so the
		// release is seen for one frame only.
		Input.mouseHeld = true;
		diver.gameObject.SendMessage("StartDivePressed", true);
		Frames(diver, frames);
		Input.mouseHeld = false;
		Input.mouseUp = true;
		diver.gameObject.SendMessage("StartDivePressed", false);
	}

	static void Print (Diver diver, string moment) {
		Console.WriteLine("[" + moment + "] " + diver.divePower.text + " | altitude " + diver.altitude.text + " | time scale " + Time.timeScale);
	}

	static void Main () {
		foreach (string name in new[] { "DiverMessengerSet", "GameStarted", "DiveStarted", "PerformanceReady", "TuckStarting", "TuckEnding",
			"PikeStarting", "PikeEnding", "DivePositionStarting", "FeetFirstStarting", "DiveCompleted", "GameCompleted" }) {
			Messenger.AddListener(name, () => Console.WriteLine("event " + name));
		}
		Messenger.AddListener<bool>("AdvancedModeSet", on => Console.WriteLine("event AdvancedModeSet " + on));
		Messenger.AddListener<DiveMananger.Performance>("DiveReady", p => Console.WriteLine("event DiveReady: power " + p.divePower
			+ ", direction " + p.rotateDirection + ", target " + p.targetRotations + " turns, feet first " + p.feetFirst));
		Messenger.AddListener<Diver.DiveScore>("DiveScored", s => Console.WriteLine("event DiveScored: accuracy " + s.diveAccuracy.ToString("0.000")
			+ ", entry angle " + s.entryAngle.ToString("0.00") + ", mixed " + s.mixedJump + ", jump power " + s.jumpPower));

		Diver diver = BuildScene();
		Frames(diver, 1);
		Print(diver, "ready");
		Console.WriteLine("camera follows " + DiveCamera.I.target.gameObject.name);

		Console.WriteLine("-- dive 1: hold start for half the charge window");
		HoldStart(diver, 32);
		Print(diver, "released");
		// The 32 held frames plus these 32 make the one-second wait of LaunchAfterCharge, so the
		// launch comes on the last of them. The tests show tutorial two appearing on that frame
		// and the time scale dropping to 0.
		Frames(diver, 32);
		Console.WriteLine("launch velocity " + diver.rigid.velocity + "; tutorial two showing: " + GUIInteraction.I.tuturialTwo.activeSelf);
		// At time scale 0 each frame has a deltaTime of 0, so these 8 frames move nothing.
		Frames(diver, 8);
		Print(diver, "paused");
		diver.gameObject.SendMessage("TuckPressed", true);
		// These 40 frames and the 24 after the pike press make 64 frames after the tuck press, the
		// frame on which the tests show tutorial three appearing.
		Frames(diver, 40);
		diver.gameObject.SendMessage("TuckPressed", false);
		diver.gameObject.SendMessage("PikePressed", true);
		Frames(diver, 24);
		Print(diver, "tutorial three showing: " + GUIInteraction.I.tuturialThree.activeSelf);
		Input.anyKeyDown = true;
		Frames(diver, 1);
		Console.WriteLine("key pressed: tutorial panel " + GUIInteraction.I.tutorialPanel.activeSelf + ", toggle " + GUIInteraction.I.toggleTutorial.value);
		Frames(diver, 16);
		diver.gameObject.SendMessage("PikePressed", false);
		Print(diver, "spin over");
		while (diver.state == Diver.DiverState.Diving) Frames(diver, 1);
		Print(diver, "in the water, state " + diver.state);
		// These 128 frames are two seconds, the respawnTime. After them the tests show
		// DiveCompleted and the diver back at (0, 21, 0).
		Frames(diver, 128);
		Console.WriteLine("respawned at " + diver.transform.position + ", state " + diver.state);

		Console.WriteLine("-- dive 2: hold start for the whole charge window, then the rocks");
		HoldStart(diver, 64);
		Print(diver, "released");
		Console.WriteLine("launch velocity " + diver.rigid.velocity);
		while (diver.transform.position.y > 10) Frames(diver, 1);
		// The contact's impact is the current velocity. The tests show an impactForceSum of (0,
		// -10, 0) giving a hit volume of 0.5, and (0, -30, 0) clamped to 1.
		diver.gameObject.SendMessage("OnCollisionEnter", new Collision { impactForceSum = diver.rigid.velocity });
		Frames(diver, 1);
		Console.WriteLine("state " + diver.state + ", hit sound volume " + SoundPlayer.I.hitSound.volume.ToString("0.00")
			+ ", ragdoll " + diver.animator.GetBool("IsRagdoll") + ", camera follows " + DiveCamera.I.target.gameObject.name);
		Engine.End();
	}
}
