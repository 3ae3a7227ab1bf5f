/*
 * Stores the name of the target Renderer's material without the " (Instance)" suffix that Unity
 * adds to per-renderer copies.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetGOMaterialName : FsmStateAction
    {
        public FsmOwnerDefault GameObject;
        public FsmString Name;

        public override void OnEnter()
        {
            Name.Value = Fsm.GetOwnerDefaultTarget(GameObject).GetComponent<Renderer>().material.name;
            if (Name.Value.Contains(" (Instance)"))
            {
                // The suffix is 11 characters long, so "Cake (Instance)" becomes "Cake".
                Name.Value = Name.Value.Substring(0, Name.Value.Length - 11);
            }

            Finish();
        }
    }
}
