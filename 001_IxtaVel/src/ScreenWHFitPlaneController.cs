/*
 * On Start, replaces the MeshFilter's shared mesh with one built by
 * GraphicsUtility.CreateScreenWHFitUnitQuadrangle and names it ReplacedMesh.
 */
using UnityEngine;

/// <summary>幅と高さ基準の画面フィットレイヤー</summary>
[RequireComponent(typeof(MeshRenderer))][RequireComponent(typeof(MeshFilter))]
public class ScreenWHFitPlaneController : MonoBehaviour
{
	//=========================================================================
	// <summary>Start</summary>
	protected virtual void Start()
	{
		this.ReplaceVertices();
	}
	
	//=========================================================================
	// <summary>頂点情報を入れ替える</summary>
	private void ReplaceVertices()
	{
		Mesh mesh = GraphicsUtility.CreateScreenWHFitUnitQuadrangle();
		// The string lookup returns a Component, hence the cast; RequireComponent ensures a
		// MeshFilter is present.
		MeshFilter meshFilter = (MeshFilter)this.GetComponent("MeshFilter");
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "ReplacedMesh";
	}
}
