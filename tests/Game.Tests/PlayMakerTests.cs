/*
 * Builds PlayMaker state machines in code and steps the engine to check how control passes between
 * states. The first test covers an action's finish event, an RZ_FOR that loops back into its own
 * state, and the implicit FINISHED event. The second covers pause and resume events that
 * RZ_ApplicationStateSender broadcasts to every machine, including a global transition.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayMakerTests
    {
        [Fact]
        public void StateRunsItsActionAndMovesOnByItsFinishEvent()
        {
            EngineHost.Reset();
            var go = new GameObject("mover");
            var fsm = go.AddComponent<PlayMakerFSM>().Fsm;
            fsm.AddAction<MoveToPositionByTime>("move", a => { a.Xpos = 3f; a.time = 1f; a.FinishEv = new FsmEvent("arrived"); });
            fsm.AddTransition("move", "arrived", "rest");
            fsm.AddAction<RZ_FOR>("rest", a => { a.To = 3; a.loop = new FsmEvent("again"); });
            fsm.AddTransition("rest", "again", "rest");
            fsm.AddTransition("rest", "FINISHED", "done");

            EngineHost.RunSeconds(0.5f);
            Assert.Equal("move", fsm.ActiveStateName);
            // Halfway through the 1 s move toward x = 3, the object sits near 1.5, and the range
            // allows for frame steps.
            Assert.InRange(go.transform.position.x, 1.4f, 1.6f);

            // Another 0.6 s takes the run past the 1 s end, so the move lands exactly on 3 and
            // fires arrived into rest.
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(3f, go.transform.position.x);
            // RZ_FOR looped back into its state until Index reached To-1, then finished (no exit event): FINISHED.
            Assert.Equal("done", fsm.ActiveStateName);
        }

        [Fact]
        public void PauseBroadcastFromStateSenderTakesTransitions()
        {
            EngineHost.Reset();
            var sender = new GameObject("app").AddComponent<RZ_ApplicationStateSender>();
            sender.closeEventName = "paused";
            sender.openEventName = "resumed";
            var fsm = new GameObject("menu").AddComponent<PlayMakerFSM>().Fsm;
            fsm.AddState("playing");
            fsm.AddTransition("playing", "paused", "pause");
            // Being global, resumed leads back to playing from any state, including pause, which
            // has no transitions of its own.
            fsm.AddGlobalTransition("resumed", "playing");
            EngineHost.RunFrames(1);

            // Pausing makes the sender broadcast its closeEventName, paused, and the transition
            // has been taken by the time the call returns.
            EngineHost.ApplicationPause(true);
            Assert.Equal("pause", fsm.ActiveStateName);
            EngineHost.ApplicationPause(false);
            Assert.Equal("playing", fsm.ActiveStateName);
        }
    }
}
