/*
 * Appends the geometry for one item sprite to caller-owned vertex, UV and triangle lists, so many
 * items can be batched into one mesh. Both public entry points forward to the private Create.
 * Standing items get a folded top triangle, while wall decorations leave it out and may mirror U.
 * The mesh height comes from the texture's size in 16-pixel units.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MapSystem
{
	public class ItemMeshCreator
	{
		static readonly float unitHeight = 1.0f / Mathf.Sqrt(6.0f);
		/// <summary>
		/// Triangles over local vertices 0-5: a floor triangle, then two triangles forming the
		/// upright face, then a top triangle using vertex 5, which is dropped when not folding.
		/// </summary>
		static readonly int[] indices = { 0, 1, 2, 1, 3, 4, 1, 4, 2, 4, 3, 5 };

		readonly TextureDictionary textureDictionary;

		public ItemMeshCreator(TextureDictionary textureDictionary)
		{
			this.textureDictionary = textureDictionary;
		}

		public void Create(ResourceDictionary.Resource textureData,
			float x, float y, float z,
			List<Vector3> vertices,
			List<Vector2> uv,
			List<int> triangles)
		{
			Create(textureData, x, y, z, vertices, uv, triangles, false, true);
		}

		public void CreateWallDecoration(ResourceDictionary.Resource textureData,
			float x, float y, float z,
			List<Vector3> vertices,
			List<Vector2> uv,
			List<int> triangles,
			bool invertU)
		{
			Create(textureData, x, y, z, vertices, uv, triangles, invertU, false);
		}

		void Create(ResourceDictionary.Resource textureData,
			float x, float y, float z,
			List<Vector3> vertices,
			List<Vector2> uv,
			List<int> triangles,
			bool invertU,
			bool foldUpper)
		{
			Rect textureRect = textureDictionary.GetRect(textureData);

			Texture2D originalTexture = textureData.Asset as Texture2D;
			if (originalTexture == null)
			{
				DebugUtility.LogError("ItemMeshCreator::Create, originalTexture is null!");
				return;
			}

			int indicesLength = foldUpper ? indices.Length : indices.Length - 3;
			// Taken before any vertex is added so the indices point at this item's vertices; the
			// null-texture return above leaves all three lists untouched.
			int verticesOffset = vertices.Count;
			for (int i = 0; i < indicesLength; ++i)
			{
				triangles.Add(verticesOffset + indices[i]);
			}

			if (Debug.isDebugBuild && originalTexture.height % 16 != 0)
			{
				DebugUtility.LogError("originalTexture.height % minTextureUnit != 0");
			}
			int textureWidth = originalTexture.width / 16;
			int textureHeight = originalTexture.height / 16;
			int textureProtrusion = textureWidth / 4;
			// Example: a 64x128 texture gives width 4, height 8 and protrusion 1, so unitV is
			// about 0.408 and meshUpper is 6 units (about 2.45) when folded or 7 units (about
			// 2.86) when not.
			float unitV = unitHeight / textureProtrusion;
			float meshUpper = unitV * (textureHeight - textureProtrusion * (foldUpper ? 2 : 1));

			vertices.Add(new Vector3(x + 1, y, z + 1));
			vertices.Add(new Vector3(x + 1, y, z));
			vertices.Add(new Vector3(x, y, z + 1));
			vertices.Add(new Vector3(x + 1, y + meshUpper, z));
			vertices.Add(new Vector3(x, y + meshUpper, z + 1));

			if (foldUpper)
			{
				vertices.Add(new Vector3(x, y + meshUpper, z));
			}

			float textureProtrusionV = textureRect.height * textureProtrusion / textureHeight;

			float uvBackU = invertU ? textureRect.xMax : textureRect.xMin;
			float uvFrontU = invertU ? textureRect.xMin : textureRect.xMax;
			float uvCenter = Mathf.Lerp(textureRect.xMin, textureRect.xMax, 0.5f);
			float uvBackL = textureRect.yMin;
			float uvFrontL = textureRect.yMin + textureProtrusionV;
			float uvFrontUpper = textureRect.yMax - textureProtrusionV;
			float uvBackUpper = textureRect.yMax;
			// Adds one UV per vertex in the same order, 6 when folded and 5 otherwise, which keeps
			// uv aligned with vertices.
			uv.Add(new Vector2(uvCenter, uvBackL));
			uv.Add(new Vector2(uvBackU, uvFrontL));
			uv.Add(new Vector2(uvFrontU, uvFrontL));

			if (foldUpper)
			{
				uv.Add(new Vector2(uvBackU, uvFrontUpper));
				uv.Add(new Vector2(uvFrontU, uvFrontUpper));
				uv.Add(new Vector2(uvCenter, uvBackUpper));
			}
			else
			{
				uv.Add(new Vector2(uvBackU, uvBackUpper));
				uv.Add(new Vector2(uvFrontU, uvBackUpper));
			}
		}
	}
}
