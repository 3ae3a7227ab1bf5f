/*
 * Stores a random entry of materials in resultMaterial, once on entry. Each picked name is
 * appended to usedNames, so with noRepeat later entries reroll until they get a name not found in that
 * string.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Gets material randomly from an array of Materials.")]
    public class RZ_GetRandomMaterial : ComponentAction<Renderer>
    {
        public FsmMaterial[] materials;
        public FsmMaterial resultMaterial;
        public FsmBool noRepeat;

        private int tries;
        private string usedNames = string.Empty;

        public override void OnEnter()
        {
            // The check is a substring match, and after 500 tries a repeated name is accepted.
            if (noRepeat.Value)
            {
                do
                {
                    resultMaterial.Value = materials[Random.Range(0, materials.Length)].Value;
                    tries++;
                } while (usedNames.Contains(resultMaterial.Value.name) && tries < 500);
            }
            else
            {
                resultMaterial.Value = materials[Random.Range(0, materials.Length)].Value;
            }

            usedNames += resultMaterial.Value.name;
            // Cleared so that the 500-try cap starts afresh on each entry.
            tries = 0;

            Finish();
        }
    }
}
