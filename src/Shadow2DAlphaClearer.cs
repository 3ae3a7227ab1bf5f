using UnityEngine;

/// <summary>
/// Utitlity component to be attached to their own cameras for each managed slice, to clear the alpha to 0.
/// For Shadow2DManager.AsFilter mode only.
/// </summary>
public class Shadow2DAlphaClearer : MonoBehaviour {

	public Material AlphaClearMaterial { get; set; }
	public Color ClearColor = Color.clear;

	void OnPostRender() {

		Camera c = GetComponent<Camera>();

		float z = (c.nearClipPlane + c.farClipPlane) * 0.5f;
		AlphaClearMaterial.color = ClearColor;
		AlphaClearMaterial.SetPass(0);

		GL.Begin(GL.QUADS);

		GL.Vertex(c.ViewportToWorldPoint(new Vector3(0f, 0f, z)));
		GL.Vertex(c.ViewportToWorldPoint(new Vector3(0f, 1f, z)));
		GL.Vertex(c.ViewportToWorldPoint(new Vector3(1f, 1f, z)));
		GL.Vertex(c.ViewportToWorldPoint(new Vector3(1f, 0f, z)));

		GL.End();
	}

}
