using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the map's two walls as one mesh, a quad per wall cell; the cells of doors are left open
/// while DoorEnabled. A child of the Map object (IsometricMap broadcasts OnMapCreated).
/// </summary>
public class WallMeshRenderer : MonoBehaviour
{
	private MapSystem.Map map;
	private bool doorEnabled = true;

	private void Awake()
	{
		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	/// <summary>
	/// Whether the wall is open where doors stand.
	/// </summary>
	public bool DoorEnabled
	{
		set
		{
			if (doorEnabled != value)
			{
				doorEnabled = value;
				Rebuild();
			}
		}
	}

	/// <summary>
	/// Off while a piece is hung on the wall, so the piece shows through.
	/// </summary>
	public bool ZWriteEnabled
	{
		set
		{
			if (renderer.sharedMaterial != null)
			{
				renderer.sharedMaterial.SetFloat("_ZWrite", value ? 1.0f : 0.0f);
			}
		}
	}

	private void OnMapCreated(MapSystem.Map map)
	{
		this.map = map;
		map.OnWallChange += Rebuild;
		map.OnMapChange += Rebuild;
		map.WallTextureDictionary.Changed += Rebuild;
	}

	private void OnDestroy()
	{
		if (map != null)
		{
			map.OnWallChange -= Rebuild;
			map.OnMapChange -= Rebuild;
			map.WallTextureDictionary.Changed -= Rebuild;
		}
	}

	private void Rebuild()
	{
		if (map == null)
		{
			return;
		}
		var textureDictionary = map.WallTextureDictionary;
		textureDictionary.PackTextures();
		if (renderer.sharedMaterial == null)
		{
			renderer.sharedMaterial = new Material(Shader.Find("Custom/Wall"));
		}
		renderer.sharedMaterial.mainTexture = textureDictionary.PackedTexture;

		float h = MapSystem.Map.WallHeight;
		var vertices = new List<Vector3>();
		var uv = new List<Vector2>();
		var triangles = new List<int>();
		// (x, -1) stands on the plane world x = 0, (-1, y) on world z = 0.
		var cells = new List<MapSystem.IntVector2>();
		for (int x = 0; x < map.NumGridsX; ++x)
		{
			cells.Add(new MapSystem.IntVector2(x, -1));
		}
		for (int y = 0; y < map.NumGridsY; ++y)
		{
			cells.Add(new MapSystem.IntVector2(-1, y));
		}
		foreach (var cell in cells)
		{
			MapSystem.FurnitureData wall = map.GetWall(cell.x, cell.y);
			if (wall == null || wall.FloorWall == null)
			{
				continue;
			}
			MapSystem.FurnitureCell furnitureCell = map.GetFurnitureCell(cell.x, cell.y);
			if (doorEnabled && furnitureCell != null && furnitureCell.Parent.Data.Type == MapSystem.FurnitureType.Door)
			{
				continue;
			}
			Vector3 p0 = cell.y == -1 ? new Vector3(0.0f, 0.0f, cell.x) : new Vector3(cell.y + 1, 0.0f, 0.0f);
			Vector3 p1 = cell.y == -1 ? new Vector3(0.0f, 0.0f, cell.x + 1) : new Vector3(cell.y, 0.0f, 0.0f);
			Rect rect = textureDictionary.GetRect(wall.FloorWall.TextureData);
			int offset = vertices.Count;
			vertices.Add(p0);
			vertices.Add(p0 + h * Vector3.up);
			vertices.Add(p1 + h * Vector3.up);
			vertices.Add(p1);
			uv.Add(new Vector2(rect.xMin, rect.yMin));
			uv.Add(new Vector2(rect.xMin, rect.yMax));
			uv.Add(new Vector2(rect.xMax, rect.yMax));
			uv.Add(new Vector2(rect.xMax, rect.yMin));
			triangles.AddRange(new int[] { offset, offset + 1, offset + 2, offset, offset + 2, offset + 3 });
		}

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
	}
}
