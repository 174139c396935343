using System;



public static class DateTimeExtension
{
	/// <summary>
	/// Unix表現時間セットアップ.
	/// </summary>
	public static DateTime UnixEpoch = new DateTime(1970, 1 ,1 , 0 ,0 ,0 , DateTimeKind.Utc);

	/// <summary>
	/// UnixTimeを返します.
	/// </summary>
	/// <param name="dateTime"></param>
	/// <returns></returns>
	public static long GetUnixTime(this DateTime dateTime)
	{
		// Local times are converted to UTC first; the fractional seconds are truncated toward
		// zero.
		return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
	}
}
