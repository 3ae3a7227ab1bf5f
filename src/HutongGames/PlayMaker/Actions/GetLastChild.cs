/*
 * Stores the last child of the target in a GameObject variable, once on entry, and also writes
 * that child's index, childCount minus one, to lastChildIndex. The action finishes straight away,
 * so it never runs per frame. A null target stores null and leaves lastChildIndex as it was; a
 * target with no children stores null and sets lastChildIndex to -1.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using HutongGames.PlayMaker.Actions;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Velverel/FunnyFoods2+")]
    [Tooltip("Gets the last Child of a GameObject")]
    public class GetLastChild : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The GameObject to search.")]
        public FsmOwnerDefault gameObject;
        public FsmInt lastChildIndex;

        [UIHint(UIHint.Variable)]
        [Tooltip("Store the child in a GameObject variable.")]
        [RequiredField]
        public FsmGameObject store;

        public override void Reset()
        {
            gameObject = null;
            lastChildIndex = 0;
            store = null;
        }

        public override void OnEnter()
        {
            store.Value = DoGetLastChild(Fsm.GetOwnerDefaultTarget(gameObject));

            Finish();
        }

        /// <summary>
        /// Находим последнего ребенка
        /// </summary>
        /// <param name="go">Ссылка на родительский объект</param>
        /// <returns>Возвращает ссылку на последнего ребенка в скрипт FSM (сохраняет его)</returns>
        private GameObject DoGetLastChild(GameObject go)
        {
            if (go == null)
            {
                return null;
            }

            // With five children the index is 4, and 4 % 5 is still 4, so the modulo below keeps
            // the same child.
            lastChildIndex.Value = (go.transform.childCount - 1);
            return go == null || go.transform.childCount == 0 ? null : go.transform.GetChild((lastChildIndex.Value) % (go.transform.childCount)).gameObject;
        }
    }

}
