using UnityEngine;

namespace Beldero.Utils {

	/*
	 * Finds the scene's instance of T or, where T's attribute asks (and where T has none), creates one.
	 */
	public class MonoBehaviourSingleton<T> : MonoBehaviour
			where T : MonoBehaviourSingleton<T> {

		static T instance;

		public static T Instance {
			get {
				if (instance) { return instance; }
				var attr = (MonoBehaviourSingletonAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(MonoBehaviourSingletonAttribute))
					?? new MonoBehaviourSingletonAttribute();
				instance = FindObjectOfType<T>();
				if (instance == null) {
					if (!attr.create_if_nonexistent) { return null; }
					var container = new GameObject("_auto_" + typeof(T).Name);
					instance = container.AddComponent<T>();
				}
				if (attr.dont_destroy_on_load) {
					DontDestroyOnLoad(instance.gameObject);
				}
				return instance;
			}
		}
	}
}
