/*
 * Reads the slicing line that the owner's material draws and turns it into two endpoints on the
 * edges of the mesh. The shader gives the line as an offset from the centre in _PosScale and an
 * angle in _Angle. The action finds where that line crosses the edges of the mesh's local bounds,
 * stores the crossings in point1 and point2 as 0–1 fractions of the bounds, and stores the world
 * positions of the same points in p1 and p2. The folded angle goes to alpha.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Mesh_Sliser")]
    public class Caltavel_MeshSliser_GetShaderProp : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmVector2 point1;
        public FsmVector2 point2;
        public FsmVector3 p1;
        public FsmVector3 p2;
        public FsmFloat alpha;
        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(owner);
            Material mat = go.GetComponent<Renderer>().material;            
            Vector4 vec = mat.GetVector("_PosScale");
            // The % operator keeps the sign of the input, so the result lies between -180 and 180,
            // and 200 becomes 20. A line at 30 degrees and one at 210 degrees are the same line.
            float angle=mat.GetFloat("_Angle")%180f;            
            alpha.Value=angle;
            Mesh mesh=go.GetComponent<MeshFilter>().mesh;
            // Only x and y of the local bounds are used, so the slice is treated as a line in the
            // mesh's XY plane.
            Vector2 min=mesh.bounds.min;
            Vector2 max=mesh.bounds.max;
            if (angle==0)                
            {
                point1.Value=new Vector2(0f,0.5f+vec.y/(max.y-min.y));
                point2.Value=new Vector2(1f,0.5f+vec.y/(max.y-min.y));;
                Finish();
            }
            if (angle==90)                
            {
                point1.Value=new Vector2(0.5f+vec.x/(max.x-min.x),1f);
                point2.Value=new Vector2(0.5f+vec.x/(max.x-min.x),0);
                Finish();
            }
            // k is the slope of the line, which passes through the bounds centre shifted by
            // (vec.x, vec.y).
            float k=Mathf.Tan(angle/180f*Mathf.PI);          
            float a=0,b=0,c=0,d=0;
            float sX=(max.x-min.x);
            float sY=(max.y-min.y);           
            // a and b are x fractions where the line meets the bottom and top edges, and c and d
            // are y fractions where it meets the left and right edges. E.g. with vec (0,0), sX =
            // sY = 2 and a 45 degree angle, k = 1, which gives a = 0, b = 1, c = 0 and d = 1.
            a=(vec.x+sX/2f-(vec.y+sY/2f)/k)/sX;            
            b=(vec.x+sX/2f+(sY/2f-vec.y)/k)/sX;           
            c=(vec.y+sY/2f-(vec.x+sX/2f)*k)/sY;            
            d=(vec.y+sY/2f+(sX/2f-vec.x)*k)/sY;           
            // For a rising line, a bottom crossing is used only if it lies strictly inside 0..1;
            // otherwise the left-edge crossing is used. The 45 degree example therefore gives
            // point1 (0,0) and point2 (1,1). A falling line's left end is its top crossing or
            // left-edge crossing, and its right end its bottom crossing or right-edge crossing.
            if (k>0)
            {
              if (a>0 && a<1)
              {
                point1.Value=new Vector2(a,0);    
              }
              else
              {
              point1.Value=new Vector2(0,c);    
              }
              if (b>0 && b<1)
              {
                    point2.Value=new Vector2(b,1);    
              }
              else
              {
              point2.Value=new Vector2(1,d);    
              }
            }else
            {
              if (b>0 && b<1)
              {
                point1.Value=new Vector2(b,1);    
              }
              else
              {
              point1.Value=new Vector2(0,c);    
              }
              if (a>0 && a<1)
              {
                    point2.Value=new Vector2(a,0);    
              }
              else
              {
                  point2.Value=new Vector2(1,d);    
              }
            }
            
            // Converts the fraction back to local bounds coordinates, multiplies by lossyScale and
            // adds the world position. The object's rotation is not applied.
            Vector2 offset1=min;
            offset1.x+=(max.x-min.x)*point1.Value.x;
            offset1.y+=(max.y-min.y)*point1.Value.y;
            offset1.x*=go.transform.lossyScale.x;
            offset1.y*=go.transform.lossyScale.y;
            p1.Value=go.transform.position+(Vector3)offset1;
            Vector2 offset2=min;
            offset2.x+=(max.x-min.x)*point2.Value.x;
            offset2.y+=(max.y-min.y)*point2.Value.y;
            offset2.x*=go.transform.lossyScale.x;
            offset2.y*=go.transform.lossyScale.y;
            p2.Value=go.transform.position+(Vector3)offset2;
           Finish();
        }
    }
}
