/*
 * Builds and edits meshes made of separate quads that share an index layout. Creation allocates
 * the vertex, UV and triangle arrays. Position, UV and clip helpers then rewrite one quad's four
 * entries in place, using the vertex order given in the class comment. Callers edit copies of the
 * mesh arrays and assign them back.
 */
using UnityEngine;

/// <summary>
/// 四角形メッシュの生成と編集. 四角形 i の頂点は 4i から (左下, 右下, 左上, 右上) の順.
/// </summary>
public static class GraphicsUtility
{
	/// <summary>
	/// 四角形を count 個持つメッシュ (頂点はすべて原点)
	/// </summary>
	public static Mesh CreateQuadrangles(int count)
	{
		// Positions stay at the origin. Callers set them later, usually with SetQuadranglePos.
		Vector3[] pos = new Vector3[count * 4];
		Vector2[] uv = new Vector2[count * 4];
		int[] tri = new int[count * 6];
		for (int i = 0; i < count; i++) {
			SetQuadrangleUV(uv, i, Vector2.zero, Vector2.one);
			int v = i * 4;
			int t = i * 6;
			// The triangles are (0,2,1) and (2,3,1) in the order lower-left, lower-right,
			// upper-left, upper-right, which fixes the winding that back-face culling sees.
			tri[t + 0] = v + 0;
			tri[t + 1] = v + 2;
			tri[t + 2] = v + 1;
			tri[t + 3] = v + 2;
			tri[t + 4] = v + 3;
			tri[t + 5] = v + 1;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = pos;
		mesh.uv = uv;
		mesh.triangles = tri;
		return mesh;
	}

	/// <summary>
	/// x0～x1, y0～y1 の四角形 (UV は 0～1)
	/// </summary>
	public static Mesh CreateQuadrangle(float x0, float x1, float y0, float y1)
	{
		Mesh mesh = CreateQuadrangles(1);
		// Unity's vertices getter returns a copy, so the edited array has to be assigned back.
		Vector3[] pos = mesh.vertices;
		SetQuadranglePos(pos, 0, new Vector2(x0, y0), new Vector2(x1 - x0, y1 - y0));
		mesh.vertices = pos;
		// Bounds are recomputed because the quad no longer sits at the origin.
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// 一辺 1 で中心が原点
	/// </summary>
	public static Mesh CreateUnitQuadrangle()
	{
		return CreateQuadrangle(-0.5f, 0.5f, -0.5f, 0.5f);
	}

	/// <summary>
	/// 画面の縦横比に合わせ, 高さ 1 で幅を画面に合わせる
	/// </summary>
	public static Mesh CreateScreenWHFitUnitQuadrangle()
	{
		// At 1280x720 the aspect is about 1.778, so the quad spans X ±0.889 and Y ±0.5.
		float half_w = 0.5f * Aspect();
		return CreateQuadrangle(-half_w, half_w, -0.5f, 0.5f);
	}

	/// <summary>
	/// 幅 1 で高さを画面の縦横比に合わせる
	/// </summary>
	public static Mesh CreateScreenWFitUnitQuadrangle()
	{
		// At 1280x720 the quad spans X ±0.5 and Y ±0.281.
		float half_h = 0.5f / Aspect();
		return CreateQuadrangle(-0.5f, 0.5f, -half_h, half_h);
	}

	private static float Aspect()
	{
		// A zero screen height falls back to a square aspect, which avoids dividing by zero.
		return (Screen.height > 0) ? (float)Screen.width / (float)Screen.height : 1.0f;
	}

	public static void SetQuadranglePos(Vector3[] pos, int index, Vector2 origin, Vector2 size)
	{
		int v = index * 4;
		pos[v + 0] = new Vector3(origin.x, origin.y, 0f);
		pos[v + 1] = new Vector3(origin.x + size.x, origin.y, 0f);
		pos[v + 2] = new Vector3(origin.x, origin.y + size.y, 0f);
		pos[v + 3] = new Vector3(origin.x + size.x, origin.y + size.y, 0f);
	}

	public static void SetQuadrangleUV(Vector2[] uv, int index, Vector2 origin, Vector2 size)
	{
		int v = index * 4;
		uv[v + 0] = new Vector2(origin.x, origin.y);
		uv[v + 1] = new Vector2(origin.x + size.x, origin.y);
		uv[v + 2] = new Vector2(origin.x, origin.y + size.y);
		uv[v + 3] = new Vector2(origin.x + size.x, origin.y + size.y);
	}

	/// <summary>
	/// 四角形 index を clip の内側に切り詰め, UV も同じ割合で詰める. 外に出ていれば大きさ 0 にする
	/// </summary>
	public static void ClipQuadrangle(int index, Vector3[] pos, Vector2[] uv, Rect clip)
	{
		// Only corners 0 and 3 are read, so the quad is taken to be axis-aligned with corner 0 at
		// the minimum.
		int v = index * 4;
		Vector3 p0 = pos[v + 0];
		Vector3 p3 = pos[v + 3];
		Vector2 uv0 = uv[v + 0];
		Vector2 uv3 = uv[v + 3];

		float w = p3.x - p0.x;
		float h = p3.y - p0.y;
		// Example: the quad has X 0..10 and U 0..1, and the clip is X 2..20. Then x0 is 2 and x1
		// is 10, so U becomes 0.2..1. For a quad at X 30..40, both ends clamp to 20 and the width
		// becomes 0.
		float x0 = Mathf.Clamp(p0.x, clip.xMin, clip.xMax);
		float x1 = Mathf.Clamp(p3.x, clip.xMin, clip.xMax);
		float y0 = Mathf.Clamp(p0.y, clip.yMin, clip.yMax);
		float y1 = Mathf.Clamp(p3.y, clip.yMin, clip.yMax);

		float u0 = uv0.x, u1 = uv3.x, t0 = uv0.y, t1 = uv3.y;
		// A zero-width or zero-height quad keeps its original UVs on that axis, which avoids
		// dividing by zero.
		if (w != 0f) {
			u0 = uv0.x + (uv3.x - uv0.x) * (x0 - p0.x) / w;
			u1 = uv0.x + (uv3.x - uv0.x) * (x1 - p0.x) / w;
		}
		if (h != 0f) {
			t0 = uv0.y + (uv3.y - uv0.y) * (y0 - p0.y) / h;
			t1 = uv0.y + (uv3.y - uv0.y) * (y1 - p0.y) / h;
		}
		SetQuadranglePos(pos, index, new Vector2(x0, y0), new Vector2(x1 - x0, y1 - y0));
		for (int i = 0; i < 4; i++) {
			// SetQuadranglePos writes z as 0, so the original depth of corner 0 is put back on all
			// four vertices.
			pos[v + i].z = p0.z;
		}
		SetQuadrangleUV(uv, index, new Vector2(u0, t0), new Vector2(u1 - u0, t1 - t0));
	}
}
