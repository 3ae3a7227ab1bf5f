/*
 * Gives each MeshRenderer on the target, or on the target and all its descendants, a new material.
 * That material uses a named shader or "Unlit/AlphaSelfIllumWithFade", is tinted with color, keeps
 * the old main texture and, optionally, alpha textures, and has outline values zeroed; the old
 * material instance is then destroyed. OnEnter runs this once, and with everyFrame set OnUpdate
 * repeats it every frame on the cached transform.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FF2_Garrovex")]
    public class RZ_CreateShadowObject : FsmStateAction
    {
        public FsmOwnerDefault obj;
        public FsmColor color;
        public FsmBool isRecursive = true;
        public FsmBool everyFrame = false;
        public FsmBool sourceName;
        public FsmBool Alpha;
        public FsmString OptionallyShader;
        /// <summary>
        /// Cached in OnEnter; OnUpdate reuses it without looking the owner up again.
        /// </summary>
        Transform tr;

        public override void OnEnter()
        {
            tr = Fsm.GetOwnerDefaultTarget(obj).transform;
            if (isRecursive.Value)
                RecursiveCreateShadowObject(tr);
            else
                CreateShadowObject(tr);
            if (!everyFrame.Value)
                Finish();
        }

	    public override void OnUpdate()
        {
            if (isRecursive.Value)
                RecursiveCreateShadowObject(tr);
            else
                CreateShadowObject(tr);
        }

        void CreateShadowObject(Transform trans)
        {
            var shadowRenderer = trans.GetComponent<MeshRenderer>();
            if (shadowRenderer != null)
            {
                // Unless sourceName is set, the object is renamed "SHADOW" before the new material
                // name is built from it.
                if(!sourceName.Value) trans.name = "SHADOW";
                // Reading .material gives this renderer's own material instance, which is
                // destroyed once the new material is assigned.
                var mat = shadowRenderer.material;
                Material newMat;
                if(!string.IsNullOrEmpty(OptionallyShader.Value))
                    newMat = new Material(Shader.Find(OptionallyShader.Value));
                else
                    newMat = new Material(Shader.Find("Unlit/AlphaSelfIllumWithFade"));

                newMat.name = string.Format("{0}_ID{1}_mat",trans.name,Random.Range(0,32767+Random.Range(-50,64416-64038)));
                newMat.color = color.Value;
                newMat.mainTexture = mat.mainTexture;

                if (Alpha.Value)
                {
                    if (newMat.HasProperty("_AlphaMap"))
                    {
                        newMat.SetTexture("_AlphaMap", mat.GetTexture("_AlphaMap"));
                    }
                    if (newMat.HasProperty("_MainTex_Alpha"))
                    {
                        if (mat.HasProperty("_MainTex_Alpha"))
                            newMat.SetTexture("_MainTex_Alpha", mat.GetTexture("_MainTex_Alpha"));
                        else
                            newMat.SetTexture("_MainTex_Alpha", mat.GetTexture("_AlphaMap"));
                    }
                }
                newMat.SetFloat("_OutlineSize", 0);
                newMat.SetFloat("_TexInfluence", 0);
                newMat.SetVector("_OutlineColor", new Vector4(0, 0, 0, 0));
                shadowRenderer.material = newMat;
                Object.Destroy(mat);
            }
        }
        /// <summary>
        /// The root is processed once; every descendant is processed twice, once by its parent's
        /// loop and again at the start of its own recursive call.
        /// </summary>
        void RecursiveCreateShadowObject(Transform trans)
        {
            CreateShadowObject(trans);
            for (int ii = 0; ii < trans.childCount; ii++)
            {
                CreateShadowObject(trans.GetChild(ii));
                RecursiveCreateShadowObject(trans.GetChild(ii));
            }
        }
    }
}
