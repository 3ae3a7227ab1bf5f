/*
 * Finds a material by name in the array and assigns it to the Renderer of the given object, once
 * on entry. If several materials share the name, the last match is the one used.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_SetMaterial : FsmStateAction
    {
        public FsmGameObject GameObject;
        public FsmMaterial[] materials;
        public FsmString Name;

        Material tempMat;

        public override void OnEnter()
        {
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].Value.name == Name.Value)
                {
                    tempMat = materials[i].Value;
                }
            }

            GameObject.Value.GetComponent<Renderer>().material = tempMat;

            Finish();
        }
    }
}
