// Stand-in for the Unity engine: Shader and Material as a real property store (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
	// Every shader declares _Color and _MainTex; the material's own store adds what is set on it.
	public sealed class Shader : Object
	{
		Shader() { }

		/// <summary>
		/// Gives a new shader for any non-empty name; Unity's Find returns null for an unknown
		/// name.
		/// </summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			if (shader == null) throw new System.ArgumentNullException("shader");
			this.shader = shader;
			props["_Color"] = Color.white;
			props["_MainTex"] = null;
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (KeyValuePair<string, object> kv in source.props) props[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>
		/// True only for _Color, _MainTex and names set on this material; Unity checks the
		/// material's shader instead.
		/// </summary>
		public bool HasProperty(string name) { return props.ContainsKey(name); }

		T Get<T>(string name) { object v; return props.TryGetValue(name, out v) && v is T t ? t : default(T); }

		public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) && v is Vector4 x ? (Color)x : Get<Color>(name); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetFloat(string name, float value) { props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Vector4 GetVector(string name) { object v; return props.TryGetValue(name, out v) && v is Color c ? (Vector4)c : Get<Vector4>(name); }
		public void SetVector(string name, Vector4 value) { props[name] = value; }

		public bool SetPass(int pass) { return true; }
	}
}
