namespace Battle.Main
{
	/// <summary>
	/// バトル開始・終了で送る値
	/// </summary>
	public static class EventValue
	{
		/// <summary>
		/// エリアタイプ(area_type)、2はテリトリー防衛戦
		/// </summary>
		public static class AreaType
		{
			public const int Normal = 1;
			public const int Emergency = 2;
		}
	}
}
