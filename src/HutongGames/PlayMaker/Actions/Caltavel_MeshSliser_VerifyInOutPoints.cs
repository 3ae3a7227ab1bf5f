/*
 * Checks whether a swipe matches the slicing line held in point1 and point2. The swipe's entry and
 * exit arrive as 0–1 screen fractions; they are mapped through the main orthographic camera to
 * world units and then to 0–1 fractions of the owner's renderer bounds. The line through them is
 * extended to the edges of that unit square with the same edge-crossing maths as
 * Caltavel_MeshSliser_GetShaderProp. The extended points are stored, then compared endpoint by
 * endpoint with point1 and point2 in either direction. goodResult fires when both ends are close
 * enough; otherwise badResult fires.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Mesh_Sliser")]
    public class Caltavel_MeshSliser_VerifyInOutPoints : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmVector2 point1;
        public FsmVector2 point2;
        public FsmFloat inX;
        public FsmFloat inY;
        
        public FsmFloat outX;
        public FsmFloat outY;

        public FsmFloat maxNormalizzedDistance;
        public FsmVector2 storeIn;
        public FsmVector2 storeOut;
        public FsmVector2 storeCenter;
        public FsmEvent goodResult;
        public FsmEvent badResult;
        private Vector2 center;
        private Vector2 pIn;
        private Vector2 pOut;
        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner);
            center=(point1.Value+point2.Value)/2;
            Bounds bounds=go.GetComponent<MeshRenderer>().bounds;
            Vector3 min=bounds.min;
            Vector3 max=bounds.max;
            // The camera position is not added, so a screen fraction maps to world x from -width
            // to +width around 0. E.g. orthographicSize 5 and aspect 2 give width 10, and inX 0.75
            // gives 0.75*20-10 = 5.
            float height=Camera.main.orthographicSize;
            float width=height*Camera.main.aspect;
            float realInX=inX.Value*width*2-width;
            // Gives 0 at the bounds minimum and 1 at the maximum. A value outside 0..1 means the
            // touch lies outside the object.
            float normalizzedInX=(realInX-min.x)/(max.x-min.x);
            float realInY =inY.Value*height*2-height;
            float normalizzedInY=(realInY-min.y)/(max.y-min.y);
            pIn=new Vector2(normalizzedInX,normalizzedInY);            
            float realOutX=outX.Value*width*2-width;
            float normalizzedOutX=(realOutX-min.x)/(max.x-min.x);
            float realOutY=outY.Value*height*2-height;
            float normalizzedOutY=(realOutY-min.y)/(max.y-min.y);            
            pOut=new Vector2(normalizzedOutX,normalizzedOutY);

            // width and height are reused here as the swipe's change in bounds fractions.
            width=pOut.x-pIn.x;
            height=pOut.y-pIn.y;
            
            // A vertical swipe becomes a full-height line at its x. The next branch turns a
            // horizontal swipe into a full-width line at its y.
            if (width==0)
            {
                pIn=new Vector2(pIn.x,0);
                pOut=new Vector2(pOut.x,1);
                Finish();
            }else if (height==0)
            {
                pIn=new Vector2(0,pIn.y);
                pOut=new Vector2(1,pOut.y);
            }

            else
            {
                // width and height are set to 1 so the unit square stands in for the bounds. delt
                // is the swipe midpoint's offset from (0.5,0.5), which plays the role of the
                // shader offset.
                float k=height/width;
                float a=0,b=0,c=0,d=0;
                width=1;height=1;
                // E.g. pIn (0.2,0.2) and pOut (0.6,0.6) give delt (-0.1,-0.1) and k = 1. That
                // leads to a = 0, b = 1, c = 0 and d = 1, so the extended line runs from (0,0) to
                // (1,1).
                Vector2 delt=(pIn+pOut-Vector2.one)/2;
                a=(delt.x+width/2-(delt.y+height/2)/k)/width;            
                b=(delt.x+width/2+(height/2-delt.y)/k)/width;           
                c=(delt.y+height/2-(delt.x+width/2)*k)/height;            
                d=(delt.y+height/2+(width/2-delt.x)*k)/height;           
                if (k>0)
                {
                    if (a>0 && a<1)
                    {
                        pIn=new Vector2(a,0);    
                    }
                    else
                    {
                        pIn=new Vector2(0,c);    
                    }
                    if (b>0 && b<1)
                    {
                        pOut=new Vector2(b,1);    
                    }
                    else
                    {
                        pOut=new Vector2(1,d);    
                    }
                }else
                {
                    // A falling line's left end is on the top edge (b) or the left edge, and its
                    // right end on the bottom edge (a) or the right edge.
                    if (b>0 && b<1)
                    {
                        pIn=new Vector2(b,1);    
                    }
                    else
                    {
                        pIn=new Vector2(0,c);    
                    }
                    if (a>0 && a<1)
                    {
                        pOut=new Vector2(a,0);    
                    }
                    else
                    {
                        pOut=new Vector2(1,d);    
                    }
                }
            }
            // storeCenter is the midpoint of the extended line, not of the raw swipe.
            storeIn.Value=pIn;
            storeOut.Value=pOut;
            storeCenter.Value=(pIn+pOut)/2;
            float maxDistance=maxNormalizzedDistance.Value;
            // Direction does not matter: both the in-to-point1 and the in-to-point2 pairings are
            // accepted. Each distance must be strictly below the limit.
            if ((pIn-point1.Value).magnitude<maxDistance&&(pOut-point2.Value).magnitude<maxDistance
                              || (pIn-point2.Value).magnitude<maxDistance && (pOut-point1.Value).magnitude<maxDistance )
            {
            
                Fsm.Event(goodResult);
            }
            else
            {
                Fsm.Event(badResult);                
            }
             Finish();
        }
    }
}
