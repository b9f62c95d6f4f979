using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// Texture cache (ResourceDictionary of Texture2D) whose loaded textures are packed into one
	/// atlas; GetRect gives a texture's place in it.
	/// </summary>
	public class TextureDictionary
	{
		const int padding = 2;
		const int maxAtlasSize = 2048;

		readonly ResourceDictionary resources;
		Texture2D packedTexture;
		readonly Dictionary<uint, Rect> rects = new Dictionary<uint, Rect>();
		bool dirty = true;

		public TextureDictionary(ResourceDictionary.ILoader loader)
		{
			resources = new ResourceDictionary(loader, typeof(Texture2D));
			resources.OnLoadRequest += () => dirty = true;
		}

		/// <summary>
		/// Raised after the atlas was packed again, so rectangles read before are stale.
		/// </summary>
		public event Action Changed;

		public ResourceDictionary.Resource this[uint crc]
		{
			get{ return resources[crc]; }
		}

		public bool LoadFinished
		{
			get{ return resources.LoadFinished; }
		}

		public Texture2D PackedTexture
		{
			get{ return packedTexture; }
		}

		/// <summary>
		/// Packs every loaded texture, when one was asked for since the last packing.
		/// </summary>
		public void PackTextures()
		{
			if(!dirty && packedTexture != null){
				return;
			}
			var loaded = resources.Resources.Where(resource => resource.Asset is Texture2D).ToArray();
			var textures = loaded.Select(resource => (Texture2D)resource.Asset).ToArray();
			if(packedTexture == null){
				packedTexture = new Texture2D(1, 1);
			}
			var packedRects = packedTexture.PackTextures(textures, padding, maxAtlasSize);
			rects.Clear();
			for(var i=0; i<loaded.Length && packedRects != null && i<packedRects.Length; ++i){
				rects[loaded[i].NameCRC] = packedRects[i];
			}
			dirty = false;
			if(Changed != null){
				Changed();
			}
		}

		/// <summary>
		/// Place of the texture in the atlas (UV); the whole atlas when it is not packed.
		/// </summary>
		public Rect GetRect(ResourceDictionary.Resource resource)
		{
			Rect rect;
			if(resource != null && rects.TryGetValue(resource.NameCRC, out rect)){
				return rect;
			}
			return new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		}
	}
}
