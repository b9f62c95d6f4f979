using System.Collections.Generic;

namespace MapSystem
{
	/// <summary>
	/// Catalogue of the pieces the map may show: the records by ID, and their FurnitureData made on
	/// first ask (which starts loading their textures or models).
	/// </summary>
	public class FurnitureDictionary
	{
		readonly TextureDictionary textureDictionary;
		readonly TextureDictionary floorTextureDictionary;
		readonly TextureDictionary wallTextureDictionary;
		readonly ResourceDictionary modelDictionary;
		readonly Dictionary<int, FurnitureInfo> infos = new Dictionary<int, FurnitureInfo>();
		readonly Dictionary<int, FurnitureData> datas = new Dictionary<int, FurnitureData>();

		public FurnitureDictionary(
			TextureDictionary textureDictionary,
			TextureDictionary floorTextureDictionary,
			TextureDictionary wallTextureDictionary,
			ResourceDictionary modelDictionary)
		{
			this.textureDictionary = textureDictionary;
			this.floorTextureDictionary = floorTextureDictionary;
			this.wallTextureDictionary = wallTextureDictionary;
			this.modelDictionary = modelDictionary;
		}

		/// <summary>
		/// null for an unknown ID.
		/// </summary>
		public FurnitureData this[int furnitureID]
		{
			get{
				FurnitureData data;
				if(datas.TryGetValue(furnitureID, out data)){
					return data;
				}
				var info = GetFurnitureData(furnitureID);
				if(info == null){
					return null;
				}
				data = new FurnitureData(info, textureDictionary, floorTextureDictionary, wallTextureDictionary, modelDictionary);
				datas.Add(furnitureID, data);
				return data;
			}
		}

		public FurnitureInfo GetFurnitureData(int furnitureID)
		{
			FurnitureInfo info;
			return infos.TryGetValue(furnitureID, out info) ? info : null;
		}

		public FurnitureInfo FurnitureIDToIFurnitureData(int furnitureID)
		{
			return GetFurnitureData(furnitureID);
		}

		public void ClearFurnitureData()
		{
			infos.Clear();
			datas.Clear();
		}

		public void AddFurnitureInfo(Restaurant.FurnitureInfo furnitureInfo)
		{
			AddFurnitureData(furnitureInfo.id, new FurnitureInfo(furnitureInfo));
		}

		public void AddFurnitureData(int furnitureID, FurnitureInfo furnitureData)
		{
			infos[furnitureID] = furnitureData;
			datas.Remove(furnitureID);
		}

		public IEnumerable<int> FurnitureIDs
		{
			get{ return infos.Keys; }
		}

		/// <summary>
		/// Every texture and model asked for so far has loaded.
		/// </summary>
		public bool LoadFinished
		{
			get{
				// each one polls its own loads, so all are read
				var textures = textureDictionary.LoadFinished;
				var floors = floorTextureDictionary.LoadFinished;
				var walls = wallTextureDictionary.LoadFinished;
				var models = modelDictionary.LoadFinished;
				return textures && floors && walls && models;
			}
		}
	}
}
