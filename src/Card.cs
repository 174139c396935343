/*
 * Extension methods that build resource paths from card, item and skill master records, and derive
 * player card values from master data. Path builders put record ids or image keys into fixed
 * folder patterns. Player card helpers look up MstCardInfo and MstCardStatus by card.CardId
 * through MasterData, choose the skill for a level, and interpolate each stat over level in
 * MathStatus. GetRankScore weights all those stats into one number, which PlayerPartyExtension
 * sums for a party.
 */
using UniLinq;
using UnityEngine;

public static class MstCardInfoExtension
{
	/// <summary> アイコン画像パスを取得 </summary>
	public static string GetIconPath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("CardIcon/chara_icon_{0}", info.mci_id);
	}

	/// <summary> カード画像パスを取得 </summary>
	public static string GetImagePath(this Data.Gen.MstCardInfo info)
	{
		// The id fills both folder and file name: mci_id 105 gives "Card/105/chara_card_105".
		return string.Format("Card/{0}/chara_card_{0}", info.mci_id);
	}

	/// <summary> カード画像（ボロボロ）のパスを取得 </summary>
	public static string GetGrowImagePath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("Card/{0}/chara_grow_{0}", info.mci_id);
	}

	/// <summary> カード背景画像パスを取得 </summary>
	public static string GetBgPath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("CardUI/background_{0}", info.mci_bg_image);
	}

	/// <summary> マイページ画像パスを取得 </summary>
	public static string GetMypageImagePath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("Card/{0}/chara_mypage_{0}", info.mci_id);
	}
	
	/// <summary> バトルパネル画像パスを取得 </summary>
	public static string GetBattlePanelImagePath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("Card/{0}/chara_battle_icon_{0}", info.mci_id);
	}

	/// <summary> SDキャラ画像パスを取得 </summary>
	public static string GetSDCharPath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("SDChar/chara_sd_{0}", info.mci_sd_image);
	}

	/// <summary> スキル演出画像パスを取得 </summary>
	public static string GetSkillCutinPath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("Card/{0}/chara_skill_{0}", info.mci_id);
	}

	/// <summary> ユニゾン画像パスを取得 </summary>
	public static string GetUnisonCutinPath(this Data.Gen.MstCardInfo info)
	{
		return string.Format("Card/{0}/chara_unison_{0}", info.mci_id);
	}

	/// <summary> リーダースキルを取得 </summary>
	public static Data.Gen.MstLeaderSkill GetLeaderSkill(this Data.Gen.MstCardInfo info)
	{
		// An id of 0 means the card has no leader skill, so no lookup is made.
		if (info.mci_leaderskill_id == 0) return null;
		return MasterData.Get<Data.Gen.MstLeaderSkill>(info.mci_leaderskill_id.ToString());
	}

	/// <summary> 最大スキルレベルを取得 </summary>
	public static int GetLimitSkillLevel(this Data.Gen.MstCardInfo info)
	{
		// Checks from slot 4 down and returns the highest slot with a non-zero id; lower slots are
		// not checked, so ids 1 and 3 set with 2 at zero still give 3.
		if (info.mci_specialskill4_id != 0) return 4;
		if (info.mci_specialskill3_id != 0) return 3;
		if (info.mci_specialskill2_id != 0) return 2;
		if (info.mci_specialskill1_id != 0) return 1;
		return 0;
	}

	/// <summary> カード売却価格を取得 </summary>
	public static Data.Gen.MstCardSellPrice GetSellPrice(this Data.Gen.MstCardInfo info)
	{
		// Takes the records stored under the card type id and returns the first whose rarity
		// matches the card's, or null when none does.
		return MasterData.All<Data.Gen.MstCardSellPrice>(info.mci_card_type_id.ToString()).FirstOrDefault(x => x.mcsp_rarity == info.mci_rarity);
	}
}

public static class MstItemExtension
{
	/// <summary> アイテムアイコン画像パスを取得 </summary>
	public static string GetIconPath(this Data.Gen.MstItem item)
	{
		return string.Format("Item/item_icon_{0}", item.Id);
	}
}

public static class MstSpecialSkillExtension
{
	/// <summary> スキルボイスのパスを取得 </summary>
	public static string GetVoicePath(this Data.Gen.MstSpecialSkill skill)
	{
		// Returns an empty string rather than a path when the skill has no voice key.
		if (string.IsNullOrEmpty(skill.mss_voice_key)) return string.Empty;
		return string.Format("Voice/{0}", skill.mss_voice_key);
	}
}

public static class PlayerCardExtension
{
	/// <summary> カードのマスター情報を取得 </summary>
	public static Data.Gen.MstCardStatus GetMaster(this Data.Player.Card card)
	{
		return MasterData.Get<Data.Gen.MstCardStatus>(card.CardId);
	}

	/// <summary> カードの情報を取得 </summary>
	public static Data.Gen.MstCardInfo GetInfo(this Data.Player.Card card)
	{
		return MasterData.Get<Data.Gen.MstCardInfo>(card.CardId);
	}

	/// <summary> カードの特殊スキルを取得 </summary>
	public static Data.Gen.MstSpecialSkill GetSkillInfo(this Data.Player.Card card)
	{
		var info = card.GetInfo();

		// A SkillLevel outside 1 to 4 gives null; unlike the overload below, a slot id of 0 is
		// still passed to MasterData.Get as "0".
		if (card.SkillLevel == 1)
		{
			return MasterData.Get<Data.Gen.MstSpecialSkill>(info.mci_specialskill1_id.ToString());
		}
		if (card.SkillLevel == 2)
		{
			return MasterData.Get<Data.Gen.MstSpecialSkill>(info.mci_specialskill2_id.ToString());
		}
		if (card.SkillLevel == 3)
		{
			return MasterData.Get<Data.Gen.MstSpecialSkill>(info.mci_specialskill3_id.ToString());
		}
		if (card.SkillLevel == 4)
		{
			return MasterData.Get<Data.Gen.MstSpecialSkill>(info.mci_specialskill4_id.ToString());
		}

		return null;
	}

	/// <summary> カードの特殊スキルを取得 </summary>
	public static Data.Gen.MstSpecialSkill GetSkillInfo(this Data.Player.Card card, int level)
	{
		var info = card.GetInfo();

		// A level outside 1 to 4 leaves skillId at 0, and an empty slot also gives 0; both return
		// null.
		uint skillId = 0;
		if ( level == 1)
		{
			skillId = info.mci_specialskill1_id;
		}
		if (level == 2 )
		{
			skillId = info.mci_specialskill2_id;
		}
		if (level == 3)
		{
			skillId = info.mci_specialskill3_id;
		}
		if (level == 4)
		{
			skillId = info.mci_specialskill4_id;
		}
		if (skillId == 0) return null;

		return MasterData.Get<Data.Gen.MstSpecialSkill>(skillId.ToString());
	}


	/// <summary> 最低値 と 最大値から現在の数値を算出 </summary>
	public static uint MathStatus(this Data.Player.Card card, uint start, uint max, uint limit, uint maxrate, uint limitrate)
	{
		var minLv = 1;
		// The rate columns are divided by this, so the curve exponent is rate/1000: 1000 is
		// linear, 2000 is quadratic and 500 is a square root.
		var ratef = 1000f;

		var status = card.GetMaster();

		// 限界突破の場合は最高限界値が決定
		if (card.Level == status.mcs_maxlevel)
		{
			return max;
		}

		// 限界限界突破の場合は限界突破限界値が決定
		if (card.Level == status.mcs_limitlevel)
		{
			return limit;
		}

		// 限界突破前
		if (card.Level < status.mcs_maxlevel)
		{
			// Linear position from level 1 to maxlevel, bent by the exponent: start 100, max 500,
			// maxlevel 11, level 6, maxrate 1000 gives rate 0.5 and 100 + floor(400 × 0.5) = 300.
			var rate = ((float)card.Level - minLv) / (status.mcs_maxlevel - minLv);

			rate = Mathf.Pow(rate, maxrate / ratef);
			return (uint)(start + Mathf.FloorToInt((max - start) * rate));
		}

		// 限界限界突破前
		{
			// Reached above maxlevel for any level other than limitlevel; rate is 0 at maxlevel
			// and 1 at limitlevel. With max 500, limit 700, levels 50 and 70, level 60 and
			// limitrate 2000, rate 0.5 squares to 0.25, giving 500 + floor(200 × 0.25) = 550.
			var rate = (card.Level - (float)status.mcs_maxlevel) / (status.mcs_limitlevel - status.mcs_maxlevel);

			rate = Mathf.Pow(rate, limitrate / ratef);
			return (uint)(max + Mathf.FloorToInt((limit - max) * rate));
		}
	}


	/// <summary> カード（強化後）の攻撃力を取得 </summary>
	public static uint GetAttack(this Data.Player.Card card)
	{
		var status = card.GetMaster();
		// Each stat getter passes its own initial, maximum, limit and two rate columns from the
		// same status record.
		return MathStatus(card, status.mcs_init_attack, status.mcs_max_attack, status.mcs_limit_attack, status.mcs_max_attack_rate, status.mcs_limit_attack_rate);
	}

	/// <summary> カード（強化後）の防御力を取得 </summary>
	public static uint GetDefense(this Data.Player.Card card)
	{
		var status = card.GetMaster();
		return MathStatus(card, status.mcs_init_defense, status.mcs_max_defense, status.mcs_limit_defense, status.mcs_max_defense_rate, status.mcs_limit_defense_rate);
	}

	/// <summary> カード（強化後）の回復力を取得 </summary>
	public static uint GetRecover(this Data.Player.Card card)
	{
		var status = card.GetMaster();
		return MathStatus(card, status.mcs_init_recover, status.mcs_max_recover, status.mcs_limit_recover, status.mcs_max_recover_rate, status.mcs_limit_recover_rate);
	}

	/// <summary> カード（強化後）の耐久度を取得 </summary>
	public static uint GetHitpoint(this Data.Player.Card card)
	{
		var status = card.GetMaster();
		return MathStatus(card, status.mcs_init_hitpoint, status.mcs_max_hitpoint, status.mcs_limit_hitpoint, status.mcs_max_hitpoint_rate, status.mcs_limit_hitpoint_rate);
	}

	/// <summary> カード（強化後）の合体攻撃力を取得 </summary>
	public static uint GetUnison(this Data.Player.Card card)
	{
		var status = card.GetMaster();
		return MathStatus(card, status.mcs_init_unison, status.mcs_max_unison, status.mcs_limit_unison, status.mcs_max_unison_rate, status.mcs_limit_unison_rate);
	}

	/// <summary> カード（強化後）の素早さを取得 </summary>
	public static int GetSpeed(this Data.Player.Card card)
	{
		var status = card.GetMaster();
		// Speed falls as agility rises: agility 1000 gives 3000 and agility 2000 gives 1500.
		return Mathf.RoundToInt((1000f / status.mcs_agility) * 3000);
	}


	/// <summary> カードのランクスコアを取得 </summary>
	public static float GetRankScore(this Data.Player.Card card)
	{
		// Each stat is scaled by its weight and summed; for example 2000 hitpoints add 1.0 and 500
		// attack adds 1.0.
		var hitpoint	= card.GetHitpoint()	* 0.0005f;
		var attack		= card.GetAttack()		* 0.0020f;
		var defense		= card.GetDefense()		* 0.0020f;
		var recover		= card.GetRecover()		* 0.0040f;
		var unison		= card.GetUnison()		* 0.0040f;
		var agility		= card.GetSpeed()		* 0.0020f;
		return hitpoint + attack + defense + recover + unison + agility;
	}
}
