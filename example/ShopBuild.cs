// The shop panel, as both scenes hold it: 5 boosts, 9 store packs, the no-ads item and the info label.
using UnityEngine;
using static Build;

public static class ShopBuild
{
	public static Shop Make(GameObject anchor, GameObject shopObject)
	{
		Shop shop = shopObject.AddComponent<Shop>();
		// Build.Make is written out because, inside ShopBuild, a bare Make means this class's own
		// Make.
		GameObject panel = Build.Make("Panel - Shop", anchor, active: false);
		shop.shoppanel = panel;
		// shoppanel and shopPanel both get the same panel object.
		shop.shopPanel = panel;
		GameObject score = Build.Make("Score - Label", panel);
		shop.Shop_Count_Stars = Label("UILabel - Shop Count Stars", score);
		shop.Shop_Count_Keys = Label("UILabel - Shop Count Keys", score);
		shop.shopboostpanel = Build.Make("Boosts", panel);
		shop.shoppersonpanel = Build.Make("Characters", panel);
		shop.shopstorepanel = Build.Make("Store", panel);
		// Boosts get ids 0 to 4 and store packs ids 0 to 8. Characters get an empty array rather
		// than null.
		shop.ShopBoosts = new ShopItem[5];
		for (int i = 0; i < 5; i++)
			shop.ShopBoosts[i] = Item("Boost " + i, shop.shopboostpanel, shop, ShopItem.ShopSection.boosts, i);
		shop.ShopCharacters = new ShopItem[0];
		shop.ShopStore = new ShopItem[9];
		for (int i = 0; i < 9; i++)
			shop.ShopStore[i] = Item("Store " + i, shop.shopstorepanel, shop, ShopItem.ShopSection.store, i);
		// Only store item 8 gets a title; every other title label stays empty.
		shop.ShopStore[8].TitleLabel.text = "Double stars";
		// The no-ads item is kept in none of the shop's arrays; it reaches the shop only through
		// its localshop field.
		Item("No Ads", panel, shop, ShopItem.ShopSection.no_ads, 0);
		shop.infolabel = Label("Info", panel);
		shop.shop_record_url = Server + "add_buy_record.php";
		return shop;
	}

	static ShopItem Item(string name, GameObject parent, Shop shop, ShopItem.ShopSection section, int id)
	{
		// Each item gets four labels and two sprites as children, all linked back to the shop.
		GameObject go = Build.Make(name, parent);
		ShopItem item = go.AddComponent<ShopItem>();
		item.localshop = shop;
		item.section = section;
		item.idItemInList = id;
		item.TitleLabel = Label("Title", go);
		item.CostLabel = Label("Cost", go);
		item.BuyLabel = Label("Buy", go);
		item.LevelsLabel = Label("Levels", go);
		item.ItemSprite = Sprite("Sprite", go);
		item.CurrencySprite = Sprite("Currency", go);
		return item;
	}
}
