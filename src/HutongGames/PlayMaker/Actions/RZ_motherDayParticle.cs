/*
 * Makes a particle system draw copies of another object by giving its renderer that object's
 * shared mesh and shared material. Because the shared assets are read, no per-object material copy
 * is made.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_motherDayParticle : FsmStateAction
    {
        public FsmGameObject GO;
        public FsmGameObject particle;

        Material mat;
        Mesh mesh;

        public override void OnEnter()
        {
            mat = GO.Value.GetComponent<MeshRenderer>().sharedMaterial;
            mesh = GO.Value.GetComponent<MeshFilter>().sharedMesh;

            particle.Value.GetComponent<ParticleSystemRenderer>().mesh = mesh;
            particle.Value.GetComponent<ParticleSystemRenderer>().material = mat;

            Finish();
        }
    }
}
