using UnityEngine;

/// <summary>
/// A see-through copy of the floor or wall mesh, drawn over the pieces while a floor or wall is
/// placed, so the tile under them shows.
/// </summary>
public class TransparentFloorMeshRenderer : MonoBehaviour
{
	private Material material;

	/// <summary>
	/// A copy of the renderer's mesh beside it, with its own see-through material.
	/// </summary>
	public static GameObject Create(Renderer source)
	{
		var gameObject = new GameObject("TransparentFloorMeshRenderer");
		gameObject.transform.parent = source.transform.parent;
		gameObject.transform.localPosition = source.transform.localPosition;
		gameObject.transform.localRotation = source.transform.localRotation;
		gameObject.transform.localScale = source.transform.localScale;

		var meshFilter = gameObject.AddComponent<MeshFilter>();
		var sourceFilter = source.GetComponent<MeshFilter>();
		if (sourceFilter != null)
		{
			meshFilter.sharedMesh = sourceFilter.sharedMesh;
		}

		var meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;

		var transparent = gameObject.AddComponent<TransparentFloorMeshRenderer>();
		transparent.material = new Material(Shader.Find("Custom/TransparentFloor"));
		transparent.material.renderQueue = 2004;
		transparent.material.color = new Color(1, 1, 1, 0.5f);
		if (source.sharedMaterial != null)
		{
			transparent.material.mainTexture = source.sharedMaterial.mainTexture;
		}
		meshRenderer.sharedMaterial = transparent.material;
		return gameObject;
	}

	/// <summary>
	/// The material was made for this copy alone.
	/// </summary>
	private void OnDestroy()
	{
		if (material != null)
		{
			Destroy(material);
		}
	}
}
