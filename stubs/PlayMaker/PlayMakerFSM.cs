// Stand-in for PlayMaker: the FSM component and FSM templates (not the maker's code).
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    Fsm fsm = new Fsm();
    FsmTemplate fsmTemplate;
    bool started;

    public Fsm Fsm
    {
        get
        {
            if (fsm.owner == null)
                fsm.owner = this;
            return fsm;
        }
    }

    public FsmTemplate FsmTemplate { get { return fsmTemplate; } }

    // An instantiated copy gets its own copy of the machine.
    void Awake()
    {
        if (fsm.owner != null && fsm.owner != this)
            fsm = fsm.CopyFor(this);
    }

    void Start()
    {
        started = true;
        Fsm.Start();
    }

    void Update()
    {
        Fsm.Update();
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    // Sends the event to every active PlayMakerFSM.
    public static void BroadcastEvent(string eventName)
    {
        foreach (var target in FindObjectsOfType<PlayMakerFSM>())
        {
            if (target != null && target.isActiveAndEnabled)
                target.SendEvent(eventName);
        }
    }

    // The FSM becomes a copy of the template's (an empty one for none), started again if it was running.
    public void SetFsmTemplate(FsmTemplate template)
    {
        fsmTemplate = template;
        fsm = template != null ? template.fsm.CopyFor(this) : new Fsm { owner = this };
        if (started)
            fsm.Start();
    }
}

// An FSM kept as an asset, built in code by the host.
public class FsmTemplate
{
    public Fsm fsm = new Fsm();
}
