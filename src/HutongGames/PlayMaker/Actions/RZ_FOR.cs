/*
 * Works as a counter loop across entries to the state: each entry raises Index by one and sends
 * loop, until Index reaches To minus one, when exit is sent instead. With Index at 0 and To at 3,
 * the entries give 1 and loop, then 2 and loop, then exit, so loop fires twice.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Velverel")]
    public class RZ_FOR : FsmStateAction
    {
        public FsmInt From;
        public FsmInt To;
        public FsmInt Index;
        public FsmBool ResetIndexOnExit;
        public FsmEvent loop;
        public FsmEvent exit;

        public override void OnEnter()
        {
            DoIntCompare();
        }
        void DoIntCompare()
        {
            if (Index.Value >= To.Value - 1)
            {
                // Resetting lets the next run of the loop count up from From again.
                if (ResetIndexOnExit.Value)
                {
                    Index.Value = From.Value;
                }

                if (exit == null)
                {
                    Finish();
                }
                base.Fsm.Event(exit);
                return;
            }

            Index.Value++;
            if (loop == null)
            {
                Finish();
            }
            base.Fsm.Event(loop);
        }
        public override string ErrorCheck()
        {
            if (FsmEvent.IsNullOrEmpty(loop) && FsmEvent.IsNullOrEmpty(exit))
            {
                return "Action sends no events!";
            }
            return string.Empty;
        }
    }
}
