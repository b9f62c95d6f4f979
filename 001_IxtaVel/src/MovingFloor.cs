/*
 * Builds one textured quad, either lying flat or standing upright at Map.WallHeight, from an
 * item's region in a texture dictionary. CreateFloor and CreateWall go through Create, whose
 * AddComponent call runs Awake. That way the renderer, the mesh filter and a semi-transparent
 * material exist before the chosen mesh builder runs. The builder packs the dictionary, points the
 * material at the packed texture and sets UVs to the item's inset region. OnDestroy frees the
 * material and mesh that this instance owns.
 */
using System;
using UnityEngine;
using MapSystem;

public class MovingFloor : MonoBehaviour
{
    /// <summary>
    /// Each instance gets its own material, drawn at queue 2005 with white at 0.8 alpha, and
    /// OnDestroy destroys it.
    /// </summary>
    private void Awake()
    {
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.castShadows = false;
        meshRenderer.receiveShadows = false;

        gameObject.AddComponent<MeshFilter>();
        var mesh = GetComponent<MeshFilter>().mesh;
        mesh.name = "MovingFloorMesh";

        var shader = Shader.Find("Custom/TransparentFloor");
        Material material = new Material(shader);
        material.renderQueue = 2005;
        material.color = new Color(1, 1, 1, 0.8f);
        renderer.sharedMaterial = material;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// The material from Awake and the mesh obtained through MeshFilter.mesh belong to this object,
    /// so both are destroyed with it.
    /// </summary>
    private void OnDestroy()
    {
        UnityEngine.Object.Destroy(renderer.sharedMaterial);

		MeshFilter f = GetComponent<MeshFilter>();
        UnityEngine.Object.Destroy(f.sharedMesh);
    }

    /// <summary>
    /// Builds a unit square on the y = 0 plane, spanning (0,0,0) to (1,0,1).
    /// </summary>
    private void CreateFloorMesh(FurnitureData furnitureData, TextureDictionary textureDictionary)
    {
        Vector3[] vertices = new Vector3[] {  new Vector3(0,0,0),
                                                    new Vector3(0,0,1),
                                                    new Vector3(1,0,1),
                                                    new Vector3(1,0,0)};
        CreateMesh(furnitureData, textureDictionary, vertices);
    }

    /// <summary>
    /// Static form whose signature matches the Action that Create takes.
    /// </summary>
    private static void CreateFloorMesh(MovingFloor movingFloor, FurnitureData furnitureData, TextureDictionary textureDictionary)
    {
        movingFloor.CreateFloorMesh(furnitureData, textureDictionary);
    }

    /// <summary>
    /// Builds a unit-wide upright panel in the z = 1 plane, rising from y = 0 to Map.WallHeight.
    /// </summary>
    private void CreateWallMesh(FurnitureData furnitureData, TextureDictionary textureDictionary)
    {
        float wallTop = Map.WallHeight;
        Vector3[] vertices = new Vector3[] { new Vector3(1,wallTop,1),
                                                    new Vector3(0,wallTop,1),
                                                    new Vector3(0,0,1),
                                                    new Vector3(1,0,1)};
        CreateMesh(furnitureData, textureDictionary, vertices);
    }

    private static void CreateWallMesh(MovingFloor movingFloor, FurnitureData furnitureData, TextureDictionary textureDictionary)
    {
        movingFloor.CreateWallMesh(furnitureData, textureDictionary);
    }

    /// <summary>
    /// On a null furnitureData, a missing FloorWall or a non-Texture2D asset, it logs and returns.
    /// The object then keeps its empty mesh.
    /// </summary>
    private void CreateMesh(FurnitureData furnitureData, TextureDictionary textureDictionary, Vector3[] vertices)
    {
        if (furnitureData == null)
        {
            DebugUtil.LogError("furnitureData is null");
            return;
        }

        FurnitureData.FloorWallData f = furnitureData.FloorWall;
        if (f == null)
        {
            DebugUtility.LogError("is not floor wall");
            return;
        }

        textureDictionary.PackTextures();
        // Packing comes before GetRect, so the rectangle is read from the packed result.
        renderer.sharedMaterial.mainTexture = textureDictionary.PackedTexture;

        ResourceDictionary.Resource resource = f.TextureData;
        Rect textureRect = textureDictionary.GetRect(resource);

        Texture2D texture = resource.Asset as Texture2D;
        if (texture == null)
        {
            DebugUtil.LogError("Texture is null");
            return;
        }

        // Shrinks the region by one source texel on each side. For example, a rect 0.25 wide over
        // a 64-pixel texture gives du ≈ 0.0039.
        float du = textureRect.width / texture.width;
        float dv = textureRect.height / texture.height;
        float uMin = textureRect.xMin + du;
        float vMin = textureRect.yMin + dv;
        float uMax = textureRect.xMax - du;
        float vMax = textureRect.yMax - dv;

        // The two triangles split the quad along its 0–2 diagonal, and vertex i takes uv[i], so
        // vertex 0 maps to the (uMin, vMax) corner.
        int[] triangles = new int[]{0, 1, 2,
                                          0, 2, 3};
        Vector2[] uv = new Vector2[] {new Vector2(uMin, vMax),
                                          new Vector2(uMax, vMax),
                                          new Vector2(uMax, vMin),
                                          new Vector2(uMin, vMin)};

		Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        mesh.Optimize();
    }

    /// <summary>
    /// Returns null, and creates nothing, until the dictionary has finished loading. Otherwise it
    /// returns the object even if mesh building logged an error.
    /// </summary>
    private static GameObject Create(FurnitureData furnitureData, TextureDictionary textureDictionary, string name, Action<MovingFloor, FurnitureData, TextureDictionary> createMesh)
    {
        if (textureDictionary.LoadFinished == false)
        {
            DebugUtility.LogError("finish loading texture first");
            return null;
        }

        GameObject gameObject = new GameObject(name);
        MovingFloor movingFloor = gameObject.AddComponent<MovingFloor>();
        createMesh(movingFloor, furnitureData, textureDictionary);

        return gameObject;
    }

    public static GameObject CreateFloor(FurnitureData furnitureData, TextureDictionary textureDictionary)
    {
        return Create(furnitureData, textureDictionary, "MovingFloor", CreateFloorMesh);
    }

    public static GameObject CreateWall(FurnitureData furnitureData, TextureDictionary textureDictionary)
    {
        return Create(furnitureData, textureDictionary, "MovingWall", CreateWallMesh);
    }
}
