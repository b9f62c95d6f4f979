/*
 * Builds, once on Awake, a mesh of three quads around a one-tile doorway: a full-height side at
 * each end and a strip above the door, with heights taken from MapSystem.Map. Every instance
 * shares one material that uses the Custom/ColorMask0 shader and is created on first use. Shadows
 * are turned off.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// NOTE: MeshRenderer, MeshFilterは存在しないと動作異常になるため明示的に宣言しておく
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class BlindfoldAroundDoor : MonoBehaviour
{
  private const float tilesize = 1.0f;

  private void Awake()
  {
    float wall_height = MapSystem.Map.WallHeight * tilesize;
    float door_height = MapSystem.Map.DoorHeight * tilesize;

    List<Vector3> vertices = new List<Vector3>();
    Vector3[] vertex_offset = new Vector3[]{
      new Vector3(0, 0, -1), new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, -1)
    };

    // Lower edge of each quad: the two sides reach the floor and the middle quad stops at the
    // door. With WallHeight 3 and DoorHeight 2, the middle quad spans y 2 to 3.
    float[] floor = new float[]{ 0.0f, door_height, 0.0f };

    for ( int j = 0; j < 3; j++ )
    {
      float x0 = vertex_offset[j].x;
      float x1 = vertex_offset[j + 1].x;
      float y0 = wall_height;
      float y1 = floor[j];
      float z0 = vertex_offset[j].z;
      float z1 = vertex_offset[j + 1].z;

      vertices.Add( new Vector3( x1, y0, z1 ) * tilesize );
      vertices.Add( new Vector3( x0, y0, z0 ) * tilesize );
      vertices.Add( new Vector3( x1, y1, z1 ) * tilesize );
      vertices.Add( new Vector3( x0, y1, z0 ) * tilesize );
    }

    List<int> triangles = new List<int>();
    for ( int i = 0; i < 3; i++ )
    {
      // Each quad gets two triangles over its four vertices, and quad i starts at vertex i*4.
      int[] offset = new int[] { 0, 1, 2, 2, 1, 3 };
      int count = i * 4;
      foreach ( var o in offset )
      {
        triangles.Add( count + o );
      }
    }

    // 面の色見の変更とタイムアウト演出を考慮して作成するよう
    Mesh mesh = GetComponent<MeshFilter>().mesh;
    mesh.Clear();
    mesh.vertices = vertices.ToArray();
    mesh.triangles = triangles.ToArray();
    mesh.RecalculateBounds();
    mesh.Optimize();
    mesh.name = "BlindfoldAroundDoorMesh";
    renderer.sharedMaterial = Material;
    renderer.castShadows = false; // 重要
    renderer.receiveShadows = false;  // 重要
  }

  private static Material material;
  private static Material Material
  {
    get
    {
      // The material is static, so it is built once and reused by every door.
      if( !material )
      {
        material = new Material( Shader.Find( "Custom/ColorMask0" ) );
        material.renderQueue = 1003;
      }
      return material;
    }
  }
}
