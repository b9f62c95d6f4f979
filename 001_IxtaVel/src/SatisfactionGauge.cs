/*
 * Renders a satisfaction bar as one procedurally built mesh. The mesh holds three background quads
 * with UVs sliced from a base sprite, then two bar quads whose right edges move with the scores.
 * Setting Fraction sets a target and shows the renderer. Each frame, previewScore grows toward the
 * target at barVelocity, and once visibleTime has elapsed the committed score jumps to the target.
 * Vertex edits are deferred through shouldUpdateMesh and applied in UpdateMesh, and LateUpdate
 * turns the bar toward the main camera.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (MeshFilter))]
public class SatisfactionGauge : MonoBehaviour
{
  public float barLength = 1.0f;
  public float height = 0.075f;
  public float barVelocity = 0.5f;
  public float visibleTime = 1.0f;
  public float positionY = 1.5f;

  /// <summary>
  /// Set by the score setters and cleared by UpdateMesh, so vertices are rewritten only after a
  /// value changes.
  /// </summary>
  private bool shouldUpdateMesh;
  private float score;
  /// <summary>
  /// previewScore animates toward targetScore, while score is committed only after the visible
  /// timer expires. Each drives its own bar quad.
  /// </summary>
  private float previewScore;
  private float targetScore;
  private float visibleTimer;
  private Dictionary<string, Vector2[]> spriteUVData;

  /// <summary>
  /// The four corners of a full-length bar quad, which UpdateBarMesh uses as lerp endpoints.
  /// </summary>
  private Vector3[] barBase;
  /// <summary>
  /// Index of the first bar vertex in the combined mesh, equal to the background's 12 vertices.
  /// </summary>
  private int barVerticesIndex;

  private float Score
  {
    get { return this.score; }
    set
    {
      this.score = value;
      if (score < 0.0f ||
          1.0f < score)
      {
        DebugUtil.LogError ("invalid score." + score);
      }
      this.shouldUpdateMesh = true;
    }
  }

  private float PreviewScore
  {
    get { return this.previewScore; }
    set
    {
      this.previewScore = value;
      this.shouldUpdateMesh = true;
    }
  }

  private float TargetScore
  {
    set
    {
      // Clamped to the range 0 to 1. A target below the committed score is logged but still kept.
      // Setting it enables the renderer, which lets Update call UpdateMesh.
      this.targetScore = Mathf.Clamp01 (value);
      if (this.targetScore < this.score)
      {
        DebugUtil.LogError ("invalid value.");
      }
      this.renderer.enabled = true;
    }
  }

  public float Fraction
  {
    set { TargetScore = value; }
  }

  void InitializeSpriteMeshData ()
  {
    // Loads every prefab in the folder and instantiates each one only to read its mesh UVs. The
    // UVs are stored under the prefab name and the instance is destroyed. A duplicate name would
    // make Dictionary.Add throw.
    this.spriteUVData = new Dictionary<string, Vector2[]>();

    const string folder = "Effects/SatisfactionBarSprites";
    var sprites = Resources.LoadAll (folder, typeof(GameObject));
    foreach (var s in sprites)
    {
      var instance = (GameObject)Instantiate (s);
      spriteUVData.Add (
          s.name, instance.GetComponent<MeshFilter>().mesh.uv);
      Destroy (instance);
    }
  }

  static void VerticesSetRect (Vector3[] vertices, int index, Rect rect)
  {
    // Writes the corners in the order top-left, bottom-left, bottom-right, top-right, with rect.y
    // as the top edge. The UV and triangle code rely on this order.
    vertices [index + 0] = new Vector3 (rect.xMin, rect.y);
    vertices [index + 1] = new Vector3 (rect.xMin, rect.y - rect.height);
    vertices [index + 2] = new Vector3 (rect.xMax, rect.y - rect.height);
    vertices [index + 3] = new Vector3 (rect.xMax, rect.y);
  }

  static void UVSet (Vector2[] source, Vector2[] destination, int destinationIndex,
                     float left, float top, float right, float bottom)
  {
    // Maps a sub-rectangle, given as fractions of the source quad, to UVs. Left and right
    // interpolate along the top edge (corners 0 to 3) and the bottom edge (corners 1 to 2). Top
    // and bottom then interpolate between those edges. For example, left and right both 0.5 give a
    // zero-width column at the sprite's horizontal middle.
    var vLeftTop  = Vector2.Lerp (source[0], source[3], left);
    var vLeftBottom = Vector2.Lerp (source[1], source[2], left);
    var vRightBottom = Vector2.Lerp (source[1], source[2], right);
    var vRightTop = Vector2.Lerp (source[0], source[3], right);
    destination [destinationIndex + 0] = Vector2.Lerp (vLeftTop, vLeftBottom, top);
    destination [destinationIndex + 1] = Vector2.Lerp (vLeftTop, vLeftBottom, bottom);
    destination [destinationIndex + 2] = Vector2.Lerp (vRightTop, vRightBottom, bottom);
    destination [destinationIndex + 3] = Vector2.Lerp (vRightTop, vRightBottom, top);
  }

  static Vector2 ComputeAverage (IEnumerable<Vector2> v)
  {
    return v.Aggregate ((v0, v1) => v0 + v1) / v.Count ();
  }

  void UVSetCenter (Vector2[] source, Vector2[] destination, int destinationIndex)
  {
    // All four UVs get the average of the source quad's UVs, so the whole bar samples a single
    // point of its sprite.
    var c = ComputeAverage (source);
    for (int i = 0; i < source.Length; ++i)
    {
      destination [destinationIndex + i] = c;
    }
  }

  private class BackMeshVerticesInfo
  {
    public Rect vertexRect;
    public Vector2 uvLeftTop;
    public Vector2 uvRightBottom;
  }

  /// <summary>
  /// Builds 12 background vertices: a centre quad under the bar, then a left cap and a right cap.
  /// The centre's equal UV x values of 0.5 stretch one column of the sprite across the bar. For
  /// example, with height 0.075 the scaled height is about 0.111 and the left cap width is about
  /// 0.029.
  /// </summary>
  void CreateBackMeshVertices (out Vector3[] vertices, out Vector2[] uv,
                               Rect bar)
  {
    const int numberOfVertices = 12;
    vertices = new Vector3[numberOfVertices];
    uv = new Vector2[numberOfVertices];

    var spriteUv = this.spriteUVData["SatisfactionBarSpriteBase"];

    var y = 62.0f / 42.0f * bar.y;
    var height = 62.0f / 42.0f * bar.height;
    var leftWidth = height * 16.0f / 62.0f;
    var rightWidth = height * 18.0f / 62.0f;

    BackMeshVerticesInfo[] infos =
    {
      new BackMeshVerticesInfo
      {
        vertexRect = new Rect (bar.x, y, bar.width, height),
        uvLeftTop = new Vector2 (0.5f, 0.0f),
        uvRightBottom = new Vector2 (0.5f, 62.0f / 64.0f),
      },
      new BackMeshVerticesInfo
      {
        vertexRect = new Rect (-leftWidth - 0.5f * bar.width, y,
                               leftWidth, height),
        uvLeftTop = new Vector2 (0.0f, 0.0f),
        uvRightBottom = new Vector2 (10.0f / 60.0f, 62.0f / 64.0f),
      },
      new BackMeshVerticesInfo
      {
        vertexRect = new Rect (+0.5f * bar.width, y,
                               rightWidth, height),
        uvLeftTop = new Vector2 (52.0f / 64.0f, 0.0f),
        uvRightBottom = new Vector2 (1.0f, 62.0f / 64.0f),
      },
    };
    foreach (var info in infos)
    {
      // IndexOf gives each quad its position, so the quad fills vertices and UVs 4i to 4i+3.
      var i = 4 * System.Array.IndexOf (infos, info);
      VerticesSetRect (vertices, i, info.vertexRect);
      UVSet(
        spriteUv, uv, i,
        info.uvLeftTop.x, info.uvLeftTop.y,
        info.uvRightBottom.x, info.uvRightBottom.y);
    }
  }

  Vector3[] CreateBarsMeshVertices (
    out Vector3[] vertices, out Vector2[] uv, Rect bar, string[] textureNames)
  {
    // Every bar quad gets the same full-length geometry and one UV point from its named sprite.
    // The returned patch becomes barBase.
    var length = textureNames.Length;

    const int numberOfVerticesPerPatch = 4;
    var numberOfVertices = numberOfVerticesPerPatch * length;
    var patch = new Vector3[numberOfVerticesPerPatch];
    VerticesSetRect (
      patch, 0, new Rect (-0.5f * this.barLength, 0.5f * height,
                          this.barLength, height));
    vertices = new Vector3[numberOfVertices];
    uv = new Vector2[numberOfVertices];

    var index = 0;
    foreach (var name in textureNames)
    {
      System.Array.Copy (patch, 0, vertices, numberOfVerticesPerPatch * index,
                         patch.Length);
      var spriteUv = this.spriteUVData[name];
      UVSetCenter (spriteUv, uv, numberOfVerticesPerPatch * index);
      ++index;
    }

    return patch;
  }

  void InitializeMesh ()
  {
      // バー部分の位置座標設定
    Rect bar = new Rect (-0.5f * barLength, 0.5f * height, barLength, height);
      // バー部分のスプライトの種類設定
    string[] bars = { "SatisfactionBarSprite1", "SatisfactionBarSprite0" };
    Vector3[] backVertices;
    Vector2[] backUv;

      // 背景部分設定
    CreateBackMeshVertices (out backVertices, out backUv, bar);
    Vector3[] barVertices;
    Vector2[] barUv;

    this.barBase = CreateBarsMeshVertices (out barVertices, out barUv, bar,
                                           bars);

      // モデルセットなどする
    Mesh mesh = this.GetComponent<MeshFilter>().mesh;
    mesh.Clear();
    this.barVerticesIndex = backVertices.ToArray().Length;
    mesh.vertices = backVertices
      .Concat (barVertices)
      .ToArray();
    mesh.uv = backUv.Concat (barUv).ToArray();

    var triangles = new List<int>();
    // Adds two triangles per quad, (0,3,1) and (3,2,1), over the corner order VerticesSetRect
    // writes. This covers the background and bar quads alike.
    for (int i = 0; i < (mesh.vertices.Length / 4); ++i)
    {
      int[] indeces = { 0, 3, 1, 3, 2, 1 };
      int quad = 4 * i;
      foreach (int index in indeces)
      {
        triangles.Add (quad + index);
      }
    }
    mesh.triangles = triangles.ToArray();
    mesh.RecalculateBounds();
    mesh.Optimize();
    // Forces the first UpdateMesh, which collapses both bars to their zero scores.
    this.shouldUpdateMesh = true;
    UpdateMesh();
  }

  void UpdateBarMesh (Vector3[] vertices, int indexOffset, float t)
  {
    // Moves only the quad's right edge. Vertices 2 and 3 are lerped from the left corners toward
    // the right corners by t. For example, t = 0.25 with barLength 1 puts the right edge at x =
    // -0.25.
    var left = indexOffset + 2;
    var right = left + 1;
    vertices[left] = Vector3.Lerp (barBase[1], barBase[2], t);
    vertices[right] = Vector3.Lerp (barBase[0], barBase[3], t);
  }

  void UpdateMesh ()
  {
    if (!shouldUpdateMesh ) { return; }

    Mesh mesh = this.GetComponent<MeshFilter>().mesh;
    var vertices = mesh.vertices;
    // An out-of-range preview is logged but clamped, so the bar never grows past full length.
    if (this.previewScore < 0.0f || 1.0f < this.previewScore)
    {
      DebugUtil.LogError ("invalid previewScore.");
    }
    UpdateBarMesh (vertices, this.barVerticesIndex, 
                   Mathf.Clamp01 (this.previewScore));
    UpdateBarMesh (vertices, this.barVerticesIndex + 4,
                   Mathf.Clamp01 (this.score));
    mesh.vertices = vertices;
    mesh.Optimize();
    this.shouldUpdateMesh = false;
  }

  void Awake ()
  {
    Mesh mesh = this.GetComponent<MeshFilter>().mesh ;
    mesh.name = "SatisfactionBarMesh";
    this.shouldUpdateMesh = true;
    // The sprite UVs must be loaded before InitializeMesh reads them by name.
    InitializeSpriteMeshData();
    this.score = 0.0f;
    this.previewScore = 0.0f;
    this.targetScore = 0.0f;
    InitializeMesh();
    this.visibleTimer = 0.0f;
  }

  // Use this for initialization
  void Start ()
  {}

  // Update is called once per frame
  void Update ()
  {
    if (PreviewScore < targetScore)
    {
      // Preview grows by barVelocity / barLength of the bar per unit of DeltaTime. With velocity
      // 0.5 and length 1, a full bar takes 2 units. Reaching the target snaps preview to it and
      // starts the visible timer.
      var delta = this.barVelocity / this.barLength;
      PreviewScore += delta * RestaurantManager.DeltaTime;
      if (PreviewScore >= targetScore)
      {
        PreviewScore = targetScore;
        this.visibleTimer = this.visibleTime;
      }
    }
    // Once the timer runs out, score is committed to the target, which moves the second bar.
    if (0.0f < this.visibleTimer) {
      this.visibleTimer -= RestaurantManager.DeltaTime;
      if (this.visibleTimer <= 0.0f) {
        this.Score = targetScore;
      }
    }

    // While the renderer is hidden, mesh updates wait and pending changes stay flagged.
    if (this.renderer.enabled) {
      UpdateMesh();
    }
  }

  void LateUpdate() {
    // Copies the main camera's rotation, places the bar positionY above its parent, then shifts it
    // one unit toward the camera in world space.
    this.transform.rotation =
        Camera.main.transform.rotation;
    this.transform.localPosition = positionY * Vector3.up;
    this.transform.Translate (
        -1f * Camera.main.transform.forward, Space.World);
  }
}
