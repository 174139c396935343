/*
 * Static, game-wide state for the current player: status, and parties, cards and items keyed by
 * server id, plus defense schedules; Reset empties all of it.
 */
using Data.Player;
using System.Collections.Generic;

public static class PlayerData
{
	public static Status Status = new Status();
	public static Dictionary<int, Party> Party = new Dictionary<int, Party>();
	public static Dictionary<int, Card> Card = new Dictionary<int, Card>();
	public static Dictionary<int, Item> Item = new Dictionary<int, Item>();
	public static List<DefenseSchedule> DefenseSchedule = new List<DefenseSchedule>();

	public static string PlayerId { get; set; }

	public static void Reset()
	{
		PlayerId = null;
		// Replaced, not cleared, so references taken earlier keep the old values.
		Status = new Status();
		Party.Clear();
		Card.Clear();
        Item.Clear();
        DefenseSchedule.Clear();
	}
}
