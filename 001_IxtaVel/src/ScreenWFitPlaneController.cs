/*
 * On Start, replaces the MeshFilter's shared mesh with one built by
 * GraphicsUtility.CreateScreenWFitUnitQuadrangle and names it ReplacedMesh.
 */
using UnityEngine;

/// <summary>幅基準の画面フィットレイヤー</summary>
[RequireComponent(typeof(MeshFilter))] [RequireComponent(typeof(MeshRenderer))]
public class ScreenWFitPlaneController : MonoBehaviour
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
		Mesh mesh = GraphicsUtility.CreateScreenWFitUnitQuadrangle();
		// The string lookup returns a Component, hence the cast; RequireComponent ensures a
		// MeshFilter is present.
		MeshFilter meshFilter = (MeshFilter)this.GetComponent("MeshFilter");
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "ReplacedMesh";
	}
}
