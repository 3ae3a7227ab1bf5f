// Stand-in for the Unity engine: the field copy that Instantiate makes of a component (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Copier
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// An engine stand-in component keeps all of its state; a script keeps its serialized fields
		// (public or [SerializeField], not [NonSerialized]); references into the copied hierarchy point at the copies.
		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
		{
			bool native = source.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!native && !Serialized(f)) continue;
					if (!native && !Serializable(f.FieldType)) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map, native, depth));
				}
			}
		}

		// A new script's serialized fields hold no nulls: "" for a string, an empty array or list, a new instance of a serializable class.
		internal static void InitSerialized(object o, int depth = 0)
		{
			if (o.GetType().Assembly == typeof(Object).Assembly) return;
			for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					Type ft = f.FieldType;
					if (!Serialized(f) || !Serializable(ft) || ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || f.GetValue(o) != null) continue;
					object value = null;
					if (ft == typeof(string)) value = "";
					else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (depth < 7 && !ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						value = Activator.CreateInstance(ft, true);
						InitSerialized(value, depth + 1);
					}
					if (value != null) f.SetValue(o, value);
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static bool Serializable(Type type)
		{
			// Arrays of arrays and lists of lists pass this test and get copied, whereas Unity's
			// serializer skips such nested collections.
			if (type.IsArray) return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool native, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				if (native && !typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) return value;
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, native, depth + 1), i);
				return copy;
			}
			if (native) return value;
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map, native, depth + 1));
				return copy;
			}
			if (depth > 7) return null;
			object inner;
			try { inner = Activator.CreateInstance(value.GetType(), true); }
			catch (MissingMethodException) { inner = RuntimeHelpers.GetUninitializedObject(value.GetType()); }
			CopyFields(value, inner, map, depth + 1);
			return inner;
		}
	}
}
