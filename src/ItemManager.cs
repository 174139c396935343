/// <summary>
/// アイテム管理
/// </summary>
public static class ItemManager
{
	/// <summary>
	/// アイテムID
	/// </summary>
	public enum ItemClass
	{
		MINT = 1,					//!< ミント
		LEVEL_UP_ITEM_NORMAL,		//!< レベルアップ素材
		LEVEL_UP_ITEM_HIGH,
		LEVEL_UP_ITEM_RARE,
		ROUND_POT,					//!< カード再配置ポット
		LB_ITEM_01,					//!< 限界突破素材
		LB_ITEM_02,
		LB_ITEM_03,
		EVOLUTION_ITEM_01,			//!< 進化素材
		EVOLUTION_ITEM_02,
		EVOLUTION_ITEM_03,
	}
}
