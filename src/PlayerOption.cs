/*
 * Stores the player's settings and ids as one MessagePack blob under a fixed storage key, with one
 * cached instance shared by Load and Save.
 */
using MsgPack;

public class PlayerOption
{
	private static PlayerOption mInstance = null;

	private static readonly string dataKey = "player_options";

	public string PlayerID = string.Empty;

	public string DeviceID = string.Empty;
	public float BgmVolume = 0.5f;
	public float SeVolume = 0.5f;
	public float VoieVolume = 0.5f;
	public bool PushInformation = true;
	public bool PushRecovery = true;
	public CardListView.SortType CardListSortType = CardListView.SortType.Rarity;

	/// <summary>
	/// Only the first call reads storage. Missing bytes or any unpack error give a default instance
	/// that is cached but not saved.
	/// </summary>
	public static PlayerOption Load(){
		if (mInstance == null) {
			try{
				byte[] bytes = DataStorage.Prefs.Load(dataKey);
				if(bytes != null) {
					ObjectPacker packer = new ObjectPacker();
					mInstance = packer.Unpack<PlayerOption>(bytes);
				}
			}catch{}
			if (mInstance == null) {
				mInstance = new PlayerOption();
			}
		}
		return mInstance;
	}

	public void Save(){
		// Makes this object the cached instance, so later Load calls return it even if it was
		// built with new.
		mInstance = this;
		ObjectPacker packer = new ObjectPacker();
		var bytes = packer.Pack(this);
		DataStorage.Prefs.Write(dataKey, bytes);
	}
}
