/*
 * Stores whether a mouse button is held, starting on the entry frame and then every frame. The
 * action never finishes, so it runs until the state is left.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Input)]
    [Tooltip("Gets the pressed state of the specified Mouse Button and stores it in a Bool Variable. See Unity Input Manager doc.")]
    public class GetMouseButtonWithOnEnter : FsmStateAction
    {
        [RequiredField]
        public MouseButton button;
        
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmBool storeResult;
        
        
        public override void Reset()
        {
            // Editor defaults: the left button and no result variable.
            button = MouseButton.Left;
            storeResult = null;
        }
        public override void OnEnter()
        {
          // Reading on entry as well as in OnUpdate makes the result valid in the first frame. The
          // enum is passed as its int value.
          storeResult.Value = InputMT.GetMouseButton((int)button);
        }

        public override void OnUpdate()
        {
            storeResult.Value = InputMT.GetMouseButton((int)button);
        }
        

        
        
    }

}
