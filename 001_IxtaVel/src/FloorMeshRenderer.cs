/*
 * Turns the map's floor grid into a single mesh. When the map is created it subscribes Rebuild to
 * floor changes and to texture-dictionary changes, and it unsubscribes on destroy. Each rebuild
 * packs the floor textures into one atlas, puts it on a shared material, and emits one flat unit
 * quad for each cell that has a floor, with UVs taken from that texture's atlas rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the map's floor as one mesh, a quad per cell textured from the floor atlas; rebuilt when
/// the floor changes. A child of the Map object (IsometricMap broadcasts OnMapCreated).
/// </summary>
public class FloorMeshRenderer : MonoBehaviour
{
	private MapSystem.Map map;

	private void Awake()
	{
		// Both components are added here if missing, because Rebuild reads the MeshFilter and the
		// renderer.
		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	private void OnMapCreated(MapSystem.Map map)
	{
		this.map = map;
		// Rebuild uses this.map, so it only runs after this method has stored the map.
		map.OnFloorChange += Rebuild;
		map.FloorTextureDictionary.Changed += Rebuild;
	}

	private void OnDestroy()
	{
		if (map != null)
		{
			map.OnFloorChange -= Rebuild;
			map.FloorTextureDictionary.Changed -= Rebuild;
		}
	}

	private void Rebuild()
	{
		var textureDictionary = map.FloorTextureDictionary;
		// Packing has to come first, because PackedTexture and GetRect both read the packed atlas.
		textureDictionary.PackTextures();
		if (renderer.sharedMaterial == null)
		{
			// The material is created only once. Later rebuilds only swap in the new atlas
			// texture.
			renderer.sharedMaterial = new Material(Shader.Find("Custom/Floor"));
		}
		renderer.sharedMaterial.mainTexture = textureDictionary.PackedTexture;

		var vertices = new List<Vector3>();
		var uv = new List<Vector2>();
		var triangles = new List<int>();
		for (int x = 0; x < map.NumGridsX; ++x)
		{
			for (int y = 0; y < map.NumGridsY; ++y)
			{
				MapSystem.FurnitureData floor = map.GetFloor(x, y);
				// A cell without a floor, or without floor-wall data, gets no quad and leaves a
				// gap in the mesh.
				if (floor == null || floor.FloorWall == null)
				{
					continue;
				}
				Rect rect = textureDictionary.GetRect(floor.FloorWall.TextureData);
				int offset = vertices.Count;
				// Map x runs along world Z and map y along world X. Cell (2,5) covers world X 5..6
				// and Z 2..3 at height 0.
				vertices.Add(new Vector3(y, 0.0f, x));
				vertices.Add(new Vector3(y, 0.0f, x + 1));
				vertices.Add(new Vector3(y + 1, 0.0f, x + 1));
				vertices.Add(new Vector3(y + 1, 0.0f, x));
				uv.Add(new Vector2(rect.xMin, rect.yMin));
				uv.Add(new Vector2(rect.xMin, rect.yMax));
				uv.Add(new Vector2(rect.xMax, rect.yMax));
				uv.Add(new Vector2(rect.xMax, rect.yMin));
				// Two triangles (0,1,2) and (0,2,3) over this cell's four vertices. The third quad
				// added starts at offset 8.
				triangles.AddRange(new int[] { offset, offset + 1, offset + 2, offset, offset + 2, offset + 3 });
			}
		}

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		// Clearing first lets the new arrays replace the old ones whatever their sizes, so no old
		// triangle index points past the new vertices.
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
	}
}
