// Stand-in for the Unity engine: Resources (host-registered assets and files shipped under Resources/, else null) and TextAsset (not Unity's code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

		internal static void Reset()
		{
			_registered.Clear();
			_loaded.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		static Object Load(string path, Type type)
		{
			if (path == null) return null;
			if (_registered.TryGetValue(path, out Object asset) && asset && type.IsInstanceOfType(asset)) return asset;
			if (_loaded.TryGetValue((path, type), out asset) && asset) return asset;
			asset = FromFile(path, type);
			if (asset != null)
			{
				asset.name = Path.GetFileName(path);
				_loaded[(path, type)] = asset;
			}
			return asset;
		}

		// a file under the program's Resources folder: text as TextAsset, PNG as Texture2D
		static Object FromFile(string path, Type type)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in new[] { ".txt", ".json", ".bytes", ".png" })
			{
				string file = Path.Combine(dir, path + ext);
				if (!File.Exists(file)) continue;
				Object asset;
				if (ext == ".png")
				{
					Texture2D texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					asset = texture;
				}
				else asset = new TextAsset(File.ReadAllBytes(file));
				if (type.IsInstanceOfType(asset)) return asset;
			}
			return null;
		}

		/// <summary>
		/// Does nothing and returns void here; Unity's version returns an AsyncOperation and
		/// unloads assets that nothing references.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
