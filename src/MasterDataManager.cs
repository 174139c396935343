/*
 * Loads every master table into MasterData at startup, downloading only the tables whose server
 * version differs from the locally stored one or whose cache entry is missing. Init resets
 * MasterData and runs InitRoutine as an observable coroutine. InitRoutine compares the stored
 * versions from GetLocalMasterVersion with the server's last-modified times from
 * GetServerMasterVersion. It loads unchanged tables from their cache through LoadMasterData and
 * requests the rest in one GetMasterData call, which SetMasterData applies and caches. The server
 * versions are then saved for the next start, and a fixed item list and player level table are set
 * into MasterData. The MasterKey enum drives all of it: its names form cache keys, its integer
 * values key the stored versions, and each member needs matching code in four switches and in the
 * query flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

using WebAPI;
using Ionic.Zlib;

using MsgPack;
using UniRx;


/// <summary>
/// マスターデータ管理.
/// </summary>
public class MasterDataManager
{
	/// <summary>
	/// マスターキー.
	/// </summary>
	private enum MasterKey
	{
		/// <summary>
		/// Each member needs a case in GetServerMasterVersion, LoadMasterData and SetMasterData,
		/// plus a query flag in InitRoutine. Its name becomes the cache key suffix, so MstItem
		/// gives MasterCache_MstItem. Stored versions are keyed by the integer value, so inserting
		/// a member before others shifts the numbers that already stored versions map to.
		/// </summary>
		MstSettingParams,			//!< インゲーム.
		MstCardStatus,				//!< カード.
		MstCardInfo,				//!< カード.
		MstCardExpPattern,			//!< カード.
		MstCardMotion,				//!< カード.
		MstCardVoice,				//!< カード.
		MstSpecialSkill,			//!< カード.
		MstLeaderSkill,				//!< カード.
		MstCardSellPrice,			//!< カード.
		MstCardCollection,			//!< カード.
		MstCardLimitBreakRate,		//!< カード.
		MstCardLimitBreakCost,		//!< カード.
		MstBattleSettingParams,		//!< バトル.
		MstBattleBondsLevel,		//!< バトル.
		MstBattleRecoveryRank,		//!< バトル.
		MstBattleUnisonRank,		//!< バトル.
		MstCharaType,				//!< バトル.
		MstBattleCharaStrengthen,	//!< バトル.
	    MstItem,                    //!< アイテム
	    MstPlayerLevel,             //!< プレイヤーレベル
	    MstGrade,					//!< グレード
	    MstTips,                    //!< ロード画面ヒント
	}

	/// <summary>
	/// マスターキー値配列.
	/// </summary>
	private static MasterKey[] MasterKeyValues
	{
		// Enum.GetValues builds a new array on each access, ordered by underlying value, so
		// MstSettingParams comes first and MstTips last. Both the update check and the server
		// version map iterate in this order.
		get { return (MasterKey[])System.Enum.GetValues( typeof( MasterKey ) ); }
	}

	/// <summary>
	/// マスターバージョンデータキー.
	/// </summary>
	private static readonly string MasterVersionDataKey = "MasterVersion";
	
	/// <summary>
	/// マスターキャッシュデータキー.
	/// </summary>
	private static readonly string MasterCacheDataKey = "MasterCache_{0}";

	/// <summary>
	/// ボックスパッカ.
	/// </summary>
	private static BoxingPacker mBoxingPacker = new BoxingPacker();
	
	/// <summary>
	/// オブジェクトパッカ.
	/// </summary>
	private static ObjectPacker mObjectPacker = new ObjectPacker();

	/// <summary>
	/// MasterData is reset as soon as this is called, before anything subscribes. The returned
	/// observable runs InitRoutine as a coroutine on subscription and errors if the server version
	/// request or the download fails.
	/// </summary>
	public static IObservable<Unit> Init()
	{
		MasterData.Reset();
		return Observable.FromCoroutine( InitRoutine );
	}
	
	/// <summary>
	/// 初期化コルーチン.
	/// </summary>
	private static IEnumerator InitRoutine()
	{
		// GetServerMasterVersion defers its API call to subscription, so building this task sends
		// no request yet.
		LazyTask<Dictionary<MasterKey, long>> remote = new LazyTask<Dictionary<MasterKey, long>>( GetServerMasterVersion() );

		// GetLocalMasterVersion reads storage immediately when called; its observable only replays
		// that already built map.
		LazyTask<Dictionary<MasterKey, long>> local = new LazyTask<Dictionary<MasterKey, long>>( GetLocalMasterVersion() );
		System.Exception error = null;

		// The local versions are read before the server call. A local failure is only logged; a server
		// failure ends the initialization with its error, as the download below does.
		yield return local.Start();
		error = local.Exception;
		if( error != null ) Debug.LogError( "error => " + error );

		yield return remote.Start();
		error = remote.Exception;
		// Throwing here ends the coroutine before any table is loaded, so the stored versions and
		// caches stay as they were.
		if( error != null ) throw error;

		// サーバから取得したマスターデータを取得します. キャッシュされたマスターデータが無い場合は、サーバから取得します.
		MasterKey[] update_ary = MasterKeyValues
			.Where( key => 
			{
				// A key needs a download when it is missing locally, as on a first start with an
				// empty local map, or when its version differs, e.g. local 1000 against server
				// 1200. remote.Result holds every key, because GetServerMasterVersion maps all
				// enum values.
				if( !local.Result.ContainsKey( key ) || remote.Result[key] != local.Result[key] ) return true;

				// Versions match, so the table comes from its cache; a missing cache entry still
				// forces a download.
				byte[] data = DataStorage.Temp.Load( string.Format( MasterCacheDataKey, key ) );
				if( data == null ) return true;

				// キャッシュから読み込む.
				LoadMasterData( key, data );
				// The cache load runs inside the filter, so it happens while ToArray evaluates the
				// query, before any download. Keys loaded here are left out of update_ary.
				return false;
			} ).ToArray();

		// サーバーからマスターデータを取得します.
		if( 0 < update_ary.Length )
		{
			// One request fetches all stale tables. When nothing is stale, no request is made,
			// because every table already came from cache.
			WebAPI.Gen.GetMasterData api = new WebAPI.Gen.GetMasterData();

			// Each flag is true exactly when its key is in update_ary, and SetMasterData later
			// reads the same keys from the response.
			api.query_update = new WebAPI.Gen.GetMasterData.QueryUpdate();
			api.query_update.MstSettingParams = update_ary.Contains( MasterKey.MstSettingParams );
			api.query_update.MstCardStatus = update_ary.Contains( MasterKey.MstCardStatus );
			api.query_update.MstCardInfo = update_ary.Contains( MasterKey.MstCardInfo );
			api.query_update.MstCardExpPattern = update_ary.Contains( MasterKey.MstCardExpPattern );
			api.query_update.MstCardMotion = update_ary.Contains( MasterKey.MstCardMotion );
			api.query_update.MstCardVoice = update_ary.Contains( MasterKey.MstCardVoice );
			api.query_update.MstSpecialSkill = update_ary.Contains( MasterKey.MstSpecialSkill );
			api.query_update.MstLeaderSkill = update_ary.Contains( MasterKey.MstLeaderSkill );
			api.query_update.MstCardSellPrice = update_ary.Contains( MasterKey.MstCardSellPrice );
			api.query_update.MstCardCollection = update_ary.Contains( MasterKey.MstCardCollection );
			api.query_update.MstCardLimitBreakRate = update_ary.Contains( MasterKey.MstCardLimitBreakRate );
			api.query_update.MstCardLimitBreakCost = update_ary.Contains( MasterKey.MstCardLimitBreakCost );
			api.query_update.MstBattleSettingParams = update_ary.Contains( MasterKey.MstBattleSettingParams );
			api.query_update.MstBattleBondsLevel = update_ary.Contains( MasterKey.MstBattleBondsLevel );
			api.query_update.MstBattleRecoveryRank = update_ary.Contains( MasterKey.MstBattleRecoveryRank );
			api.query_update.MstBattleUnisonRank = update_ary.Contains( MasterKey.MstBattleUnisonRank );
			api.query_update.MstCharaType = update_ary.Contains( MasterKey.MstCharaType );
			api.query_update.MstBattleCharaStrengthen = update_ary.Contains( MasterKey.MstBattleCharaStrengthen );
		    api.query_update.MstItem = update_ary.Contains( MasterKey.MstItem );
		    api.query_update.MstPlayerLevel = update_ary.Contains( MasterKey.MstPlayerLevel );
			api.query_update.MstGrade = update_ary.Contains( MasterKey.MstGrade );
			api.query_update.MstTips = update_ary.Contains( MasterKey.MstTips );
			// Call starts the request; the yield below waits for its response through the
			// IAsyncTask interface.
			api.Call();
			// 取得完了を待つ、エラーはここで投げる.
			yield return ( (IAsyncTask<WebAPI.Gen.GetMasterData.GetMasterDataResponse>)api ).ToObservable().ToYieldInstruction();

			// Tables are set and cached before the versions are saved, and a failed download
			// throws at the yield above. In that case the old stored versions remain, and the next
			// start asks for the same keys again.
			SetMasterData( update_ary, api );
		}

		// マスターバージョンの保存.
		DataStorage.Temp.Write( MasterVersionDataKey, mBoxingPacker.Pack( remote.Result.ToDictionary( x => (int)x.Key, x => x.Value ) ) );

		#region デバッグ勝手にアイテムついか.
		{
			// The item list is packed and immediately unpacked with the same ObjectPacker used for
			// caches, which gives the array form LoadMasterData produces. The two Set calls below
			// run on every start, after the cache and server loads, including for MstItem and
			// MstPlayerLevel tables loaded earlier in this routine.
			byte[] dataBufferMstItem = mObjectPacker.Pack( new Data.Gen.MstItem[]
			{
				new Data.Gen.MstItem()
				{
					// There are fifteen entries. Priorities start at 1 and then rise by 100 per
					// entry, from 101 to 1401. The first eleven ids come from
					// ItemManager.ItemClass, and the last four are literal ids.
					mi_id = (int)ItemManager.ItemClass.MINT,
					mi_name = "mint",
					priority = 1,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.LEVEL_UP_ITEM_NORMAL,
					mi_name = "十字剣の精髄",
					priority = 101,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.LEVEL_UP_ITEM_HIGH,
					mi_name = "世界樹の脈動",
					priority = 201,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.LEVEL_UP_ITEM_RARE,
					mi_name = "境界線上の魂",
					priority = 301,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.ROUND_POT,
					mi_name = "カード再配置ポット",
					priority = 401,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.LB_ITEM_01,
					mi_name = "十字剣の功績",
					priority = 501,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.LB_ITEM_02,
					mi_name = "世界樹の記憶",
					priority = 601,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.LB_ITEM_03,
					mi_name = "境界線上の願望",
					priority = 701,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.EVOLUTION_ITEM_01,
					mi_name = "十字剣の誇り",
					priority = 801,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.EVOLUTION_ITEM_02,
					mi_name = "世界樹の理想",
					priority = 901,
				},
				new Data.Gen.MstItem()
				{
					mi_id = (int)ItemManager.ItemClass.EVOLUTION_ITEM_03,
					mi_name = "境界線上の理想",
					priority = 1001,
				},
				new Data.Gen.MstItem()
				{
					mi_id = 1011,
					mi_name = "十字名剣オークレール-赤 レアリティ2のプロフ交換券",
					priority = 1101,
				},
				new Data.Gen.MstItem()
				{
					mi_id = 1021,
					mi_name = "灼炎の魔神フレスベルク-赤 レアリティ1のプロフ交換券",
					priority = 1201,
				},
				new Data.Gen.MstItem()
				{
					mi_id = 2001,
					mi_name = "氷嵐の大精霊シルフ-青 レアリティ1のプロフ交換券",
					priority = 1301,
				},
				new Data.Gen.MstItem()
				{
					mi_id = 3001,
					mi_name = "華黙の王女フレシア-黄 レアリティ1のプロフ交換券",
					priority = 1401,
				},
			} );

			// mpl_exp is cumulative: the experience needed from level 1 to reach this level.
			// mpl_ap is always level + 18, e.g. level 10 gives 28.
			byte[] dataBufferMstPlayerLevel = mObjectPacker.Pack( new Data.Gen.MstPlayerLevel[]{
				new Data.Gen.MstPlayerLevel()
				{
					// The per-level steps in mpl_exp are 200, 400, 600, 4000 and 4000 up to level
					// 6, then a flat 2800 from level 7 on. For example, level 50 is 12000 + 43 ×
					// 2800 = 132400. The table ends at level 50.
					mpl_level = 1,
					mpl_exp = 0,
					mpl_ap = 19,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 2,
					mpl_exp = 200,
					mpl_ap = 20,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 3,
					mpl_exp = 600,
					mpl_ap = 21,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 4,
					mpl_exp = 1200,
					mpl_ap = 22,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 5,
					mpl_exp = 5200,
					mpl_ap = 23,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 6,
					mpl_exp = 9200,
					mpl_ap = 24,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 7,
					mpl_exp = 12000,
					mpl_ap = 25,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 8,
					mpl_exp = 14800,
					mpl_ap = 26,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 9,
					mpl_exp = 17600,
					mpl_ap = 27,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 10,
					mpl_exp = 20400,
					mpl_ap = 28,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 11,
					mpl_exp = 23200,
					mpl_ap = 29,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 12,
					mpl_exp = 26000,
					mpl_ap = 30,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 13,
					mpl_exp = 28800,
					mpl_ap = 31,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 14,
					mpl_exp = 31600,
					mpl_ap = 32,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 15,
					mpl_exp = 34400,
					mpl_ap = 33,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 16,
					mpl_exp = 37200,
					mpl_ap = 34,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 17,
					mpl_exp = 40000,
					mpl_ap = 35,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 18,
					mpl_exp = 42800,
					mpl_ap = 36,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 19,
					mpl_exp = 45600,
					mpl_ap = 37,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 20,
					mpl_exp = 48400,
					mpl_ap = 38,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 21,
					mpl_exp = 51200,
					mpl_ap = 39,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 22,
					mpl_exp = 54000,
					mpl_ap = 40,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 23,
					mpl_exp = 56800,
					mpl_ap = 41,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 24,
					mpl_exp = 59600,
					mpl_ap = 42,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 25,
					mpl_exp = 62400,
					mpl_ap = 43,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 26,
					mpl_exp = 65200,
					mpl_ap = 44,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 27,
					mpl_exp = 68000,
					mpl_ap = 45,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 28,
					mpl_exp = 70800,
					mpl_ap = 46,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 29,
					mpl_exp = 73600,
					mpl_ap = 47,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 30,
					mpl_exp = 76400,
					mpl_ap = 48,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 31,
					mpl_exp = 79200,
					mpl_ap = 49,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 32,
					mpl_exp = 82000,
					mpl_ap = 50,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 33,
					mpl_exp = 84800,
					mpl_ap = 51,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 34,
					mpl_exp = 87600,
					mpl_ap = 52,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 35,
					mpl_exp = 90400,
					mpl_ap = 53,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 36,
					mpl_exp = 93200,
					mpl_ap = 54,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 37,
					mpl_exp = 96000,
					mpl_ap = 55,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 38,
					mpl_exp = 98800,
					mpl_ap = 56,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 39,
					mpl_exp = 101600,
					mpl_ap = 57,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 40,
					mpl_exp = 104400,
					mpl_ap = 58,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 41,
					mpl_exp = 107200,
					mpl_ap = 59,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 42,
					mpl_exp = 110000,
					mpl_ap = 60,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 43,
					mpl_exp = 112800,
					mpl_ap = 61,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 44,
					mpl_exp = 115600,
					mpl_ap = 62,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 45,
					mpl_exp = 118400,
					mpl_ap = 63,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 46,
					mpl_exp = 121200,
					mpl_ap = 64,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 47,
					mpl_exp = 124000,
					mpl_ap = 65,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 48,
					mpl_exp = 126800,
					mpl_ap = 66,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 49,
					mpl_exp = 129600,
					mpl_ap = 67,
				},
				new Data.Gen.MstPlayerLevel()
				{
					mpl_level = 50,
					mpl_exp = 132400,
					mpl_ap = 68,
				},
			} );

			// The Set for each table only runs when packing returned bytes; the unpacked array is
			// what MasterData receives.
			if( dataBufferMstItem != null )
			{
				MasterData.Set<Data.Gen.MstItem>( mObjectPacker.Unpack<Data.Gen.MstItem[]>( dataBufferMstItem ) );
			}

			if( dataBufferMstPlayerLevel != null )
			{
				MasterData.Set<Data.Gen.MstPlayerLevel>( mObjectPacker.Unpack<Data.Gen.MstPlayerLevel[]>( dataBufferMstPlayerLevel ) );
			}
		}
		#endregion // デバッグ勝手にアイテムついか.
	}

	/// <summary>
	/// サーバのマスターバージョンを取得します.
	/// </summary>
	private static IObservable<Dictionary<MasterKey, long>> GetServerMasterVersion()
	{
		// Defer runs the factory at subscription, so no GetMasterLastModified request exists when
		// this method returns, and each subscriber sends its own request.
		return Observable.Defer( () =>
		{
			WebAPI.Gen.GetMasterLastModified api = new WebAPI.Gen.GetMasterLastModified();
			api.checkCrossDateLine = false;
			api.Call();
			// The cast selects the IAsyncTask view of the API, whose observable emits the response
			// that Select turns into the version map.
			return ( (IAsyncTask<WebAPI.Gen.GetMasterLastModified.GetMasterLastModifiedResponse>)api ).ToObservable();
		} )
		.Select( result => MasterKeyValues.ToDictionary( key => key, key =>
			{
				// Each key maps to the Unix time of its table's last_modified in the response.
				// This is the version InitRoutine compares and saves, and any change in that time,
				// larger or smaller, counts as a new version.
				switch( key )
				{
					// インゲーム.
					case MasterKey.MstSettingParams:		return result.master_info.MstSettingParams.last_modified.GetUnixTime();
					case MasterKey.MstCardStatus:			return result.master_info.MstCardStatus.last_modified.GetUnixTime();
					case MasterKey.MstCardInfo:				return result.master_info.MstCardInfo.last_modified.GetUnixTime();
					case MasterKey.MstCardExpPattern:		return result.master_info.MstCardExpPattern.last_modified.GetUnixTime();
					case MasterKey.MstCardMotion:			return result.master_info.MstCardMotion.last_modified.GetUnixTime();
					case MasterKey.MstCardVoice:			return result.master_info.MstCardVoice.last_modified.GetUnixTime();
					case MasterKey.MstSpecialSkill:			return result.master_info.MstSpecialSkill.last_modified.GetUnixTime();
					case MasterKey.MstLeaderSkill:			return result.master_info.MstLeaderSkill.last_modified.GetUnixTime();
					case MasterKey.MstCardSellPrice:		return result.master_info.MstCardSellPrice.last_modified.GetUnixTime();
				    case MasterKey.MstCardCollection:		return result.master_info.MstCardCollection.last_modified.GetUnixTime();
					case MasterKey.MstCardLimitBreakRate:	return result.master_info.MstCardLimitBreakRate.last_modified.GetUnixTime();
					case MasterKey.MstCardLimitBreakCost:	return result.master_info.MstCardLimitBreakCost.last_modified.GetUnixTime();
					// バトル.
					case MasterKey.MstBattleSettingParams:	return result.master_info.MstBattleSettingParams.last_modified.GetUnixTime();
					case MasterKey.MstBattleBondsLevel:		return result.master_info.MstBattleBondsLevel.last_modified.GetUnixTime();
					case MasterKey.MstBattleRecoveryRank:	return result.master_info.MstBattleRecoveryRank.last_modified.GetUnixTime();
					case MasterKey.MstBattleUnisonRank:		return result.master_info.MstBattleUnisonRank.last_modified.GetUnixTime();
					case MasterKey.MstCharaType:			return result.master_info.MstCharaType.last_modified.GetUnixTime();
					case MasterKey.MstBattleCharaStrengthen:return result.master_info.MstBattleCharaStrengthen.last_modified.GetUnixTime();
                    case MasterKey.MstItem:                 return result.master_info.MstItem.last_modified.GetUnixTime();
				    case MasterKey.MstPlayerLevel:          return result.master_info.MstPlayerLevel.last_modified.GetUnixTime();
					// ゲーム共通
					case MasterKey.MstGrade:				return result.master_info.MstGrade.last_modified.GetUnixTime();
					case MasterKey.MstTips:					return result.master_info.MstTips.last_modified.GetUnixTime();
					// Every current member has a case, so this branch runs only for a member added
					// without one. Its version is then 0.
					default:								return 0L;
				}
			} ) );
	}

	/// <summary>
	/// ローカルのマスターバージョンを取得します.
	/// </summary>
	private static IObservable<Dictionary<MasterKey, long>> GetLocalMasterVersion()
	{
		byte[] data = DataStorage.Temp.Load( MasterVersionDataKey );
		// With no stored versions, as on a first start, the empty map makes every key fail
		// ContainsKey in InitRoutine, so all tables are downloaded.
		if( data == null ) return Observable.Return( new Dictionary<MasterKey, long>() );
		
		// InitRoutine stores the versions as a map from the enum's int value to a long, packed
		// with mBoxingPacker, and this cast expects that map shape back.
		IDictionary<object, object> master_version = (IDictionary<object, object>)mBoxingPacker.Unpack( data );
		// Keys whose integer no longer names a MasterKey value are dropped. Convert.ToInt64
		// accepts whatever numeric type the boxed value has, so every version compares as a long.
		return Observable.Return( master_version.Where( x => System.Enum.IsDefined( typeof( MasterKey ), x.Key ) ).ToDictionary( x => (MasterKey)(int)x.Key, x => System.Convert.ToInt64( x.Value ) ) );
	}

	/// <summary>
	/// マスターデータを読み込みます.
	/// </summary>
	private static void LoadMasterData( MasterKey key, byte[] buf )
	{
		// Unpacks the cached bytes as the array type for the key, the same flat array
		// SetMasterData packs, and hands it to MasterData. A key without a case is ignored.
		switch( key )
		{
			// インゲーム.
			case MasterKey.MstSettingParams:	MasterData.Set<Data.Gen.MstSettingParams>( mObjectPacker.Unpack<Data.Gen.MstSettingParams[]>( buf ) ); break;
			case MasterKey.MstCardStatus:		MasterData.Set<Data.Gen.MstCardStatus>( mObjectPacker.Unpack<Data.Gen.MstCardStatus[]>( buf ) ); break;
			case MasterKey.MstCardInfo:			MasterData.Set<Data.Gen.MstCardInfo>( mObjectPacker.Unpack<Data.Gen.MstCardInfo[]>( buf ) ); break;
			case MasterKey.MstCardExpPattern:	MasterData.Set<Data.Gen.MstCardExpPattern>( mObjectPacker.Unpack<Data.Gen.MstCardExpPattern[]>( buf ) ); break;
			case MasterKey.MstCardMotion:		MasterData.Set<Data.Gen.MstCardMotion>( mObjectPacker.Unpack<Data.Gen.MstCardMotion[]>( buf ) ); break;
			case MasterKey.MstCardVoice:		MasterData.Set<Data.Gen.MstCardVoice>( mObjectPacker.Unpack<Data.Gen.MstCardVoice[]>( buf ) ); break;
			case MasterKey.MstSpecialSkill:		MasterData.Set<Data.Gen.MstSpecialSkill>( mObjectPacker.Unpack<Data.Gen.MstSpecialSkill[]>( buf ) ); break;
			case MasterKey.MstLeaderSkill:		MasterData.Set<Data.Gen.MstLeaderSkill>( mObjectPacker.Unpack<Data.Gen.MstLeaderSkill[]>( buf ) ); break;
			case MasterKey.MstCardSellPrice:	MasterData.Set<Data.Gen.MstCardSellPrice>( mObjectPacker.Unpack<Data.Gen.MstCardSellPrice[]>( buf ) ); break;
			case MasterKey.MstCardCollection:	MasterData.Set<Data.Gen.MstCardCollection>( mObjectPacker.Unpack<Data.Gen.MstCardCollection[]>( buf ) ); break;
			case MasterKey.MstCardLimitBreakRate:	MasterData.Set<Data.Gen.MstCardLimitBreakRate>( mObjectPacker.Unpack<Data.Gen.MstCardLimitBreakRate[]>( buf ) ); break;
			case MasterKey.MstCardLimitBreakCost:	MasterData.Set<Data.Gen.MstCardLimitBreakCost>( mObjectPacker.Unpack<Data.Gen.MstCardLimitBreakCost[]>( buf ) ); break;
			// バトル.
			case MasterKey.MstBattleSettingParams:	MasterData.Set<Data.Gen.MstBattleSettingParams>( mObjectPacker.Unpack<Data.Gen.MstBattleSettingParams[]>( buf ) ); break;
			case MasterKey.MstBattleBondsLevel:		MasterData.Set<Data.Gen.MstBattleBondsLevel>( mObjectPacker.Unpack<Data.Gen.MstBattleBondsLevel[]>( buf ) ); break;
			case MasterKey.MstBattleRecoveryRank:	MasterData.Set<Data.Gen.MstBattleRecoveryRank>( mObjectPacker.Unpack<Data.Gen.MstBattleRecoveryRank[]>( buf ) ); break;
			case MasterKey.MstBattleUnisonRank:		MasterData.Set<Data.Gen.MstBattleUnisonRank>( mObjectPacker.Unpack<Data.Gen.MstBattleUnisonRank[]>( buf ) ); break;
			case MasterKey.MstCharaType:			MasterData.Set<Data.Gen.MstCharaType>( mObjectPacker.Unpack<Data.Gen.MstCharaType[]>( buf ) ); break;
			case MasterKey.MstBattleCharaStrengthen:MasterData.Set<Data.Gen.MstBattleCharaStrengthen>( mObjectPacker.Unpack<Data.Gen.MstBattleCharaStrengthen[]>( buf ) ); break;
			case MasterKey.MstItem:                 MasterData.Set<Data.Gen.MstItem>(mObjectPacker.Unpack<Data.Gen.MstItem[]>(buf)); break;
		    case MasterKey.MstPlayerLevel:          MasterData.Set<Data.Gen.MstPlayerLevel>(mObjectPacker.Unpack<Data.Gen.MstPlayerLevel[]>(buf)); break;
				// ゲーム共通
			case MasterKey.MstGrade:				MasterData.Set<Data.Gen.MstGrade>( mObjectPacker.Unpack<Data.Gen.MstGrade[]>( buf ) ); break;
			case MasterKey.MstTips:					MasterData.Set<Data.Gen.MstTips>( mObjectPacker.Unpack<Data.Gen.MstTips[]>( buf ) ); break;
		}
	}

	/// <summary>
	/// マスターデータを設定します.
	/// </summary>
	/// <param name="manifest">更新するマスターキー.</param>
	/// <param name="api">マスターデータ取得API.</param>
	private static void SetMasterData( MasterKey[] manifest, WebAPI.Gen.GetMasterData api )
	{
		// Holds the packed bytes for the current key's table. It stays null when the response has
		// no table for that key, which skips the cache write.
		byte[] data = null;

		// Each manifest key is looked up in the response. A null table leaves MasterData and the
		// cache for that key untouched, while InitRoutine still saves the server version
		// afterwards.
		foreach( MasterKey key in manifest )
		{
			switch( key )
			{
				// インゲーム.
				case MasterKey.MstSettingParams: if( api.result.master_info.MstSettingParams != null )
				{
					// Most tables arrive as a dictionary of rows, so Values gives the rows
					// directly. MasterData receives the same array that is packed for the cache.
					Data.Gen.MstSettingParams[] ary = api.result.master_info.MstSettingParams.Values.ToArray();
					MasterData.Set<Data.Gen.MstSettingParams>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardStatus: if( api.result.master_info.MstCardStatus != null )
				{
					Data.Gen.MstCardStatus[] ary = api.result.master_info.MstCardStatus.Values.ToArray();
					MasterData.Set<Data.Gen.MstCardStatus>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardInfo: if( api.result.master_info.MstCardInfo != null )
				{
					Data.Gen.MstCardInfo[] ary = api.result.master_info.MstCardInfo.Values.ToArray();
					MasterData.Set<Data.Gen.MstCardInfo>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardExpPattern: if( api.result.master_info.MstCardExpPattern != null )
				{
					// This table is a two-level dictionary. SelectMany flattens the rows of the
					// inner dictionaries into one array, in the enumeration order of both levels.
					Data.Gen.MstCardExpPattern[] ary = api.result.master_info.MstCardExpPattern.Values.SelectMany( xs => xs.Values ).ToArray();
					MasterData.Set<Data.Gen.MstCardExpPattern>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardMotion: if( api.result.master_info.MstCardMotion != null )
				{
					Data.Gen.MstCardMotion[] ary = api.result.master_info.MstCardMotion.Values.ToArray();
					MasterData.Set<Data.Gen.MstCardMotion>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardVoice: if( api.result.master_info.MstCardVoice != null )
				{
					Data.Gen.MstCardVoice[] ary = api.result.master_info.MstCardVoice.Values.ToArray();
					MasterData.Set<Data.Gen.MstCardVoice>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstSpecialSkill: if( api.result.master_info.MstSpecialSkill != null )
				{
					Data.Gen.MstSpecialSkill[] ary = api.result.master_info.MstSpecialSkill.Values.ToArray();
					MasterData.Set<Data.Gen.MstSpecialSkill>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstLeaderSkill: if( api.result.master_info.MstLeaderSkill != null )
				{
					Data.Gen.MstLeaderSkill[] ary = api.result.master_info.MstLeaderSkill.Values.ToArray();
					MasterData.Set<Data.Gen.MstLeaderSkill>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardSellPrice: if( api.result.master_info.MstCardSellPrice != null )
				{
					// Also two levels deep, flattened the same way as MstCardExpPattern.
					Data.Gen.MstCardSellPrice[] ary = api.result.master_info.MstCardSellPrice.Values.SelectMany( xs => xs.Values ).ToArray();
					MasterData.Set<Data.Gen.MstCardSellPrice>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardCollection: if( api.result.master_info.MstCardCollection != null )
				{
					Data.Gen.MstCardCollection[] ary = api.result.master_info.MstCardCollection.Values.ToArray();
					MasterData.Set<Data.Gen.MstCardCollection>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardLimitBreakRate: if( api.result.master_info.MstCardLimitBreakRate != null )
				{
					// Three levels deep, so two SelectMany calls flatten the outer, middle and
					// inner dictionaries into one row array.
					Data.Gen.MstCardLimitBreakRate[] ary = api.result.master_info.MstCardLimitBreakRate.Values.SelectMany( xs => xs.Values ).SelectMany( xs => xs.Values ).ToArray();
					MasterData.Set<Data.Gen.MstCardLimitBreakRate>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstCardLimitBreakCost: if( api.result.master_info.MstCardLimitBreakCost != null )
				{
					// Two levels deep, flattened like MstCardSellPrice.
					Data.Gen.MstCardLimitBreakCost[] ary = api.result.master_info.MstCardLimitBreakCost.Values.SelectMany( xs => xs.Values ).ToArray();
					MasterData.Set<Data.Gen.MstCardLimitBreakCost>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				// バトル.
				case MasterKey.MstCharaType: if( api.result.master_info.MstCharaType != null )
				{
					// The battle cases are in a different order from the enum; the switch selects
					// by key, so the order has no effect.
					Data.Gen.MstCharaType[] ary = api.result.master_info.MstCharaType.Values.ToArray();
					MasterData.Set<Data.Gen.MstCharaType>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstBattleBondsLevel: if( api.result.master_info.MstBattleBondsLevel != null )
				{
					Data.Gen.MstBattleBondsLevel[] ary = api.result.master_info.MstBattleBondsLevel.Values.ToArray();
					MasterData.Set<Data.Gen.MstBattleBondsLevel>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstBattleCharaStrengthen: if( api.result.master_info.MstBattleCharaStrengthen != null )
				{
					Data.Gen.MstBattleCharaStrengthen[] ary = api.result.master_info.MstBattleCharaStrengthen.Values.ToArray();
					MasterData.Set<Data.Gen.MstBattleCharaStrengthen>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstBattleRecoveryRank: if( api.result.master_info.MstBattleRecoveryRank != null )
				{
					Data.Gen.MstBattleRecoveryRank[] ary = api.result.master_info.MstBattleRecoveryRank.Values.ToArray();
					MasterData.Set<Data.Gen.MstBattleRecoveryRank>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstBattleSettingParams: if( api.result.master_info.MstBattleSettingParams != null )
				{
					Data.Gen.MstBattleSettingParams[] ary = api.result.master_info.MstBattleSettingParams.Values.ToArray();
					MasterData.Set<Data.Gen.MstBattleSettingParams>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstBattleUnisonRank: if( api.result.master_info.MstBattleUnisonRank != null )
				{
					Data.Gen.MstBattleUnisonRank[] ary = api.result.master_info.MstBattleUnisonRank.Values.ToArray();
					MasterData.Set<Data.Gen.MstBattleUnisonRank>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
                case MasterKey.MstItem: if( api.result.master_info.MstItem != null )
                {
                    // These rows reach MasterData here, and InitRoutine then calls Set for MstItem
                    // again with its fixed list.
                    Data.Gen.MstItem[] ary = api.result.master_info.MstItem.Values.ToArray();
                    MasterData.Set<Data.Gen.MstItem>( ary );
                    data = mObjectPacker.Pack( ary );
                } break;
			    case MasterKey.MstPlayerLevel: if( api.result.master_info.MstPlayerLevel != null )
                {
			        // As with MstItem, InitRoutine sets MstPlayerLevel again afterwards from its
			        // fixed table.
			        Data.Gen.MstPlayerLevel[] ary = api.result.master_info.MstPlayerLevel.Values.ToArray();
                    MasterData.Set<Data.Gen.MstPlayerLevel>( ary );
                    data = mObjectPacker.Pack( ary );
                } break;
				// ゲーム共通
				case MasterKey.MstGrade: if( api.result.master_info.MstGrade != null )
				{
					Data.Gen.MstGrade[] ary = api.result.master_info.MstGrade.Values.ToArray();
					MasterData.Set<Data.Gen.MstGrade>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				case MasterKey.MstTips: if( api.result.master_info.MstTips != null )
				{
					Data.Gen.MstTips[] ary = api.result.master_info.MstTips.Values.ToArray();
					MasterData.Set<Data.Gen.MstTips>( ary );
					data = mObjectPacker.Pack( ary );
				} break;
				// Skips the cache write for a key without a case; every current member has one.
				default: continue;
			}

			// マスター情報の保存.
			if( data != null )
			{
				// The entry name is the enum name, e.g. MasterCache_MstGrade, which is the same
				// key InitRoutine reads when the versions match.
				DataStorage.Temp.Write( string.Format( MasterCacheDataKey, key ), data );
				// Clearing data here keeps a later key whose table is absent from writing this
				// key's bytes under its own name.
				data = null;
			}
		}
	}
}
