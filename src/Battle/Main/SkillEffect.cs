namespace Battle.Main
{
	/// <summary>
	/// 特技の効果対象（SpecialSkill.EffectTarget、0 は対象なし）
	/// </summary>
	public enum EffectTarget
	{
		Self = 1,
		Man = 2,
		Female = 3,
		Party = 4,
	}

	/// <summary>
	/// 特技の効果（SpecialSkill.EffectType）
	/// </summary>
	public enum EffectType
	{
		/// <summary>倍率ダメージ</summary>
		ScratchRecovery = 4,
	}

	/// <summary>
	/// リーダースキルの効果（LeaderSkill.Effect）
	/// </summary>
	public enum SkillEffectTypes
	{
		DROPITEM_EXP_UP = 7,	// BattleMainScene.LeaderSkillEffect.EXP_UP
	}

	/// <summary>
	/// キャラクターの状態（PlayerStatus.Status）
	/// </summary>
	public enum CharaStatus
	{
		/// <summary>特技の攻撃中</summary>
		OnBattle = 3,	// PlayerObject.BattleStatus.SPECIAL_SKILL
	}
}
