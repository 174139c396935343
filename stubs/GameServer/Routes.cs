// The stand-in of the game's API server: the url -> handler table. To add an endpoint, add its line here and its handler in the file of its url's folder.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// A handler reads the form (Request), changes the state (mStore) and returns the answer's own fields;
		// the common fields, and session/token when the call used req.User, are added by Answer.
		Dictionary<string, Func<Request, Dictionary<string, object>>> Routes()
		{
			return new Dictionary<string, Func<Request, Dictionary<string, object>>>
			{
				{ "/game/check_game_version.php", CheckGameVersion },
				{ "/game/get_game_status.php", GetGameStatus },
				{ "/game/create_transfer_code.php", CreateTransferCode },
				{ "/game/exec_transfer.php", ExecTransfer },
				{ "/game/get_master_last_modified.php", GetMasterLastModified },
				{ "/game/get_master_data.php", GetMasterData },
				{ "/game/get_mypage_info.php", GetMypageInfo },
				{ "/player/get_nonce.php", GetNonce },
				{ "/player/create_user.php", CreateUser },
				{ "/player/login.php", Login },
				{ "/quest/get_todays_defense_schedule.php", GetTodaysDefenseSchedule },
				{ "/card/get_special_card_list.php", GetSpecialCardList },
				{ "/card/add_card_data.php", AddCardData },
				{ "/player/add_player_status_data.php", AddPlayerStatusData },
				{ "/present_box/get_user_present_box.php", GetUserPresentBox },
				{ "/present_box/present_manager.php", PresentManager },
				{ "/card/set_card_protect_flag.php", SetCardProtectFlag },
				{ "/card/get_card_collection_list.php", GetCardCollectionList },
				{ "/friend/get_friend_list.php", GetFriendList },
				{ "/friend/friend_manager.php", FriendManager },
				{ "/shop/get_charges_stone_list.php", GetChargesStoneList },
				{ "/shop/buy_charges_stone.php", BuyChargesStone },
				{ "/quest/begin_battle.php", BeginBattle },
				{ "/quest/get_tmp_battle.php", GetTmpBattle },
				{ "/quest/check_tmp_battle.php", CheckTmpBattle },
				{ "/quest/end_battle.php", EndBattle },
				{ "/quest/retire_battle.php", RetireBattle },
				{ "/exchange/exchange_stone.php", ExchangeStone },
				{ "/exchange/exchange_gold.php", ExchangeGold },
				{ "/quest/get_user_area_list.php", GetUserAreaList },
				{ "/quest/get_user_quest_list.php", GetUserQuestList },
				{ "/quest/get_supporter_list.php", GetSupporterList },
				{ "/item/get_item_list.php", GetItemList },
				{ "/card/select_party.php", SelectParty },
				{ "/shop/buy_product.php", BuyProduct },
				{ "/tutorial/update_tutorial_status.php", UpdateTutorialStatus },
				{ "/gasha/get_gasha_list.php", GetGashaList },
				{ "/gasha/get_gasha_prize_list.php", GetGashaPrizeList },
				{ "/gasha/exec_gasha.php", ExecGasha },
				{ "/gasha/reset_box_gasha.php", ResetBoxGasha },
			};
		}
	}
}
