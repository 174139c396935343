// The stand-in of the game's API server: the /shop/ endpoints (the stone packs on sale, crediting a store purchase, the quest's items for stones).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Server
	{
		// The stone packs on sale: the store's product id, price in yen, stones.
		static readonly (string id, int price, int num)[] StonePacks =
		{
			("stone_001", 120, 1), ("stone_005", 600, 5), ("stone_012", 1200, 12), ("stone_030", 3000, 30), ("stone_060", 5800, 60),
		};

		// Keyed "1".."5" in sale order.
		Dictionary<string, object> GetChargesStoneList(Request req)
		{
			User user = req.User;
			var list = StonePacks.Select((x, i) => new { key = (i + 1).ToString(), x })
				.ToDictionary(p => p.key, p => (object)new { product_id = p.x.id, price = p.x.price, num = p.x.num, buyable_flag = 1, name = "鬼呪石" + p.x.num + "個" });
			return new Dictionary<string, object> { { "disp_list", list } };
		}

		// Credits a Google purchase once: the receipt (the purchase's JSON) must name the posted product and an order
		// not credited before, and come with a signature (not checked further: the stand-in holds no store key).
		Dictionary<string, object> BuyChargesStone(Request req)
		{
			User user = req.User;
			string productId = req.Get("product_id");
			string receipt = req.Get("receipt");
			var pack = StonePacks.FirstOrDefault(x => x.id == productId);
			if (pack.id == null) throw new ApiError(ErrorCodes.UnknownProduct, "unknown product");
			if (receipt == "" || req.Get("signature") == "") throw new ApiError(ErrorCodes.NoReceipt, "no receipt or signature");
			string receiptProduct, order;
			try
			{
				JsonElement json = JsonDocument.Parse(receipt).RootElement;
				receiptProduct = json.GetProperty("productId").GetString();
				order = json.GetProperty("orderId").GetString();
			}
			catch (System.Exception)
			{
				throw new ApiError(ErrorCodes.ReceiptMismatch, "unreadable receipt");
			}
			if (receiptProduct != productId) throw new ApiError(ErrorCodes.ReceiptMismatch, "the receipt is for another product");
			if (mStore.Users.Values.Any(x => x.Orders.Contains(order))) throw new ApiError(ErrorCodes.UsedReceipt, "the order is already credited");
			user.Orders.Add(order);
			user.Player.stones += pack.num;
			return new Dictionary<string, object> { { "stones", user.Player.stones } };
		}

		// The quest's items on sale for stones: product id -> the item, how many, the price in stones.
		static readonly Dictionary<int, (int item, int count, int price)> Products = new Dictionary<int, (int, int, int)>
		{
			{ 502001, (501001, 1, 1) }, { 502003, (501002, 1, 1) },
		};

		// The answer lists all the user's items, as the client rebuilds its item list from it.
		Dictionary<string, object> BuyProduct(Request req)
		{
			User user = req.User;
			PlayerInfo p = user.Player;
			(int item, int count, int price) product;
			if (!Products.TryGetValue(req.GetInt("product_id"), out product)) throw new ApiError(ErrorCodes.BadRequest, "unknown product");
			if (p.stones < product.price) throw new ApiError(ErrorCodes.StoneShortage, "not enough stones");
			p.stones -= product.price;
			user.Items[product.item] = user.Items.GetValueOrDefault(product.item) + product.count;
			return new Dictionary<string, object>
			{
				{ "total_gold", p.gold }, { "total_stone", p.stones }, { "result_item_list", user.Items.ToDictionary(x => x.Key.ToString(), x => x.Value) },
			};
		}
	}
}
