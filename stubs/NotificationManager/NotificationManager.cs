// Stand-in for the push-notification SDK's manager scene: keeps the segment tags in memory, sends nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
	public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public static void SetPayedTag()
	{
		Tags["payed"] = "1";
	}

	public static void SetPayedDateTag(DateTime date)
	{
		Tags["payed_date"] = date.ToString("yyyyMMdd");
	}

	public static void SetPlayerRankTag(int rank)
	{
		Tags["player_rank"] = rank.ToString();
	}
}
