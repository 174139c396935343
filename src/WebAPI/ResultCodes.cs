namespace WebAPI
{
	/// <summary>
	/// サーバーのエラーコード(error_code)
	/// </summary>
	public enum ResultCodes
	{
		/// <summary>
		/// 期間限定エリアの期間が終わった
		/// </summary>
		PremiumTimeIsOver = 91101,
	}
}
