using System.IO;
using UnityEngine;

public static class DLCUtils {
	// PNG file -> texture, null when the file is missing or not an image
	public static Texture2D LocalLoadPNGTexture(string filePath, bool mipmap) {
		if (!File.Exists(filePath)) {
			return null;
		}
		var texture = new Texture2D(2, 2, TextureFormat.RGBA32, mipmap);
		if (!texture.LoadImage(File.ReadAllBytes(filePath))) {
			return null;
		}
		texture.name = Path.GetFileNameWithoutExtension(filePath);
		return texture;
	}
}
