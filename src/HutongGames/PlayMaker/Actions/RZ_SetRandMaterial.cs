/*
 * Puts a random material from the array on the target's MeshRenderer, once on entry. A null or
 * empty array, or a target with no MeshRenderer, leaves the renderer untouched.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_SetRandMaterial : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmMaterial[] materials;
        public FsmBool noRepeat;

        Material mat;
        /// <summary>
        /// Names picked with noRepeat are appended here and kept for the life of the action, so
        /// later entries avoid them; the check is a substring match.
        /// </summary>
        string usedNames = string.Empty;

        public override void Reset()
        {
            gameObject = null;
            // Reset gives the inspector three empty slots to fill.
            materials = new FsmMaterial[3];
        }

        public override void OnEnter()
        {
            DoSetRandomMaterial();

            Finish();
        }

        void DoSetRandomMaterial()
        {
            if (materials == null)
            {
                return;
            }

            if (materials.Length == 0)
            {
                return;
            }

            if (Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<MeshRenderer>() == null)
            {
                return;
            }

            if (noRepeat.Value)
            {
                // For example, with materials Red, Green and Blue and Red already used, only Green
                // or Blue ends this loop. Once every name is used, the 500th try is taken.
                int tries = 0;
                do
                {
                    mat = materials[Random.Range(0, materials.Length)].Value;
                } while (usedNames.Contains(mat.name) && ++tries < 500);

                Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<MeshRenderer>().material = mat;
            }
            else
            {
                Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<MeshRenderer>().material = materials[Random.Range(0, materials.Length)].Value;
            }

            if (mat != null)
            {
                usedNames += mat.name;
            }
        }
    }
}
