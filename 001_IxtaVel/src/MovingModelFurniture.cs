/*
 * Clones a model and gives every renderer in the clone one shared new material, using the
 * Custom/MovingItem shader at queue 2005 and the first renderer's main texture. The material is
 * destroyed along with the component.
 */
using UnityEngine;
using MapSystem;

public class MovingModelFurniture : MonoBehaviour
{
    private Material material;

    private void Awake()
    {
        Shader shader = Shader.Find("Custom/MovingItem");

        material = new Material(shader);
        material.renderQueue = 2005;

        // Both branches give the same result; with other than one renderer, a warning is logged
        // first.
        if (GetComponentsInChildren<Renderer>().Length != 1)
        {
            DebugUtil.LogWarning(string.Format("renderers.Length != 1:{0}", GetComponentsInChildren<Renderer>().Length));

            Renderer previousRenderer = GetComponentInChildren<Renderer>();
            material.mainTexture = previousRenderer.sharedMaterial.mainTexture;

            foreach (var renderer in GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = true;
                renderer.sharedMaterial = material;
            }
        }
        else
        {
            Renderer previousRenderer = GetComponentInChildren<Renderer>();

            material.mainTexture = previousRenderer.sharedMaterial.mainTexture;

            previousRenderer.enabled = true;
            previousRenderer.sharedMaterial = material;
        }
    }

    private void OnDestroy()
    {
        if (material)
        {
            Destroy(material);
        }
    }

    /// <summary>
    /// AddComponent runs Awake at once, so the clone's renderers already use the new material when
    /// it is returned.
    /// </summary>
    public static GameObject Create(GameObject modelGameObject)
    {
        var g = (GameObject)Instantiate(modelGameObject);
        g.AddComponent<MovingModelFurniture>();

        return g;
    }
}
