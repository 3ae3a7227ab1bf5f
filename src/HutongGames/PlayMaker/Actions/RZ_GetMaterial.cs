/*
 * Finds the material whose name equals Name in the array and stores it, once on entry. If several
 * share the name, the last match wins; if none matches, material keeps its old value.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GetMaterial : FsmStateAction
    {
        public FsmMaterial[] materials;
        public FsmString Name;
        public FsmMaterial material;
        Material tempMat;

        public override void OnEnter()
        {
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].Value.name == Name.Value)
                {
                    material.Value = materials[i].Value;
                }
            }
            Finish();
        }
    }
}
