/*
 * Loads an AudioClip from Resources/Sounds by name and plays it through ScenarioUtils.PlaySound.
 * With finishEvent set, the action stays active, adds up elapsed time each frame and sends the
 * event once the clip's length has passed. Without finishEvent it finishes right after starting
 * the sound.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    public class PlayClipByName : FsmStateAction
    {
        public FsmString clipName;
        public FsmFloat volume = 1.0f;
        public FsmFloat speed = 1.0f;
        public FsmEvent finishEvent;
        float length;
        float time;

        public override void OnEnter()
        {
            var clip = Resources.Load("Sounds/" + clipName.Value) as AudioClip;
            // A clip that fails to load makes the action finish here without playing anything.
            if (clip == null)
            {
                Finish();
            }
            else
            {
                length = clip.length;
                time = 0.0f;
                ScenarioUtils.PlaySound(clip, volume.Value, speed.Value);
            }
            if (finishEvent == null)
            {
                Finish();
            }
        }
        public override void OnUpdate()
        {
            time += Time.deltaTime;
            if (time > length)
            {
                if (finishEvent != null){
                    base.Fsm.Event(finishEvent);
                }
                Finish();
            }
        }
    }
}
