/*
 * Reads the size of a BoxCollider on the target object and writes it into a vector output and
 * three per-axis float outputs. The size can be multiplied per axis by the object's local scale.
 * The outputs default to variables, so each one can be left unset.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class RM_GetBoxColliderSize : FsmStateAction
	{
		private GameObject _go;
		private BoxCollider _bc;
		
		public FsmOwnerDefault obj;
		public FsmBool considerScale;
		public FsmVector3 storeSize;
		public FsmFloat storeXSize;
		public FsmFloat storeYSize;
		public FsmFloat storeZSize;

		public RM_GetBoxColliderSize()
		{
			FsmBool fsmBool = new FsmBool();
			fsmBool.UseVariable = false;
			considerScale = fsmBool;
			FsmVector3 fsmVector = new FsmVector3();
			fsmVector.UseVariable = true;
			storeSize = fsmVector;
			FsmFloat fsmFloat = new FsmFloat();
			fsmFloat.UseVariable = true;
			storeXSize = fsmFloat;
			fsmFloat = new FsmFloat();
			fsmFloat.UseVariable = true;
			storeYSize = fsmFloat;
			fsmFloat = new FsmFloat();
			fsmFloat.UseVariable = true;
			storeZSize = fsmFloat;
		}
		/// <summary>
		/// Reset restores considerScale to a plain value of true, so scaling is on by default.
		/// </summary>
		public override void Reset()
		{
			FsmBool fsmBool = new FsmBool();
			fsmBool.UseVariable = false;
			considerScale = fsmBool;
			this.considerScale.Value = true;
		}
		public override void OnEnter()
		{
			this._go = Fsm.GetOwnerDefaultTarget(this.obj);
			if (_go != null)
			{
				Vector3 v = new Vector3();
				_bc = _go.GetComponent<BoxCollider>();
				// If there is no BoxCollider, no output is written and the action just finishes.
				if (_bc != null)
				{
					v = _bc.size;
					if (considerScale.Value)
					{
						Vector3 sv = _go.transform.localScale;
						// The scaling uses only localScale, one axis at a time. For example, a
						// size of (1,2,1) with a scale of (2,2,2) gives (2,4,2).
						v = new Vector3(v.x * sv.x, v.y * sv.y, v.z * sv.z);
					}
					// Each output is written on its own, so any of them can be left null without
					// stopping the others.
					if (storeSize != null) { storeSize.Value = v; }
					if (storeXSize != null) { storeXSize.Value = v.x; }
					if (storeYSize != null) { storeYSize.Value = v.y; }
					if (storeZSize != null) { storeZSize.Value = v.z; }
				}
			}
			Finish();
		}
	}
}
