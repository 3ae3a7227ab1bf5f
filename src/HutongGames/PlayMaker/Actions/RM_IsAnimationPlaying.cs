/*
 * Reports whether the Animation component on the target object is playing and writes the result
 * into isPlaying, either once or every frame.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_IsAnimationPlaying : FsmStateAction
	{
		private GameObject _go;
		private Animation _animation;
		
		[RequiredField]
		public FsmOwnerDefault animObj;
		[RequiredField]
		public FsmBool isPlaying;
		public FsmBool everyFrame;

		public RM_IsAnimationPlaying()
		{
			FsmBool fsmBool = new FsmBool();
			fsmBool.UseVariable = true;
			isPlaying = fsmBool;
		}
		public void DoCheckIsAnimationPlaying()
		{
			// A missing component reads as false rather than raising an error.
			if (_animation != null)
			{
				this.isPlaying.Value = _animation.isPlaying;
			}
			else
			{
				this.isPlaying.Value = false;
			}
		}
		public override void OnEnter()
		{
			if (this.animObj != null)
			{
				this._go = Fsm.GetOwnerDefaultTarget(this.animObj);
				try
				{
					// Any exception while fetching the component leaves _animation null, which the
					// check then reports as not playing.
					this._animation = _go.GetComponent<Animation>();
				}
				catch
				{
					_animation = null;
				}
			}
			else
			{
				this.isPlaying.Value = false;
				this.Finish();
			}
			this.DoCheckIsAnimationPlaying();
			// everyFrame keeps the action alive, so OnUpdate refreshes isPlaying each frame using
			// the component found on entry.
			if (!this.everyFrame.Value)
			{
				this.Finish();
			}
		}
		public override void OnUpdate()
		{
			this.DoCheckIsAnimationPlaying();
		}
	}
}
