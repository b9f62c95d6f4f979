/*
 * Shows an item given by its texture as a quad mesh built by ItemMeshCreator.CreateWallDecoration.
 * The mesh uses the packed texture of a shared texture dictionary. Create checks its inputs,
 * stores the texture and dictionary on a new component and builds the mesh once. It then
 * subscribes to the dictionary's Changed event, so the mesh is rebuilt when the dictionary
 * changes, and OnDestroy unsubscribes. Setting InvertU rebuilds the mesh with the new flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MapSystem;

public class MovingTextureFurniture : MonoBehaviour
{
    public const string MovingFoodName = "MovingFood";

    private ResourceDictionary.Resource textureData;

    private TextureDictionary textureDictionary;

    /// <summary>
    /// Remembered so that rebuilds triggered by the dictionary keep the last mirroring choice.
    /// </summary>
    private bool invertU;

    private void Awake()
    {
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.castShadows = false;
        meshRenderer.receiveShadows = false;

        gameObject.AddComponent<MeshFilter>();
        var mesh = GetComponent<MeshFilter>().mesh;
        mesh.name = "MovingTextureFurnitureMesh";

        var shader = Shader.Find("Custom/MovingTextureFurniture");
        Material material = new Material(shader);
        // Queue 2006 draws after the queue-2005 moving floors and models.
        material.renderQueue = 2006;
        renderer.sharedMaterial = material;

        invertU = false;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Unsubscribing stops the dictionary from calling this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        textureDictionary.Changed -= UpdateMeshOnTextureDictionaryChanged;

        UnityEngine.Object.Destroy(renderer.sharedMaterial);

        MeshFilter f = GetComponent<MeshFilter>();
        UnityEngine.Object.Destroy(f.sharedMesh);
    }

    private void UpdateMeshOnTextureDictionaryChanged()
    {
        DebugUtility.LogError("MovingTextureFurniture : TextureDictionaryChanged.");
        CreateMesh(invertU);
    }

    /// <summary>
    /// Repacks before building, so CreateWallDecoration reads regions from the current packed
    /// texture. The mesh sits at the origin.
    /// </summary>
    private void CreateMesh(bool invertU)
    {
        if (textureDictionary == null)
        {
            DebugUtility.LogError("textureDictionary == null");
            return;
        }

        var positions = new List<Vector3>();
        var uv = new List<Vector2>();
        var triangles = new List<int>();

        textureDictionary.PackTextures();
        renderer.sharedMaterial.mainTexture = textureDictionary.PackedTexture;

        ItemMeshCreator meshCreator = new ItemMeshCreator(textureDictionary);

        meshCreator.CreateWallDecoration(textureData, 0, 0, 0, positions, uv, triangles, invertU);

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = positions.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();

        mesh.RecalculateBounds();
        mesh.Optimize();
    }

    /// <summary>
    /// Rebuilds only when the value actually changes.
    /// </summary>
    public bool InvertU { set { if (invertU != value) { invertU = value; CreateMesh(invertU); } } }

    private static GameObject Create(ResourceDictionary.Resource textureData, TextureDictionary textureDictionary, string name)
    {
        if (textureData == null)
        {
            DebugUtility.LogError("textureData == null");
            return null;
        }

        if (textureDictionary.LoadFinished == false)
        {
            DebugUtility.LogError("finish loading texture first");
            return null;
        }

        // AddComponent runs Awake before the fields below are set, so the first CreateMesh happens
        // only after both are assigned.
        GameObject gameObject = new GameObject(name);
        MovingTextureFurniture movingTextureFurniture = gameObject.AddComponent<MovingTextureFurniture>();
        movingTextureFurniture.textureData = textureData;
        movingTextureFurniture.textureDictionary = textureDictionary;

        movingTextureFurniture.CreateMesh(false);

        // The subscription is made after the first build, so only later changes trigger a rebuild.
        textureDictionary.Changed += movingTextureFurniture.UpdateMeshOnTextureDictionaryChanged;

        return gameObject;
    }

    public static GameObject Create(FurnitureData furnitureData, TextureDictionary textureDictionary)
    {
        if (furnitureData == null)
        {
            DebugUtility.LogError("furnitureData == null");
            return null;
        }

        FurnitureData.TextureFurnitureData f = furnitureData.TextureFurniture;
        if (f == null)
        {
            DebugUtility.LogError("is not texture furniture");
            return null;
        }

        return Create(f.TextureData, textureDictionary, "MovingTextureFurniture");
    }

    /// <summary>
    /// Food objects are given the MovingFoodName name; the texture path is the same as for
    /// furniture.
    /// </summary>
    public static GameObject Create(FoodData foodData, TextureDictionary textureDictionary)
    {
        if (foodData == null)
        {
            DebugUtility.LogError("foodData == null");
            return null;
        }

        return Create(foodData.TextureData, textureDictionary, MovingFoodName);
    }
}
