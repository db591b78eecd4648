/*
 * Drives the diving scripts through Example.BuildScene, Example.Frames and Example.HoldStart, and
 * checks their states, labels, physics values, sounds and Messenger events. The constructor
 * records named events and DiveScored scores into per-test lists, clears the ad and achievement
 * records, and builds a fresh scene. Dispose ends the scene, resets the start state and removes
 * the exact delegates that were added. Launch brings the diver to its launch frame, and FallTo
 * steps frames until the diver is at or below a height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The scripts share static state, so the tests stay in one class, which xunit runs one at a time.
// Each builds the example's scene, drives it as the example does, and ends it.
public class DiveTests : IDisposable {
	static readonly string[] Names = { "DiveStarted", "TuckStarting", "TuckEnding", "PikeStarting", "PikeEnding",
		"DivePositionStarting", "FeetFirstStarting", "DiveCompleted", "GameCompleted" };
	/// <summary>
	/// The added delegates are kept so that Dispose can remove those exact instances. A new lambda
	/// would not equal the added one, so Remove would find nothing and the old listener would keep
	/// adding to this instance's list in later tests.
	/// </summary>
	readonly List<Action> recorders = new List<Action>();
	readonly List<string> events = new List<string>();
	readonly List<Diver.DiveScore> scores = new List<Diver.DiveScore>();
	readonly Diver diver;

	public DiveTests () {
		foreach (string name in Names) {
			recorders.Add(() => events.Add(name));
			Messenger.AddListener(name, recorders[recorders.Count - 1]);
		}
		Messenger.AddListener<Diver.DiveScore>("DiveScored", scores.Add);
		Ads.I.hidden = false;
		OnlineFeatures.unlocked.Clear();
		diver = Example.BuildScene();
	}

	public void Dispose () {
		Engine.End();
		GUIInteraction.startState = GUIInteraction.GameStartState.Male;
		for (int i = 0; i < Names.Length; i++) Messenger.RemoveListener(Names[i], recorders[i]);
		// Two conversions of scores.Add on the same list give equal delegates, so this removes the
		// one that was added.
		Messenger.RemoveListener<Diver.DiveScore>("DiveScored", scores.Add);
	}

	void Send (string message, object value) {
		diver.gameObject.SendMessage(message, value);
	}

	// Without the tutorial, a dive charged for half the window, up to the frame of its launch.
	void Launch () {
		GUIInteraction.I.tutorialPanel.SetActive(false);
		Example.Frames(diver, 1);
		Example.HoldStart(diver, 32);
		// The 32 held frames plus these 32 make the one-second maxPressTime, so the last of them
		// is the launch frame.
		Example.Frames(diver, 32);
	}

	void FallTo (float y) {
		while (diver.transform.position.y > y) Example.Frames(diver, 1);
	}

	/// <summary>
	/// After 32 of the window's 64 frames the label reads 50%, and after 80 frames it stays at
	/// 100%. Without advanced mode the label is left empty.
	/// </summary>
	[Theory]
	[InlineData(true, 32, "Jump Power: 50%")]
	[InlineData(true, 80, "Jump Power: 100%")]
	[InlineData(false, 32, "")]
	public void StartPressStartsAndChargesTheDive (bool advanced, int frames, string label) {
		DiveMananger.I.advancedMode = advanced;
		GUIInteraction.I.tutorialPanel.SetActive(false);
		Example.Frames(diver, 1);
		Example.HoldStart(diver, frames);
		Assert.Equal(Diver.DiverState.Diving, diver.state);
		Assert.True(Ads.I.hidden);
		Assert.False(GUIInteraction.I.panelDiveAttempt.activeSelf);
		Assert.True(GUIInteraction.I.panelOverlay.activeSelf);
		Assert.Contains("DiveStarted", events);
		Assert.False(DiveMananger.I.hiddenJumpButton.activeSelf);
		Assert.Equal(label, diver.divePower.text);
	}

	[Theory]
	[InlineData(GUIInteraction.GameStartState.Male, 21f, 1f)]
	[InlineData(GUIInteraction.GameStartState.Female, 21.1f, 1.6f)]
	public void ChargeWindowLaunchesTheDiver (GUIInteraction.GameStartState start, float y, float forward) {
		GUIInteraction.startState = start;
		Launch();
		Assert.False(diver.rigid.isKinematic);
		// Coroutines resume after the rigid bodies step, so anything set from PerformanceReady
		// moves the body only from the next frame.
		Assert.Equal(y, diver.transform.position.y, 4);
		Assert.Equal(5f, diver.rigid.velocity.y, 4);
		Assert.Equal(forward, diver.rigid.velocity.z, 4);
	}

	[Theory]
	[InlineData("Tuck", 1)]
	[InlineData("Pike", -1)]
	public void HeldButtonSpinsTheDiver (string button, int direction) {
		DiveMananger.I.performances[0].rotateDirection = direction;
		Launch();
		Send(button + "Pressed", true);
		Example.Frames(diver, 8);
		Assert.Equal(0.05f, diver.rigid.angularDrag);
		Assert.Equal(direction, Math.Sign(diver.rigid.angularVelocity.x));
		Send(button + "Pressed", false);
		Example.Frames(diver, 1);
		Assert.Equal(0.7f, diver.rigid.angularDrag);
		Assert.Equal(new[] { button + "Starting", button + "Ending" }, events.FindAll(e => e.StartsWith(button)));
	}

	// The diver is turned by a set step a frame, as the engine would, for a known number of turns.
	[Theory]
	[InlineData(5, 73, 2, 2, 365 / 360f - 1, 0f, true)]
	[InlineData(-5, 2, 3, 1, 1 - 10 / 360f, 5f, false)]
	public void WaterEntryScoresTheDive (int step, int steps, int tuck, int pike, float accuracy, float entry, bool mixed) {
		Launch();
		// Each frame the rotation is set to step × min(k, steps) degrees about x and the spin is
		// zeroed, so only that rotation counts. The first row ends at 5 × 73 = 365° and the second
		// at -5 × 2 = -10°. Tuck is held from frame 0 to frame tuck, then pike for the next pike
		// frames.
		for (int k = 0; diver.state == Diver.DiverState.Diving; k++) {
			if (k == 0) Send("TuckPressed", true);
			if (k == tuck) {
				Send("TuckPressed", false);
				Send("PikePressed", true);
			}
			if (k == tuck + pike) Send("PikePressed", false);
			diver.transform.rotation = Quaternion.Euler(step * Math.Min(k, steps), 0, 0);
			diver.rigid.angularVelocity = Vector3.zero;
			Example.Frames(diver, 1);
		}
		Diver.DiveScore score = Assert.Single(scores);
		// The 365° row expects an accuracy of 365/360 - 1, about 0.014, and an entry angle under
		// 1°, which unlocks the perfect-entry achievement. The -10° row expects 1 - 10/360 and an
		// entry angle of 5, so no achievement.
		Assert.Equal(accuracy, score.diveAccuracy, 3);
		Assert.Equal(entry, score.entryAngle, 3);
		Assert.Equal(mixed, score.mixedJump);
		Assert.Equal(0.5f, score.jumpPower);
		Assert.Equal(entry < 1, OnlineFeatures.unlocked.ContainsKey("cliffDiving_PerfectEntry"));
	}

	[Fact]
	public void ContactsBeforeRisingChangeNothing () {
		// These contacts arrive right after the press, before the launch, and must leave the
		// state, scores, achievements and collider unchanged.
		Example.Frames(diver, 1);
		Example.HoldStart(diver, 32);
		Send("OnTriggerEnter", GameManager.I.waterPlane.GetComponent<Collider>());
		Send("OnCollisionEnter", new Collision { impactForceSum = new Vector3(0, -10, 0) });
		Assert.Empty(scores);
		Assert.Empty(OnlineFeatures.unlocked);
		Assert.Equal(Diver.DiverState.Diving, diver.state);
		Assert.True(diver.collider.enabled);
	}

	[Fact]
	public void RocksAfterRisingMakeTheRagdoll () {
		Launch();
		FallTo(10);
		Send("OnCollisionEnter", new Collision { impactForceSum = new Vector3(0, -10, 0) });
		Assert.Equal(Diver.DiverState.HitRocks, diver.state);
		Assert.All(diver.GetComponentsInChildren<Rigidbody>(), part => Assert.False(part.isKinematic));
		Assert.False(diver.collider.enabled);
		Assert.False(diver.animator.enabled);
		Assert.True(diver.animator.GetBool("IsRagdoll"));
		Assert.True(OnlineFeatures.unlocked.ContainsKey("cliffDiving_HitRocks"));
		Assert.True(SoundPlayer.I.hitSound.isPlaying);
		// With a loudestHit of 20, an impact of 10 gives 10 / 20 = 0.5 and an impact of 30 is
		// clamped to 1.
		Assert.Equal(0.5f, SoundPlayer.I.hitSound.volume);
		Send("OnCollisionEnter", new Collision { impactForceSum = new Vector3(0, -30, 0) });
		Assert.Equal(1f, SoundPlayer.I.hitSound.volume);
		Example.Frames(diver, 1);
		Assert.Same(diver.ragdollCameraTarget, DiveCamera.I.target);
		Assert.Equal(diver.ragdollCameraTarget.position + DiveCamera.I.offset, DiveCamera.I.transform.position);
	}

	[Theory]
	[InlineData(false, "DivePositionStarting")]
	[InlineData(true, "FeetFirstStarting")]
	public void LowDiverTakesItsEntryPose (bool feetFirst, string pose) {
		DiveMananger.I.performances[0].feetFirst = feetFirst;
		Launch();
		Assert.Equal("21 m", diver.altitude.text);
		// While the mouse is held down to 14.5 m no entry pose starts. Once it is let go, the pose
		// that matches the performance's feetFirst flag starts before 5 m.
		Input.mouseHeld = true;
		FallTo(14.5f);
		Assert.Equal("14 m", diver.altitude.text);
		Assert.Empty(events.FindAll(e => e.EndsWith("Starting")));
		Input.mouseHeld = false;
		FallTo(5);
		Assert.Equal(new[] { pose }, events.FindAll(e => e.EndsWith("Starting")));
	}

	[Fact]
	public void DiveOverLeadsToTheNextPerformance () {
		Launch();
		FallTo(0);
		// Counted from reaching the water, 64 frames leave the body dynamic and the 65th makes it
		// kinematic. The 63 after that complete 128 frames, the 2 s respawnTime, with the diver
		// back at the platform plus spawnOffset.
		Example.Frames(diver, 64);
		Assert.False(diver.rigid.isKinematic);
		Example.Frames(diver, 1);
		Assert.True(diver.rigid.isKinematic);
		Example.Frames(diver, 63);
		Assert.Contains("DiveCompleted", events);
		Assert.Equal(new Vector3(0, 21, 0), diver.transform.position);
		Assert.Equal(1, DiveMananger.I.player.currentDive);
		Assert.Equal(Diver.DiverState.None, diver.state);
		Assert.True(GUIInteraction.I.panelDiveAttempt.activeSelf);
		Example.HoldStart(diver, 32);
		Example.Frames(diver, 32);
		FallTo(0);
		Example.Frames(diver, 128);
		Assert.Contains("GameCompleted", events);
		Assert.Equal(Diver.DiverState.NotReady, diver.state);
	}

	[Fact]
	public void TutorialPromptsPauseAndResume () {
		Example.Frames(diver, 1);
		Example.HoldStart(diver, 32);
		// Tutorial two appears on the 64th frame after the press, the launch frame, and tutorial
		// three on the 64th frame after the tuck press. Each sets the time scale to 0, and a
		// button press or a key sets it back to 1.
		Example.Frames(diver, 31);
		Assert.False(GUIInteraction.I.tuturialTwo.activeSelf);
		Example.Frames(diver, 1);
		Assert.True(GUIInteraction.I.tuturialTwo.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Send("TuckPressed", true);
		Assert.Equal(1, Time.timeScale);
		Example.Frames(diver, 63);
		Assert.False(GUIInteraction.I.tuturialThree.activeSelf);
		Example.Frames(diver, 1);
		Assert.True(GUIInteraction.I.tuturialThree.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Input.anyKeyDown = true;
		Example.Frames(diver, 1);
		Assert.Equal(1, Time.timeScale);
		Assert.False(GUIInteraction.I.tutorialPanel.activeSelf);
		Assert.False(GUIInteraction.I.toggleTutorial.value);
	}

	[Fact]
	public void GameManagerFindsTheWater () {
		Example.Frames(diver, 1);
		Assert.Same(GameObject.Find("SplashParticles").GetComponent<ParticleSystem>(), GameManager.I.waterParticles);
		Assert.Same(GameObject.Find("Water Plane").transform, GameManager.I.waterPlane);
	}
}
