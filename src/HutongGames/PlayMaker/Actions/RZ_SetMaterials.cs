/*
 * Gives the same material to every MeshRenderer on the target and its children, once on entry.
 * Renderers whose current material is one of the four listed materials are skipped.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_SetMaterials : FsmStateAction
    {
        public FsmOwnerDefault GameObject;
        public FsmMaterial material;

        MeshRenderer[] meshRenderers;

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(GameObject);

            for (int i = 0; i < go.GetComponentsInChildren<MeshRenderer>().Length; i++)
            {
                // Reading .material returns a per-renderer copy whose name ends in " (Instance)",
                // so the excluded names carry that suffix; the plain asset name would never match.
                if (go.GetComponentsInChildren<MeshRenderer>()[i].material.name != "BLIK1_CTRL (Instance)" &&
                    go.GetComponentsInChildren<MeshRenderer>()[i].material.name != "TEN1_CTRL (Instance)" &&
                    go.GetComponentsInChildren<MeshRenderer>()[i].material.name != "BLIK2_CTRL (Instance)" &&
                    go.GetComponentsInChildren<MeshRenderer>()[i].material.name != "TEN2_CTRL (Instance)")
                {
                    go.GetComponentsInChildren<MeshRenderer>()[i].material = material.Value;
                }
            }

            Finish();
        }
    }
}
