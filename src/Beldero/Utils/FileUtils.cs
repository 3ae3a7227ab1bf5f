namespace Beldero.Utils
{
	public static class FileUtils
	{
		/// Drops the last "/segment" of a path; a path without '/' gives "".
		public static string StripFilename(this string path)
		{
			if(string.IsNullOrEmpty(path))
				return path;

			int i = path.LastIndexOf('/');
			return i < 0 ? string.Empty : path.Substring(0, i);
		}

		/// The asset database exists only in the editor: the player knows no asset paths.
		public static string GetAssetPath(UnityEngine.Object obj)
		{
			return string.Empty;
		}
	}
}
