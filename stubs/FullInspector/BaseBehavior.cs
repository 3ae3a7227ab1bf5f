// Stand-in for FullInspector: its serialized base classes, plain here (not the maker's code).
namespace FullInspector
{
    public class FullSerializerSerializer { }

    public class BaseBehavior<TSerializer> : UnityEngine.MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class BaseBehavior : BaseBehavior<FullSerializerSerializer> { }

    public class BaseObject { }
}
