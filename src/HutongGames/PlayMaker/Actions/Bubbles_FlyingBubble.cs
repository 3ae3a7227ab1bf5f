/*
 * Moves the owner each frame by a constant drift plus a sine/cosine wobble, and never finishes.
 * Each frame it removes last frame's wobble, adds this frame's drift and then adds the new wobble.
 * This way the drift accumulates while the wobble stays bounded, and moves made by other code are
 * kept.
 */
using UnityEngine;
using HutongGames.PlayMaker;
namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("Monster_Transform")]
  public class Bubbles_FlyingBubble : FsmStateAction
    {
        public FsmOwnerDefault owner;
        public FsmFloat xspd;
        public FsmFloat yspd;
        public FsmFloat xa;
        public FsmFloat ya;
        public FsmFloat xt;
        public FsmFloat yt;
        GameObject go;
        Vector3 pos;
        Vector3 dPos;
        float t;
        /// <summary>
        /// Holds the wobble offset applied last frame. Starting at zero makes the first subtraction
        /// do nothing.
        /// </summary>
        Vector3 sinPos=Vector3.zero;
        public override void OnEnter()
        {
            go=Fsm.GetOwnerDefaultTarget(owner);
            pos=go.transform.position;
        }
        public override void OnUpdate()
        {            
            pos=go.transform.position;            
            float dT=Time.deltaTime;            
            t+=dT;
            pos-=sinPos;
            dPos=new Vector3(xspd.Value*dT,yspd.Value*dT,0);            
            // xa and ya are the amplitudes. xt and yt stretch the period to 2π times their value
            // in seconds, so xt 0.5 gives about 3.14 s on x.
            sinPos=new Vector3(Mathf.Sin(t/xt.Value)*xa.Value,Mathf.Cos(t/yt.Value)*ya.Value,0);                        
            pos+=dPos+sinPos;                                                
            go.transform.position=pos;
        }
    }
}
