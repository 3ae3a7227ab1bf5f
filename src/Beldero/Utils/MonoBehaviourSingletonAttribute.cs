/*
 * Tells the MonoBehaviourSingleton Instance getter whether to create a missing instance and
 * whether to keep it across scene loads.
 */
using System;

namespace Beldero.Utils {

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class MonoBehaviourSingletonAttribute : Attribute {

		public readonly bool dont_destroy_on_load;
		public readonly bool instantiate_in_editor;
		public readonly bool create_if_nonexistent;

		/// <summary>
		/// With no arguments, the attribute creates a missing instance and does not keep it across
		/// loads.
		/// </summary>
		public MonoBehaviourSingletonAttribute(bool dont_destroy_on_load = false, bool instantiate_in_editor = false, bool create_if_nonexistent = true) {
			this.dont_destroy_on_load = dont_destroy_on_load;
			this.instantiate_in_editor = instantiate_in_editor;
			this.create_if_nonexistent = create_if_nonexistent;
		}
	}
}
