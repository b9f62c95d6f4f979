/*
 * Reads a text asset of key=value lines into four scale and offset entries for the far, middle,
 * near and nearest positions. Load must run before posInfo entries are read, and Term drops the
 * array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class L2dModelConf
{
	public class PosInfo
	{
		public float scale;
		public float ofsX;
		public float ofsY;
	}
	/// <summary>
	/// Slots stay null until Load fills them.
	/// </summary>
	public PosInfo[] posInfo = new PosInfo[4];
	
	public L2dModelConf()
	{
	}
	
	/// <summary>
	/// アセット読み込み処理
	/// </summary> 
	public void Load( TextAsset conf )
	{
		Dictionary<string, float> map = new Dictionary<string, float>();
		string text = conf.text;
		foreach (string line in text.Split('\n'))
		{
			// '='を含まなかったら続行
			if (line.IndexOf('=') == -1) continue;
			
			string[] key_value = line.Split('=');
			
			float value = 0;
			// A value that fails to parse is logged and stored as 0, and a later duplicate key
			// overwrites an earlier one.
			if ( !float.TryParse(key_value[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value) ){
				DebugUtil.LogError("Parse failed: " + key_value[1]);
			}
			map[key_value[0]] = value;
		}
		for( int i = 0; i < posInfo.Length; i++ ){
            posInfo[i] = new PosInfo();
		}
		// All twelve keys must be present, or the indexer throws KeyNotFoundException.
		posInfo[0].scale = map["farScale"];
		posInfo[0].ofsX = map["farOfsX"];
		posInfo[0].ofsY = map["farOfsY"];
		
		posInfo[1].scale = map["middleScale"];
		posInfo[1].ofsX = map["middleOfsX"];
		posInfo[1].ofsY = map["middleOfsY"];
		
		posInfo[2].scale = map["nearScale"];
		posInfo[2].ofsX = map["nearOfsX"];
		posInfo[2].ofsY = map["nearOfsY"];
		
		posInfo[3].scale = map["nearestScale"];
		posInfo[3].ofsX = map["nearestOfsX"];
		posInfo[3].ofsY = map["nearestOfsY"];
		
		map = null;
	}
	
	/// <summary>
	/// アセットを開放する
	/// </summary>
	public void Term()
	{
		posInfo = null;
	}
}
