// Stand-in for PlayMaker: the host's reset of the PlayMaker globals (not the maker's code).
using HutongGames.PlayMaker;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void ResetPlayMaker()
        {
            FsmVariables.GlobalVariables = new FsmVariables();
        }
    }
}
