/*
 * Builds a flat quad mesh at runtime that marks grid cells, either on the floor or standing on a
 * wall, and pulses its transparency every frame. The static factories create a GameObject, add
 * this component (Awake sets up its renderer, mesh and its own material), then fill the mesh from
 * furniture rectangle data. Callers then set Placeable to tint it, Visibility to show or hide it,
 * and UpdateWallRotation after moving a wall marker.
 */
using UnityEngine;

public class GridMarker : MonoBehaviour {
	public GridMarker() {
	}

	private const float blinkTime = 1f;
	private const float blinkMin = 0.5f;
	private const float blinkMax = 1f;
	/// <summary>
	/// Pulse phase kept in 0..1; advancing by deltaTime / blinkTime gives one full pulse per
	/// blinkTime seconds.
	/// </summary>
	private float blinkTimer;

	private Color placeableColor;
	private Color unplaceableColor;

	/// <summary>
	/// Set by CreateWallMesh; UpdateWallRotation adds it to the local position when it turns the
	/// marker.
	/// </summary>
	private Vector3 wallRotationOffset;

	// Initialization.
	void  Awake () {
		MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
		mr.castShadows = false;
		mr.receiveShadows = false;
		gameObject.AddComponent<MeshFilter>();
		Mesh m = GetComponent<MeshFilter>().mesh;
		m.name = "GridMarkerMesh";
		
		Shader s = Shader.Find("Custom/GridMarker");
		Material mt = new Material(s);
		// Queue 2004 draws just after the default geometry queue (2000).
		mt.renderQueue = 2004;
		renderer.sharedMaterial = mt;
		
		placeableColor = Color.green;
		unplaceableColor = Color.red;
	}
	
	void Start () {
		blinkTimer = 0.0f;
	}
	
	/// <summary>
	/// Maps 0..1 to 0..1 and back: t=0 gives (cos(-π)+1)/2 = 0, t=0.5 gives 1, t=1 gives 0 again.
	/// </summary>
	static float blinkCurve(float t) {
		return (Mathf.Cos(Mathf.PI * (2.0f * t - 1.0f)) + 1.0f) / 2.0f; 
	}
	
	void Update () {
		blinkTimer += Time.deltaTime / blinkTime;
		// A loop rather than one subtraction, so a long frame still lands back inside 0..1.
		while(blinkTimer > 1f) {
			blinkTimer--;
		}
		
		// Only alpha is changed, so the tint set through Placeable is kept.
		Color col = renderer.sharedMaterial.color;
		col.a = Mathf.Lerp(blinkMin, blinkMax, blinkCurve(blinkTimer));
		renderer.sharedMaterial.color = col;
	}
	
	/// <summary>
	/// Awake made this material and mesh for this instance alone, so they are released here.
	/// </summary>
	void OnDestroy() {
		Destroy(renderer.sharedMaterial);
		
		MeshFilter mf = GetComponent<MeshFilter>();
		Destroy(mf.sharedMesh);
	}
	
	public Color PlaceableColor {
		get { return placeableColor; }
		set { placeableColor = value; }
	}
	
	public Color UnplaceableColor {
		get { return unplaceableColor; }
		set { unplaceableColor = value; }
	}
	
	public bool Placeable {
		// Replaces the whole colour, alpha included; the next Update restores the pulse.
		set { renderer.sharedMaterial.color = value?placeableColor:unplaceableColor; }
	}
	
	public bool Visibility {
		get { return renderer.enabled; }
		set { renderer.enabled = value; }
	}

	void CreateMesh(Vector3[] vertices) {
		// Two triangles over vertices 0-1-2 and 0-2-3 make one quad, so callers must pass exactly
		// four corners in order around it.
		int[] triangles = new int[] {0, 1, 2, 0, 2, 3};

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = new Vector2[vertices.Length];
		mesh.RecalculateBounds();
		mesh.Optimize();		
	}
		
	void CreateFloorMesh(int z0, int x0, int z1, int x1) {
		Vector3[] vertices = new Vector3[] {
			new Vector3 (x0, 0.0f, z1),
			new Vector3 (x1, 0.0f, z1),
			new Vector3 (x1, 0.0f, z0),
			new Vector3 (x0, 0.0f, z0)
		};
		
		CreateMesh(vertices);
	}

	void CreateWallMesh(int z, int x, int width) {
		
		float h = MapSystem.Map.WallHeight;

		int x0 = x;
		int x1 = x0 + width;
		
		Vector3[] vertices = new Vector3[] {
			new Vector3 (x1, h, 1),
			new Vector3 (x0, h, 1),
			new Vector3 (x0, 0, 1),
			new Vector3 (x1, 0, 1)
		};
		
		CreateMesh(vertices);
		
		// For example, z=2, x=3 and width=1 give x1=4 and an offset of (0,0,6).
		wallRotationOffset = (z + x1) * Vector3.forward;
	}

	public void UpdateWallRotation() {
		Vector3 pos = transform.localPosition;
		// Turns the quad 90° about Y when its local z exceeds x; otherwise it resets the rotation.
		if (pos.z > pos.x) {
			transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
			transform.localPosition = transform.localPosition + wallRotationOffset;
		} else {
			transform.localRotation = Quaternion.identity;
		}
	}

	private static GameObject CreateFloorMarker(int z0, int x0, int z1, int x1) {
		GameObject obj = new GameObject("GridMarker");
		GridMarker m = obj.AddComponent<GridMarker>();
		m.CreateFloorMesh(z0, x0, z1, x1);
		return obj;
	}

	public static GameObject CreateFloorMarker(MapSystem.FurnitureData furnitureData) {
		MapSystem.FurnitureRectangle.Rectangle r = furnitureData.GetRectangle(0);
		int x0 = r.MinX;
		int z0 = r.MinY;
		int x1 = r.MaxX;
		int z1 = r.MaxY;
		return CreateFloorMarker(x0, z0, x1, z1);
	}

	public static GameObject CreateFloorMarker() {
		// Unit-sized marker over one cell.
		return CreateFloorMarker(0, 0, 1, 1);
	}
	
	private static GameObject CreateWallMarker(int z, int x, int width) {
		GameObject obj = new GameObject("GridMarker");
		GridMarker m = obj.AddComponent<GridMarker>();
		m.CreateWallMesh(z, x, width);
		return obj;
	}

	public static GameObject CreateWallMarker(MapSystem.FurnitureData furnitureData) {
		MapSystem.FurnitureRectangle.Rectangle r0 = furnitureData.GetRectangle(0);
		MapSystem.FurnitureRectangle.Rectangle r1 = furnitureData.GetRectangle(1);
		int x = r1.x;
		int z = r0.y;
		int width = r0.h;
		return CreateWallMarker(x, z, width);
	}
	
	public static GameObject CreateWallMarker() {
		return CreateWallMarker(0, 0, 1);
	}
}
