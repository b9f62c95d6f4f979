/*
 * Writes quest-start data to a BinaryWriter and reads it back from a BinaryReader, and also holds
 * two Unity helpers for placing UI objects. Each Serialize method first writes a bool that is true
 * when the object is null, then writes its fields in a fixed order. The matching Deserialize
 * method reads the same flag and fields in the same order, so each pair must always be changed
 * together. Arrays are stored as an Int32 count followed by their elements; a null or empty array
 * is written as a count of 0. Quest data nests stage data, boss data and clear conditions, and
 * stage and boss data nest taste data. dataVer is passed down every call, but no method here reads
 * it.
 */
using System.IO;
using IxtaVel;
using UnityEngine;

namespace Stage
{
	public class Util 
	{
		//------------------------------------
		//  @brief Serialize
		//------------------------------------
		public static void SerializeTasteData( BinaryWriter bw, int dataVer, StageTasteData tasteData )
		{
			// True means null; DeserializeTaste then returns null and reads nothing more for this
			// entry.
			bw.Write( tasteData == null );

			if( tasteData != null )
			{
				bw.Write( tasteData.taste_param );
				bw.Write( tasteData.recipe_id );
				// A null array and an empty array both come out as a count of 0, so a reader
				// cannot tell them apart.
				if( tasteData.element_flgs != null && tasteData.element_flgs.Length > 0 )
				{
					// The count is written as an Int32 because DeserializeTaste reads it with
					// ReadInt32.
					bw.Write( tasteData.element_flgs.Length );
					foreach( uint value in tasteData.element_flgs )
					{
						bw.Write( value );
					}
				}
				else
				{
					// The literal 0 is an int, so this writes four bytes, which matches the
					// ReadInt32 on the reading side.
					bw.Write( 0 );
				}
			}
		}	

		// -----------------------------------
		// デシリアライズ
		// -----------------------------------
		public static StageTasteData DeserializeTaste (BinaryReader br, int dataVer)
		{
			bool is_null = br.ReadBoolean();
			if( is_null )
			{
				return null;
			}

			StageTasteData tasteData = new StageTasteData();

			// These fields are read in the same order SerializeTasteData writes them: taste_param,
			// recipe_id, then the element count.
			tasteData.taste_param		= br.ReadUInt32();
			tasteData.recipe_id			= br.ReadUInt32();
			int element_cnt = br.ReadInt32();
			// A count of zero or less allocates no array, so element_flgs keeps whatever value the
			// constructor gave it.
			if( element_cnt > 0 )
			{
				tasteData.element_flgs = new uint[ element_cnt ];
				for( int cnt=0; cnt<element_cnt; cnt++ )
				{
					tasteData.element_flgs[cnt] = br.ReadUInt32();
				}
			}

			return tasteData;
		}	

		//------------------------------------
		//  @brief Serialize
		//------------------------------------
		public static void SerializeBossData( BinaryWriter bw, int dataVer, StageBossData bossData )
		{
			bw.Write( bossData == null );

			if( bossData != null )
			{
				bw.Write( bossData.boss_id );
				// genre_rate follows the same count-then-values layout as element_flgs, with null
				// or empty written as 0.
				if( bossData.genre_rate != null && bossData.genre_rate.Length > 0 )
				{
					bw.Write( bossData.genre_rate.Length );
					foreach( uint value in bossData.genre_rate )
					{
						bw.Write( value );
					}
				}
				else
				{
					bw.Write( 0 );
				}
				bw.Write( bossData.satisfy_max );
				bw.Write( bossData.satisfy_low );
				bw.Write( bossData.satisfy_hight );
				bw.Write( bossData.eat_count );
				// Each entry goes through SerializeTasteData with its own null flag, so a null
				// entry inside the array is kept as null when read back.
				if( bossData.taste_data != null && bossData.taste_data.Length > 0 )
				{
					bw.Write( bossData.taste_data.Length );
					foreach( StageTasteData tasteData in bossData.taste_data )
					{
						Util.SerializeTasteData( bw, dataVer, tasteData );
					}
				}
				else
				{
					bw.Write( 0 );
				}
				bw.Write( bossData.boredom_rate );
				bw.Write( bossData.idol_id );
				// The enum is stored as its Int32 value, and DeserializeBossData casts it back, so
				// renumbering NPC_SEX would change what stored data means.
				bw.Write( (int)bossData.sex );
				bw.Write( bossData.hair_id );
				bw.Write( bossData.face_id );
				bw.Write( bossData.body_id );
				bw.Write( bossData.message_id );
			}
		}	

		// -----------------------------------
		// デシリアライズ
		// -----------------------------------
		public static StageBossData DeserializeBossData (BinaryReader br, int dataVer)
		{
			bool is_null = br.ReadBoolean();
			if( is_null )
			{
				return null;
			}

			// The constructor already fills taste_data with four default entries. If the stored
			// count is 0, those four defaults stay, so a boss written with null taste_data reads
			// back with four default entries instead of null.
			StageBossData bossData = new StageBossData();

			bossData.boss_id			= br.ReadUInt32();
			int genre_rate_cont = br.ReadInt32();
			if( genre_rate_cont > 0 )
			{
				bossData.genre_rate = new uint[ genre_rate_cont ];
				for( int g_cnt=0; g_cnt<genre_rate_cont; g_cnt++ )
				{
					bossData.genre_rate[g_cnt] = br.ReadUInt32();
				}
			}
			bossData.satisfy_max		= br.ReadUInt32();
			bossData.satisfy_low		= br.ReadUInt32();
			bossData.satisfy_hight		= br.ReadUInt32();
			bossData.eat_count			= br.ReadUInt32();
			// The taste count is read only after eat_count, matching the position the writer gives
			// it.
			int taste_cnt = br.ReadInt32();
			if( taste_cnt > 0 )
			{
				bossData.taste_data = new StageTasteData[ taste_cnt ];
				for( int t_cnt=0; t_cnt<taste_cnt; t_cnt++ )
				{
					// Any entry may come back null if its flag was set when it was written.
					bossData.taste_data[t_cnt] = Util.DeserializeTaste( br, dataVer  );
				}
			}
			bossData.boredom_rate		= br.ReadUInt32();
			bossData.idol_id			= br.ReadUInt32();
			// The enum is read back as an Int32 and cast to NPC_SEX.
			bossData.sex				= (NPC_SEX)br.ReadInt32();
			bossData.hair_id			= br.ReadUInt32();
			bossData.face_id			= br.ReadUInt32();
			bossData.body_id			= br.ReadUInt32();
			bossData.message_id			= br.ReadUInt32();

			return bossData;
		}	

		//------------------------------------
		//  @brief Serialize
		//------------------------------------
		public static void SerializeClearCond( BinaryWriter bw, int dataVer, StageQuestClearCond clearCond )
		{
			bw.Write( clearCond == null );

			if( clearCond != null )
			{
				// Clear conditions have no arrays: one flag and five fixed fields, for 21 bytes in
				// all when not null.
				bw.Write( clearCond.validate_flg );
				bw.Write( (int)clearCond.condition );
				bw.Write( clearCond.param00 );
				bw.Write( clearCond.param01 );
				bw.Write( clearCond.param02 );
			}
		}	

		// -----------------------------------
		// デシリアライズ
		// -----------------------------------
		public static StageQuestClearCond DeserializeClearCond ( BinaryReader br, int dataVer)
		{
			bool is_null = br.ReadBoolean();
			if( is_null )
			{
				return null;
			}

			StageQuestClearCond clearCond = new StageQuestClearCond();

			clearCond.validate_flg = br.ReadUInt32();
			// The condition is stored as its Int32 enum value and cast back to
			// SRAGE_QUEST_CONDITION.
			clearCond.condition = (SRAGE_QUEST_CONDITION)br.ReadInt32();
			clearCond.param00 = br.ReadUInt32();
			clearCond.param01 = br.ReadUInt32();
			clearCond.param02 = br.ReadUInt32();

			return clearCond;
		}	

		//------------------------------------
		//  @brief Serialize
		//------------------------------------
		public static void SerializeStageData( BinaryWriter bw, int dataVer, StageData stageData	)
		{
			bw.Write( stageData == null	);

			if( stageData != null )
			{
				bw.Write( stageData.stage_id );
				bw.Write( (int)(stageData.genre) );
				bw.Write( stageData.level );
				// Stage genre_rate uses the same count-then-values layout as the boss version.
				if( stageData.genre_rate != null && stageData.genre_rate.Length > 0 )
				{
					bw.Write( stageData.genre_rate.Length );
					foreach( uint value in stageData.genre_rate )
					{
						bw.Write( value );
					}
				}
				else
				{
					bw.Write( 0 );
				}
				bw.Write( stageData.satisfy_max );
				bw.Write( stageData.satisfy_low );
				bw.Write( stageData.satisfy_hight );
				bw.Write( stageData.power_rate );
				bw.Write( stageData.power_start );
				bw.Write( stageData.power_num );
				bw.Write( stageData.npc_num );
				bw.Write( stageData.npc_rate );
				// boss_info_num is written as a field of its own, apart from the array length that
				// follows. The two are stored separately and never compared.
				bw.Write( stageData.boss_info_num );
				if( stageData.boss_info != null && stageData.boss_info.Length > 0 )
				{
					bw.Write( stageData.boss_info.Length );
					foreach( StageBossAppearInfo bossInfo in stageData.boss_info )
					{
						// Appear entries are written inline as two values each, with no null flag
						// per entry. The reader creates a new StageBossAppearInfo for every
						// counted entry.
						bw.Write( bossInfo.boss_id );
						bw.Write( bossInfo.appear_cnt );
					}
				}
				else
				{
					bw.Write( 0 );
				}

				bw.Write( stageData.npc_male_rate );
				bw.Write( stageData.npc_data_num );
				if( stageData.npc_data != null && stageData.npc_data.Length > 0 )
				{
					bw.Write( stageData.npc_data.Length );
					foreach( StageNPCData npcData in stageData.npc_data )
					{
						// Each NPC entry is written inline as four values: the sex enum as an
						// Int32, then the hair, face and body IDs.
						bw.Write( (int)(npcData.sex) );
						bw.Write( npcData.hair_id );
						bw.Write( npcData.face_id );
						bw.Write( npcData.body_id );
					}
				}
				else
				{
					bw.Write( 0 );
				}
				// Taste data comes right after the NPC entries, with no separate num field before
				// it.
				if( stageData.taste_data != null && stageData.taste_data.Length > 0 )
				{
					bw.Write( stageData.taste_data.Length );
					foreach( StageTasteData tasteData in stageData.taste_data )
					{
						Util.SerializeTasteData( bw, dataVer, tasteData );
					}
				}
				else
				{
					bw.Write( 0 );
				}
				// These three IDs close the stage record, so the next reader position starts right
				// after flame_id.
				bw.Write( stageData.icon_id);
				bw.Write( stageData.wall_id);
				bw.Write( stageData.flame_id);
			}
		}

		// -----------------------------------
		// デシリアライズ
		// -----------------------------------
		public static StageData DeserializeStageData (BinaryReader br, int dataVer)
		{
			bool is_null = br.ReadBoolean();
			if( is_null )
			{
				return null;
			}

			// Arrays whose stored count is 0 keep whatever value the StageData constructor gives
			// them.
			StageData stageData = new StageData();

			stageData.stage_id				= br.ReadUInt32();
			stageData.genre					= (STAGE_GENRE)br.ReadInt32();
			stageData.level					= br.ReadUInt32();
			int genre_rate_cont = br.ReadInt32();
			if( genre_rate_cont > 0 )
			{
				stageData.genre_rate = new uint[ genre_rate_cont ];
				for( int g_cnt=0; g_cnt<genre_rate_cont; g_cnt++ )
				{
					stageData.genre_rate[g_cnt] = br.ReadUInt32();
				}
			}
			stageData.satisfy_max			= br.ReadUInt32();
			stageData.satisfy_low			= br.ReadUInt32();
			stageData.satisfy_hight			= br.ReadUInt32();
			stageData.power_rate			= br.ReadUInt32();
			stageData.power_start			= br.ReadUInt32();
			stageData.power_num				= br.ReadUInt32();
			stageData.npc_num				= br.ReadUInt32();
			stageData.npc_rate				= br.ReadUInt32();
			stageData.boss_info_num			= br.ReadUInt32();
			// This length is read after boss_info_num, in the same order the writer uses.
			int boss_info_cont = br.ReadInt32();
			if( boss_info_cont > 0 )
			{
				stageData.boss_info = new StageBossAppearInfo[ boss_info_cont ];
				for( int b_cnt=0; b_cnt<boss_info_cont; b_cnt++ )
				{
					stageData.boss_info[b_cnt] = new StageBossAppearInfo();
					stageData.boss_info[b_cnt].boss_id = br.ReadUInt32();				// ボスID
					stageData.boss_info[b_cnt].appear_cnt = br.ReadUInt32();				// 出現回数
				}
			}
			stageData.npc_male_rate			= br.ReadUInt32();
			stageData.npc_data_num			= br.ReadUInt32();
			int npc_data_cont = br.ReadInt32();
			if( npc_data_cont > 0 )
			{
				stageData.npc_data = new StageNPCData[ npc_data_cont ];
				for( int d_cnt=0; d_cnt<npc_data_cont; d_cnt++ )
				{
					stageData.npc_data[d_cnt] = new StageNPCData();
					stageData.npc_data[d_cnt].sex = (NPC_SEX)br.ReadInt32();							//<性別
					stageData.npc_data[d_cnt].hair_id = br.ReadUInt32();							//<髪の固有ID
					stageData.npc_data[d_cnt].face_id = br.ReadUInt32();							//<顔の固有ID
					stageData.npc_data[d_cnt].body_id = br.ReadUInt32();							//<体の固有ID
				}
			}
			// The taste count follows the NPC entries directly, as it does in SerializeStageData.
			int taste_cnt = br.ReadInt32();
			if( taste_cnt > 0 )
			{
				stageData.taste_data = new StageTasteData[ taste_cnt ];
				for( int t_cnt=0; t_cnt<taste_cnt; t_cnt++ )
				{
					stageData.taste_data[t_cnt] = Util.DeserializeTaste( br, dataVer  );
				}
			}
			stageData.icon_id	= br.ReadUInt32();
			stageData.wall_id	= br.ReadUInt32();
			stageData.flame_id	= br.ReadUInt32();
			return stageData;
		}	

		//------------------------------------
		//  @brief Serialize
		//------------------------------------
		public static void SerializeQuestData( BinaryWriter bw, int dataVer, IxtaVel.ResNotifyStageQuestStart questData	)
		{
			bw.Write( questData == null	);

			if( questData != null )
			{
				// The stage is written first, with its own null flag, so its bytes come before
				// boss_nums in the stream.
				Util.SerializeStageData( bw, dataVer, questData.stage );
				// boss_nums and cond_nums are stored as fields of their own, apart from the array
				// lengths written after them.
				bw.Write( questData.boss_nums );
				if( questData.boss_data != null && questData.boss_data.Length > 0 )
				{
					bw.Write( questData.boss_data.Length );
					foreach( StageBossData bossData in questData.boss_data )
					{
						// Each boss carries its own null flag, so null entries in boss_data are
						// kept as null.
						Util.SerializeBossData( bw, dataVer, bossData );
					}
				}
				else
				{
					bw.Write( 0 );
				}
				bw.Write( questData.cond_nums );
				if( questData.cond_data != null && questData.cond_data.Length > 0 )
				{
					bw.Write( questData.cond_data.Length );
					foreach( StageQuestClearCond clearCond in questData.cond_data )
					{
						Util.SerializeClearCond( bw, dataVer, clearCond );
					}
				}
				else
				{
					bw.Write( 0 );
				}
			}
		}

		// -----------------------------------
		// デシリアライズ
		// -----------------------------------
		public static ResNotifyStageQuestStart DeserializeQuestData (BinaryReader br, int dataVer)
		{
			bool is_null = br.ReadBoolean();
			if( is_null )
			{
				return null;
			}

			ResNotifyStageQuestStart questData = new ResNotifyStageQuestStart();

			// The whole stage record must be read first so the stream is at boss_nums; a null
			// stage takes up just its one flag byte.
			questData.stage		= Util.DeserializeStageData( br, dataVer );
			questData.boss_nums	= br.ReadUInt32();
			int boss_cont = br.ReadInt32();
			if( boss_cont > 0 )
			{
				questData.boss_data = new StageBossData[ boss_cont ];
				for( int b_cnt=0; b_cnt<boss_cont; b_cnt++ )
				{
					questData.boss_data[b_cnt] = Util.DeserializeBossData( br, dataVer );
				}
			}
			// cond_nums comes after every boss record, so bosses that fail to read leave this
			// value misaligned.
			questData.cond_nums = br.ReadUInt32();
			int cond_cont = br.ReadInt32();
			if( cond_cont > 0 )
			{
				questData.cond_data = new StageQuestClearCond[ cond_cont ];
				for( int c_cnt=0; c_cnt<cond_cont; c_cnt++ )
				{
					questData.cond_data[c_cnt] = Util.DeserializeClearCond( br, dataVer );
				}
			}

			return questData;
		}	

		//------------------------------------
		//  @brief Serialize
		//------------------------------------
		public static void SerializeReservedRetryData( BinaryWriter bw, int dataVer, IxtaVel.ResReserveStageQuestStart reservedRetryData )
		{
			// The retry reservation is five fixed fields after the null flag, with no arrays.
			bw.Write( reservedRetryData == null	);

			if( reservedRetryData != null )
			{
				bw.Write( reservedRetryData.item_id );		
				bw.Write( reservedRetryData.item_init );		
				bw.Write( reservedRetryData.item_result );	
				bw.Write( reservedRetryData.jewel_init  );	
				bw.Write( reservedRetryData.jewel_result  );	
			}
		}

		// -----------------------------------
		// デシリアライズ
		// -----------------------------------
		public static ResReserveStageQuestStart DeserializeReservedRetryData (BinaryReader br, int dataVer)
		{
			bool is_null = br.ReadBoolean();
			if( is_null )
			{
				return null;
			}

			ResReserveStageQuestStart reservedRetryData = new ResReserveStageQuestStart();

			// The read order has to match the writer: item_id, item_init, item_result, jewel_init,
			// jewel_result.
			reservedRetryData.item_id       = br.ReadUInt32();
			reservedRetryData.item_init     = br.ReadUInt32(); 
			reservedRetryData.item_result   = br.ReadUInt32();
			reservedRetryData.jewel_init    = br.ReadUInt32(); 
			reservedRetryData.jewel_result  = br.ReadUInt32();

			return reservedRetryData;
		}	

		/// <summary>
		/// Setting transform.parent keeps the child's world placement. The three resets after it
		/// put the child at the parent's origin with the parent's rotation and scale.
		/// </summary>
		public static void AttachGameObject( Transform parent, GameObject child )
        {
            child.transform.parent = parent;
            child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
        }


		public static Animation CreateTelop( ChallengeTelop.LABEL label )
		{
			// GameObject.Find looks only among active objects with this exact name. If none is
			// found, no prefab is loaded and the method returns null.
			GameObject go_center = GameObject.Find("Center");
			if (go_center != null) 
			{
				string name = "UI/Prefabs/ChallengeTelop";
				// The path is relative to a Resources folder, and the loaded prefab is
				// instantiated as a new GameObject.
				GameObject go = (GameObject)MonoBehaviour.Instantiate( Resources.Load( name ));
				// AttachGameObject zeroes the local position, so the depth offset has to be
				// applied after it.
				Util.AttachGameObject( go_center.transform, go );
				float depth = 2.5f;
				// The telop sits at the Center origin, moved only along z by 2.5.
				go.transform.localPosition = new Vector3( 0.0f, 0.0f, depth );
				ChallengeTelop telop = go.GetComponent< ChallengeTelop >();
				// The Animation returned by ChallengeTelop.Play for the given label is handed
				// straight back to the caller.
				return telop.Play( label );
			}
			return null;
		}
	}
}
