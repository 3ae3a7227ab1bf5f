/*
 * Grows a bounding box over the vertices of mesh and skinned renderers, each mapped to world space
 * and then through an extra matrix. count holds the number of points added so far, so the first
 * point starts a new box instead of extending the default one. Skinned meshes are posed on the CPU
 * by blending bone matrices by weight. A mesh with no usable bones, or with weights that do not
 * match its vertices, is treated as rigid.
 */
using UnityEngine;

public partial class Shadow2DCaster {

	static void UpdateBounds(ref Bounds bounds, ref int count, Matrix4x4 matrix, MeshFilter mf) {

		Mesh mesh = mf.sharedMesh;
		if (mesh != null) {
			AddVertices(ref bounds, ref count, matrix * mf.transform.localToWorldMatrix, mesh.vertices);
		}

	}

	static void UpdateBounds(ref Bounds bounds, ref int count, Matrix4x4 matrix, SkinnedMeshRenderer smr) {

		Mesh mesh = smr.sharedMesh;
		if (mesh == null) {
			return;
		}

		Transform[] bones = smr.bones;
		Matrix4x4[] bindposes = mesh.bindposes;
		Vector3[] vertices = mesh.vertices;
		BoneWeight[] weights = mesh.boneWeights;
		// The number of bones used is capped by the bones, the bindposes and the bone_matrices
		// buffer, whichever is smallest.
		int bone_count = Mathf.Min(Mathf.Min(bones.Length, bindposes.Length), bone_matrices.Length);

		// not skinned: moves as a whole
		if (bone_count == 0 || weights.Length != vertices.Length) {
			AddVertices(ref bounds, ref count, matrix * smr.transform.localToWorldMatrix, vertices);
			return;
		}

		for (int i = 0; i < bone_count; ++i) {
			// The bindpose takes a mesh vertex into the bone's space, the bone's world matrix
			// poses it, and matrix maps it into the caller's space.
			bone_matrices[i] = matrix * bones[i].localToWorldMatrix * bindposes[i];
		}

		for (int i = 0; i < vertices.Length; ++i) {
			BoneWeight w = weights[i];
			Vector3 v = vertices[i];
			// The four weighted bone transforms are blended; the modulo keeps indices inside the
			// buffer, so with 2 bones index 3 maps to bone 1.
			Vector3 p = bone_matrices[w.boneIndex0 % bone_count].MultiplyPoint3x4(v) * w.weight0
				+ bone_matrices[w.boneIndex1 % bone_count].MultiplyPoint3x4(v) * w.weight1
				+ bone_matrices[w.boneIndex2 % bone_count].MultiplyPoint3x4(v) * w.weight2
				+ bone_matrices[w.boneIndex3 % bone_count].MultiplyPoint3x4(v) * w.weight3;
			AddPoint(ref bounds, ref count, p);
		}

	}

	static void AddVertices(ref Bounds bounds, ref int count, Matrix4x4 matrix, Vector3[] vertices) {
		for (int i = 0; i < vertices.Length; ++i) {
			AddPoint(ref bounds, ref count, matrix.MultiplyPoint3x4(vertices[i]));
		}
	}

	static void AddPoint(ref Bounds bounds, ref int count, Vector3 p) {
		if (count == 0) {
			// The first point gives a zero-size box centred on it.
			bounds = new Bounds(p, Vector3.zero);
		}
		else {
			bounds.Encapsulate(p);
		}
		++count;
	}

}
