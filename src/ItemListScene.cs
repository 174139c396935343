/*
 * The context's PreLoad refreshes the player's item info, picks the current master items and loads
 * their icons. The scene then builds one row per item from a hidden prefab, showing the held
 * count. Dispose releases the loaded icons.
 */
using UnityEngine;
using System;
using System.Collections;
using UniLinq;
using System.Collections.Generic;
using UniRx;

using Data.Gen;

///------------------------------
/// シーンのコンテキスト
///
public class ItemListSceneContext : ISceneContext  {
	public AssetLoader	assets { get; private set; }

	public List< MstItem >	itemList	{ get; private set; }

	public IEnumerator
	PreLoad() {

		// マイページ情報更新
		var getItemTask = PlayerDataManager.GetInfo( PlayerDataManager.InfoKey.Item ).ToLazyTask();
		yield return getItemTask.Start();
		if ( getItemTask.Exception != null ) {
			// Rethrows so a failed refresh aborts preloading.
			throw getItemTask.Exception;
		}

		// Keeps only items whose window strictly contains the server time, ordered by mi_id; an
		// unparsable date throws. Rows without a window (MasterDataManager's debug items) are left out.
		itemList = MasterData.All< MstItem >()
			.OrderBy( x => x.mi_id )
			.Where( item => item.mi_startdate != null )
			.Where( item => {
				var start = DateTime.Parse( item.mi_startdate );
				var end = DateTime.Parse( item.mi_enddate );
				var now = WebAPI.Time.Now;
				return start < now && now < end;
				} )
			.ToList();
		
		assets = new AssetLoader();
		// Loads one icon per listed item, so Init can fetch each by the same path.
		assets.Add( itemList.Select( x => x.GetIconPath() ).ToArray() );
		assets.Load();
		// Polls once per frame until loading ends.
		while ( !assets.isDone ) {
			yield return null;
		}

		if ( assets.error != null ) {
			throw assets.error;
		}

	}
}


public class ItemListScene : MonoBehaviour, IScene, IScene< ItemListSceneContext > {
	///------------------------------
	/// ViewController
	/// 
	public UIScrollView		ItemListView = null;
	public ItemListNode 	ListNodePrefab = null;

	ItemListSceneContext	mContext	= null;

	public	void
	SetContext( ItemListSceneContext context ) {
		mContext = context;
	}

	public IEnumerator
	Init() {
		// Hides the template so only its clones appear; each clone is activated below.
		ListNodePrefab.gameObject.SetActive( false );
		foreach( var item in mContext.itemList ) {
			
			int count = 0;
			
			// The item Id is parsed to an int because PlayerData.Item is keyed by int.
			int itemID = int.Parse( item.Id );

			// アイテムを持っているか
			if ( PlayerData.Item.ContainsKey( itemID ) ) {
				// Items the player does not hold show a count of zero.
				count = PlayerData.Item[ itemID ].Count;
			}
			
			var node = NGUITools.AddChild( ItemListView.gameObject, ListNodePrefab.gameObject ).GetComponent< ItemListNode >();
			node.name = string.Format( "Item_{0}", itemID );
			node.Texture.mainTexture = mContext.assets.Get( item.GetIconPath() ) as Texture;
			node.Name.text = item.mi_name;
			node.Count.text = string.Format( "×{0}", count );
			node.Text.text = item.mi_text;
			
			node.gameObject.SetActive( true );
		}
		// Lays out the grid after all rows are added.
		ItemListView.GetComponent< UIGrid >().Reposition();
		
		CommonUI.BackButton.AddCallback( () => OnTapBack() );
		
		yield break;
	}
	
	public IEnumerator
	Unload() {
		yield break;
	}

	public IEnumerator
	Dispose() {
		// Releases the icons loaded in PreLoad.
		mContext.assets.Dispose();
		yield break;
	}

	public void
	OnTapBack() {
		
		SoundManager.Play( SoundID.SE_0003 ) ;
		SceneManager.ChangeScene( "RecordMenuScene" );
	}

	GameObject IScene.gameObject {
		get { return this.gameObject; }
	}
}
