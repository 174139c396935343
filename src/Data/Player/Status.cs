/*
 * Serializable record of the player's profile and resources. PlayerDataManager.SetInfo fills it
 * field by field from the server's player info, writing into this same instance rather than
 * replacing it.
 */
namespace Data.Player
{
	[System.Serializable]
	public class Status
	{
		public string Name { get; set; }	//!< nullならまだ作成されていない
		public int Level { get; set; }		//!< レベル
		public int Exp { get; set; }		//!< 現在経験値
		public int CardExp { get; set; }	//!< カード経験値
		public int Grade { get; set; }		//!< グレード
		public int GradePoint { get; set; }	//!< グレードポイント
		public int Stones { get; set; }		//!< ストーン
		public int Gold { get; set; }		//!< ゴールド
		public int Medal { get;	set; }		//!< メダル
		public int AP { get; set; }			//!< 現在AP
		public int MaxAP { get;	set; }		//!< 最大AP
		/// <summary>
		/// Stays at DateTime.MinValue until player info sets it.
		/// </summary>
		public System.DateTime RecoveryTime {	//!< 回復時間
			get;
			set;
		} = System.DateTime.MinValue;
		public int PartyCost { get; set; }		//!< パーティーコスト
		public int CardCapacity { get; set; }	//!< カード所持数
		public int FriendCapacity { get; set; }	//!< フレンド上限
		public bool BirthdayRegisterFlag { get; set; }	//!< 誕生日登録済みかフラグ
		public string TutorialStatus { get;	set; }
		/// <summary>
		/// Marked obsolete and never assigned by SetInfo, so it stays at its initial zero.
		/// </summary>
		[System.Obsolete]
		public int InviteCount { get; set; } = 0;

		public override string ToString()
		{
			return string.Format("{0}{{{1}}}", base.ToString(), this.ToStringProperties(","));
		}
	}
}
