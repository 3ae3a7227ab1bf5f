/*
 * Fades target objects, and optionally every descendant, by setting the alpha of each
 * MeshRenderer's material color over timeToFinish seconds, then finishes the state and sends
 * finishEvent. The first OnUpdate only counts renderers into childCount. Later updates advance one
 * shared timer, elapsed, per renderer.
 */
using UnityEngine;
using HutongGames;

namespace HutongGames.PlayMaker.Actions
{
   [ActionCategory("Syrador")]
    public class RZ_AppearDisappearGO : FsmStateAction
    {
        public FsmOwnerDefault[] objs;
        public FsmFloat timeToFinish; 
        public FsmBool appare,dissappare;
        public FsmBool recursive;
        public FsmEvent finishEvent;
        private float elapsed;
        private float currentAlpha;
        private int childCount;
        private  int updateCount;
        private GameObject child;
        private bool done;

        public override void OnEnter()
        {
            elapsed = 0f;
            currentAlpha = 0f;
            done = false;
            // Exactly one of appare and dissappare is expected; if both or neither are set, it
            // only logs an error and the state still runs.
            if (appare.Value && dissappare.Value || !appare.Value  && !dissappare.Value) { Debug.LogError("Ты уже как то определись!"); };
        }
        public override void OnUpdate()
        {
            updateCount++; 
            for (int k = 0; k < objs.Length; k++) 
			{
                if (recursive.Value)
                {
                    RecursiveSetAlpha(Fsm.GetOwnerDefaultTarget(objs[k]));
                }
                else 
				{
					 SetAlpha(Fsm.GetOwnerDefaultTarget(objs[k]));
				}          
            }      
        }


        public void RecursiveSetAlpha(GameObject gameObj) 
		{
            SetAlpha(gameObj);
            for (int k = 0; k < gameObj.transform.childCount; k++)
            {
                SetAlpha(gameObj.transform.GetChild(k).gameObject);
                RecursiveSetAlpha(gameObj.transform.GetChild(k).gameObject);
            }
        }

        void SetAlpha(GameObject GameObj)
        {
			MeshRenderer renderer = GameObj.GetComponent<MeshRenderer>();
			if (renderer != null)
			{

				// Each SetAlpha call on the first update adds one to childCount, which matches how
				// many times elapsed is advanced in every later update.
				if (updateCount == 1) 
				{
					childCount++;
				}
				else
				{
					GameObj.GetComponent<Renderer>().material.shader = Shader.Find("BlendMode/Alpha");
					if (dissappare.Value) 
					{
						elapsed += Time.deltaTime;
						// Because elapsed grows by deltaTime for every renderer each frame, dividing by
						// timeToFinish times childCount gives elapsed time over timeToFinish. For
						// example, with 3 renderers, timeToFinish 2 and 0.1 s frames, each frame
						// adds 0.3 against 6, so alpha drops 0.05 per frame and reaches zero after
						// 2 s.
						currentAlpha = 1 - elapsed / (timeToFinish.Value * childCount);
						if (currentAlpha < 0) {currentAlpha = 0;}
						if (currentAlpha <= 0 && !done) 
						{
							done = true;
							GameObj.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
							Finish();
							if (finishEvent != null)
							{
								Fsm.Event(finishEvent);
							}
						}
						Color temp = GameObj.GetComponent<Renderer>().material.color;
						temp.a = currentAlpha;
						GameObj.GetComponent<Renderer>().material.color = temp;
					}
					if (appare.Value)
					{
						elapsed += Time.deltaTime;
						currentAlpha = elapsed / (timeToFinish.Value * childCount);
						// After Finish and the event, the lines below still write currentAlpha as
						// alpha, so that value is what remains.
						if (currentAlpha >= 1 && !done) 
						{
							done = true;
							GameObj.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
							Finish();
							if (finishEvent != null)
							{
								Fsm.Event(finishEvent);
							}
						}
						Color temp = GameObj.GetComponent<Renderer>().material.color;
						temp.a = currentAlpha;
						GameObj.GetComponent<Renderer>().material.color = temp;
					}
				}
			}
        }

    }
}
