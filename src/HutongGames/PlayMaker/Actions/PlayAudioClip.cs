/*
 * Loads a sound from Resources/Sounds by name and plays it through ScenarioUtils. It then sends
 * startEvent and counts frame time against the clip's length, so that finishEvent can be sent once
 * that much time has passed.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
	[ActionCategory("Monster_Audio")]
	public class PlayAudioClip : FsmStateAction {
		public FsmString clipName;
		public FsmEvent startEvent;
		public FsmEvent finishEvent;
		public FsmFloat volume = 1f;
		public FsmFloat speed = 1f;
		private float length;
		private float time;

		public override void OnEnter() {
			var clip = Resources.Load("Sounds/" + clipName.Value) as AudioClip;
			// A missing clip ends the action at once, and neither event is sent.
			if (clip == null) {
				Finish();
				return;
			}
			// length and time are reset on every entry, so each entry times its own clip from
			// zero.
			length = clip.length;
			time = 0;
			ScenarioUtils.PlaySound(
				clip,
				volume.Value, speed.Value, false);
			Fsm.Event(startEvent);
			if (finishEvent == null) {
				Finish();
			}
		}

		public override void OnUpdate() {
			time += Time.deltaTime;
			if (time > length) {
				if (finishEvent != null) {
					Fsm.Event(finishEvent);
				}
				Finish();
			}
		}
	}
}
