/*
 * Reads the clicked object's number from the start of its name, compares it with CorrectNum, then
 * marks the object by prefixing its name with "R" or "N" and moves it under the matching parent.
 * The action finishes in the same frame it is entered.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Monster_Logic")]
    [Tooltip("Script that assign right/unright bool to obj")]
    public class AddBoolToRightObj : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject Clicked")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("The Correct Number")]
        public FsmInt CorrectNum;

        [RequiredField]
        [Tooltip("The Correct GObj Parent")]
        public FsmGameObject CorrectGObjParent;

        [RequiredField]
        [Tooltip("The InCorrect GObj Parent")]
        public FsmGameObject InCorrectGObjParent;

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            // Only the first character is parsed, so "3_apple" gives 3; a name that does not start
            // with a digit makes int.Parse throw.
            int clickedNumber = int.Parse(string.Empty + go.name[0]);
            // Only the second character is checked, so "10_pear" is first read as 1 and then
            // becomes 10.
            if (go.name.Length > 1 && go.name[1] == '0')
                clickedNumber = 10;
            bool isCorrect = clickedNumber == CorrectNum.Value;
            if (isCorrect)
            {
                go.name = "R" + go.name;
                // Reparenting keeps the world position, because the transform.parent setter is
                // used rather than SetParent with worldPositionStays set to false.
                go.transform.parent = CorrectGObjParent.Value.transform;
            }
            else
            {
                go.name = "N" + go.name;
                go.transform.parent = InCorrectGObjParent.Value.transform;
            }

            Finish ();
        }
    }
}
