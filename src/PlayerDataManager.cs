/*
 * Sends account and player-data requests to the game server and mirrors the replies into
 * PlayerData and the saved PlayerOption. CreateUser or ExecTransfer saves the player id that Login
 * later reads back, together with the device id from getPlatformId. GetInfo and GetDefenseSchedule
 * refresh the static game state. Each request sits inside Observable.Defer, so nothing is sent
 * until subscription, and each subscription sends a new request.
 */
using UnityEngine;
using UniRx;
using UniLinq;
using Data.Player;

public static class PlayerDataManager
{
	/// <summary>
	/// Returns the stored device id and creates it only once. It uses the Unity device identifier,
	/// or a 32-hex-digit GUID if that is empty, and saves it so later calls return the same value.
	/// </summary>
	private static string getPlatformId()
	{
		PlayerOption data = PlayerOption.Load();

		if (string.IsNullOrEmpty(data.DeviceID))
		{
			string id = SystemInfo.deviceUniqueIdentifier;
			if(string.IsNullOrEmpty( id ))
			{
				id = System.Guid.NewGuid().ToString("N");
			}
			data.DeviceID = id;
			data.Save();
		}
		return data.DeviceID;
	}
    /// <summary>
    /// Platform code sent to the server: 0 for Android, 1 for iPhone, 2 for every other platform,
    /// including the editor.
    /// </summary>
    private static int GetPlatformType()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return 0;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }
    /// <summary>
    /// True when the saved options hold a non-empty player id, as CreateUser and ExecTransfer store
    /// it.
    /// </summary>
    public static bool DataExists()
	{
		PlayerOption optionData = PlayerOption.Load();
		return string.IsNullOrEmpty(optionData.PlayerID) == false;
	}

    /// <summary>
    /// Wipes all stored prefs, then saves a default PlayerOption that also becomes the cached
    /// instance, so volumes and sort type reset too.
    /// </summary>
    public static void ClearData()
    {
        DataStorage.Prefs.Clear();
        PlayerOption data = new PlayerOption();
        data.Save();
    }

    public static IObservable<Unit> Login()
	{
		return Observable.Defer(()=> {

			var data = PlayerOption.Load();

			var playerID = data.PlayerID;
			var platformID  = getPlatformId();
			// The request hash is the MD5 of the UTF-8 string made of playerID, platformID and the
			// login key joined by commas, e.g. "p1,d1,<key>".
			var hashCode = BinUtil.GetMD5Hash( System.Text.Encoding.UTF8.GetBytes( string.Join( ",", playerID, platformID, WebAPI.WebAPIConf.LoginHashKey ) ) );

			var login = new WebAPI.Gen.Login( playerID, platformID, hashCode );
			login.checkCrossDateLine = false;
			login.Call();

			return login
				.ToObservable()
				.Do( (result)=>{
					// Set only after the server accepts the login.
					PlayerData.PlayerId = playerID;
					SmartBeat.SmartBeat.setUserId( PlayerData.PlayerId );

				} )
				.Select((_) => Unit.Default)
				;
		});
	}
	public static IObservable<Unit> CreateUser()
	{
		return Observable.Defer(()=>{
			
			var nonce = new WebAPI.Gen.GetNonce();
			nonce.Call();

			// SelectMany starts the create call only after the nonce reply arrives, and passes its
			// nonce_data along.
			return nonce.ToObservable().SelectMany((nonceResult)=>{

				var platformID = getPlatformId();
                var type = GetPlatformType();
				var createUser = new WebAPI.Gen.CreateUser( platformID, type, nonceResult.nonce_data );
				createUser.checkCrossDateLine = false;
				createUser.Call();

				return createUser
					.ToObservable()
					.Do( (result)=>{
						// Persists the server-assigned id so that DataExists becomes true and
						// Login can use it.
						var data = PlayerOption.Load();
						data.PlayerID = result.player_id;
						data.Save();

						PlayerData.PlayerId = result.player_id;
						SmartBeat.SmartBeat.setUserId( PlayerData.PlayerId );
					} )
					.Select((_) => Unit.Default)
					;
			});
		});
	}

    public static IObservable<Unit> ExecTransfer(string playerID, string transferCode)
    {
        return Observable.Defer(() => {

            var platformID = getPlatformId();
            var transfer = new WebAPI.Gen.ExecTransfer(playerID, transferCode, platformID, GetPlatformType());
            transfer.checkCrossDateLine = false;
            transfer.Call();

            return transfer
                .ToObservable()
                .Do((result) => {

                    // ClearData resets the cached options, so this Load returns fresh defaults.
                    // platformID was read before the wipe, so the device id survives the transfer.
                    PlayerDataManager.ClearData();
                    var data = PlayerOption.Load();
                    data.PlayerID = playerID;
                    data.DeviceID = platformID;
                    data.Save();

                    PlayerData.PlayerId = playerID;
                    SmartBeat.SmartBeat.setUserId(PlayerData.PlayerId);

                })
                .Select((_) => Unit.Default)
                ;
        });
    }

	public enum InfoKey
	{
		Player,
		Card,
		Party,
		Item,
		Recent,
		Banner
	}



	/// <summary>
	/// Sends the requested sections by their lower-case names and applies the reply through SetInfo
	/// before the subscriber receives it.
	/// </summary>
	public static IObservable<WebAPI.Gen.GetMypageInfo.GetMypageInfoResponse> GetInfo(params InfoKey[] key)
	{
		return Observable.Defer(()=>
			{
				var mypage = new WebAPI.Gen.GetMypageInfo( key.Select( (x)=>{

						return GetInfoKeyName( x );

					} ).ToArray() );

				mypage.checkCrossDateLine = false;
				mypage.compressResult = true;
				mypage.Call();

				return mypage
					.ToObservable()
					.Do(SetInfo);	
			});
	}

	/// <summary>
	/// A section is applied only when the reply contains it, so asking for cards alone leaves
	/// Status, parties and items untouched. Only player, card, party and item data are stored here;
	/// other sections reach callers only through the response.
	/// </summary>
	private static void SetInfo(WebAPI.Gen.GetMypageInfo.GetMypageInfoResponse result)
	{
		if( result.mypage_info.player_info != null )
		{
			var playerInfo = PlayerData.Status;
			var paramTarget = result.mypage_info.player_info;

			playerInfo.Name = paramTarget.name;
			playerInfo.Level = paramTarget.level;
			playerInfo.Exp = paramTarget.exp;
			playerInfo.CardExp = paramTarget.card_exp;
			playerInfo.Grade = paramTarget.grade;
			playerInfo.GradePoint = paramTarget.grade_point;
			playerInfo.Stones = paramTarget.stones;
			playerInfo.Gold = paramTarget.gold;
			playerInfo.Medal = paramTarget.medal;
			playerInfo.AP = paramTarget.ap;
			playerInfo.MaxAP = paramTarget.max_ap;
			playerInfo.RecoveryTime = paramTarget.recovery_time;
			playerInfo.PartyCost = paramTarget.party_cost;
			playerInfo.CardCapacity = paramTarget.card_capacity;
			playerInfo.FriendCapacity = paramTarget.friend_capacity;
			// Only the value 1 means registered; any other value gives false.
			playerInfo.BirthdayRegisterFlag = paramTarget.birthday_regist_flag == 1;
			playerInfo.TutorialStatus = paramTarget.tutorial_status;
		}

		if( result.mypage_info.card_list != null )
		{
			// Cleared before refilling, so cards missing from the reply are dropped. Keys are
			// numeric strings; int.Parse throws on anything else and leaves the dictionary partly
			// rebuilt.
			PlayerData.Card.Clear();
			foreach (var key in result.mypage_info.card_list.Keys)
			{
				var id = int.Parse(key);
				var cardInfo = result.mypage_info.card_list[key];

                // A negative special skill level is stored as 0, e.g. -1 becomes 0 while 3 stays
                // 3.
                PlayerData.Card[id] = new Card()
                {
                    Id = id,
                    CardId = cardInfo.mt_card_id.ToString(),
                    Level = cardInfo.level,
                    MaxLevel = cardInfo.max_level,
                    Exp = cardInfo.exp,
                    SkillLevel = cardInfo.special_skill_level < 0 ? 0 : cardInfo.special_skill_level,
                    Protected = (cardInfo.protect_flag == 1),
                    NewFlag = (cardInfo.new_flg == 1),
                };
			}
		}

		if( result.mypage_info.party_info != null )
		{
			PlayerData.Party.Clear();
			// Two keys that parse to the same number, such as "1" and "01", make ToDictionary
			// throw.
			var partyDictionary = result.mypage_info.party_info.Keys.ToDictionary( (key) => { return int.Parse( key ); }, (key)=>{ return result.mypage_info.party_info[key]; } );

			// Numeric order, so keys "10" and "2" are inserted as 2 then 10, not in string order.
			var sortKeys = partyDictionary.Keys.OrderBy( (x)=>{ return x; } );

			foreach (var id in sortKeys)
			{
				var partyInfo = partyDictionary[id];

                PlayerData.Party[id] = new Party()
                {
                    Id = id,
                    Name = partyInfo.party_name,
                    SelectFlag = partyInfo.select_flag,
                    Leader = partyInfo.leader_id,
                    Member1 = partyInfo.member_id1,
                    Member2 = partyInfo.member_id2,
                    Member3 = partyInfo.member_id3,
                    Member4 = partyInfo.member_id4,
                };
			}
		}

		if (result.mypage_info.item_list != null)
		{
			PlayerData.Item.Clear();
			foreach (var key in result.mypage_info.item_list.Keys)
			{
				var id = int.Parse(key);
				var itemInfo = result.mypage_info.item_list[key];

                PlayerData.Item[id] = new Item()
                {
                    Id = id,
                    Count = itemInfo.item_count
                };
			}
		}

		return;
	}

	/// <summary>
	/// Unlisted values give an empty string.
	/// </summary>
	private static string GetInfoKeyName( InfoKey key )
	{
		switch ( key )
		{
			case InfoKey.Player:
				return "player";
			case InfoKey.Card:
				return "card";
			case InfoKey.Party:
				return "party";
			case InfoKey.Item:
				return "item";
			case InfoKey.Recent:
				return "recent";
			case InfoKey.Banner:
				return "banner";
		}
		return string.Empty;
	}

	public static IObservable<Unit> GetDefenseSchedule()
	{
		return Observable.Defer(() =>
		{
			var schedule = new WebAPI.Gen.GetTodaysDefenseSchedule();
			schedule.checkCrossDateLine = false;
			schedule.Call();

			return schedule
				.ToObservable()
				.Do((result) => {
					// Sorted ascending by start date. The query is lazy and runs inside AddRange,
					// after the clear.
					var defenseSchedule = result.defense_schedule
										.OrderBy( (x)=>{ return x.defense_start_date; } )
										.Select( (x)=>{ return new DefenseSchedule{ StartTime = x.defense_start_date, EndTime = x.defense_end_date }; } );

					// The list is cleared first, so a second call replaces the earlier entries.
					PlayerData.DefenseSchedule.Clear();
					PlayerData.DefenseSchedule.AddRange(defenseSchedule);

				})
				.Select((_) => Unit.Default)
				;
		});
	}
}
