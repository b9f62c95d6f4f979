/*
 * Reshapes a four-vertex mesh into a flat square of side 2 × m_radius at height m_height, with UVs
 * spanning 0 to 1, and runs in edit mode as well as play mode. Awake prepares the mesh and render
 * flags, and OnDestroy destroys the mesh.
 */
using UnityEngine;

/// <summary>
/// 流れる円形の影を生成して更新します。
/// </summary>
[ExecuteInEditMode()]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class RoundShadow : MonoBehaviour
{
  public float m_height = 0.0f;
  public float m_radius = 0.5f;

  private void Awake()
  {
    MeshFilter filter = gameObject.GetComponent<MeshFilter>();
    // A quad is created only when no mesh is assigned; an existing sharedMesh is edited in place.
    if (filter.sharedMesh == null)
    {
      filter.sharedMesh = GraphicsUtility.CreateQuadrangles(1);
    }

    renderer.castShadows = false;
    renderer.receiveShadows = false;
    // Set on the shared material, so it applies to every renderer using that material.
    renderer.sharedMaterial.renderQueue = 1004;

    SetMesh(filter);
  }

  private void SetMesh(MeshFilter filter)
  {
    Vector3[] vertices = filter.sharedMesh.vertices;
    Vector2[] secondUV = filter.sharedMesh.uv;

    // Example: m_radius 0.5 gives corners from (-0.5, h, -0.5) to (0.5, h, 0.5); the mesh needs at
    // least four vertices and UVs.
    vertices[0] = new Vector3(-m_radius, m_height, -m_radius);
    vertices[1] = new Vector3(m_radius, m_height, -m_radius);
    vertices[2] = new Vector3(m_radius, m_height, m_radius);
    vertices[3] = new Vector3(-m_radius, m_height, m_radius);

    secondUV[0] = new Vector2(0, 1);
    secondUV[1] = new Vector2(0, 0);
    secondUV[2] = new Vector2(1, 0);
    secondUV[3] = new Vector2(1, 1);

    filter.sharedMesh.vertices = vertices;
    filter.sharedMesh.uv = secondUV;

    filter.sharedMesh.RecalculateBounds();
    filter.sharedMesh.Optimize();
  }

  private void OnDestroy()
  {
    MeshFilter filter = gameObject.GetComponent<MeshFilter>();
    if (filter.sharedMesh != null)
    {
      if (Application.isPlaying)
      {
        // Destroy is for play mode, while edit mode needs DestroyImmediate.
        Destroy(filter.sharedMesh);
      }
      else
      {
        DestroyImmediate(filter.sharedMesh);
      }
    }
  }
}
