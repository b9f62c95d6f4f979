/*
 * In Start, replaces the MeshFilter's shared mesh with a quad from
 * GraphicsUtility.CreateUnitQuadrangle, adding a MeshFilter if none is found.
 */
using UnityEngine;

/// <summary>
/// 単位四角形 (一辺 1, 中心が原点) を貼る平面. 大きさは localScale で決める.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class UnitPlaneController : MonoBehaviour
{
	/// <summary>
	/// A subclass that overrides Start must call this base method to get the quad.
	/// </summary>
	protected virtual void Start()
	{
		this.ReplaceVertices();
	}

	private void ReplaceVertices()
	{
		Mesh mesh = GraphicsUtility.CreateUnitQuadrangle();
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null) {
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		meshFilter.sharedMesh = mesh;
		// The name is set on the mesh that was just assigned.
		meshFilter.sharedMesh.name = "ReplacedMesh";
	}
}
