// Jobs 9-17 (the shop), run through the scenes the example builds, and the Weapon rules they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

public class ShopJobsTests
{
	/// <summary>
	/// C is the tab's slot list, P is the info panel, and E is the equipped-secondary list. Each
	/// ends in '/' so a child name can be appended.
	/// </summary>
	const string C = "Canvas/ShopUI/Scroll View/Viewport/Content/", P = "Canvas/ShopUI/InfoPanel/", E = "Canvas/ShopUI/Equipment/Scroll View/Viewport/Content/";

	static int Coins { get { return GameData.Instance.Coins; } }
	static Weapon W(string name) { return WeaponsManager.Instance.GetWeaponByName(name); }

	// A save past the world-one tutorial with nodes 1..level unlocked; Play leads to the map (at level 3 to the shop tutorial).
	static string Boot(int level = 4, string sql = "")
	{
		// bool.ToString writes 'True' or 'False', so only level 3 leaves the shop tutorial
		// unfinished. The extra SQL runs last, so it can override the 20000 coins.
		string folder = Harness.SaveAfterTutorial("UPDATE GameSettings SET coins = 20000, shop_tutorial_finished = '" + (level != 3) + "'; UPDATE Node SET locked = 'False' WHERE id <= " + level + ";" + sql);
		ClickPlay();
		return folder;
	}

	// Clicks Play on the main menu that Harness.Start waited for, then lets what it opens finish opening.
	static void ClickPlay()
	{
		Harness.ClickWhenReady("Canvas/MainMenu/Play", 5);
		// Gives the screen that Play opened one second to finish opening.
		Harness.Run(1);
	}

	static void OpenShop(string sql = "")
	{
		Boot(4, sql);
		Harness.ClickWhenReady("Canvas/LevelSelection/Shop", 5);
		Harness.Run(0.5f);
	}

	static string[] Slots(string path = C)
	{
		// Returns the content object's child names in hierarchy order. The trailing '/' is trimmed
		// so Find gets the object's own path.
		return Harness.Find(path.TrimEnd('/')).transform.Cast<Transform>().Select(t => t.name).ToArray();
	}

	[Fact]
	public void Job09_TabsBuildTheirSlotsAndASlotFillsTheInfoPanel()
	{
		OpenShop();
		Assert.Equal(new[] { "Shotgun", "Handgun", "Mp5", "M29", "GrenadeLauncher", "Sniper" }, Slots());
		Assert.Equal("Shotgun", Harness.Text(P + "Title"));
		// The Shotgun's Buy button offers a Bigger Clip for 200, and its upgrade costs 300.
		Assert.Equal("Bigger Clip 200 300", Harness.Text(P + "Buy/Title") + " " + Harness.Text(P + "Buy/Cost") + " " + Harness.Text(P + "Upgrade/Cost"));
		Harness.Click("Canvas/ShopUI/Secondary");
		Assert.Equal(new[] { "Moltov", "Kamikaze Bee", "Penguin", "Elephant", "Drum" }, Slots());
		Harness.Click("Canvas/ShopUI/NPC");
		Assert.Equal(new[] { "Chicken", "Pig" }, Slots());
		Harness.Click(C + "Pig");
		// A locked NPC offers Unlock at its 3000 price.
		Assert.Equal("Pig Unlock 3000 Shoots the enemies", Harness.Text(P + "Title") + " " + Harness.Text(P + "Buy/Title") + " " + Harness.Text(P + "Buy/Cost") + " " + Harness.Text(P + "Description"));
		Harness.Click("Canvas/ShopUI/Extras");
		Assert.Equal("Extras", Harness.Text("Canvas/ShopUI/Title"));
		Assert.Equal("2500", Harness.Text("Canvas/ShopUI/BuyPanel/Content/Pack1/Quantity"));
	}

	[Fact]
	public void Job10_UnlockAWeaponWithExactlyItsPrice()
	{
		// The coins are set to exactly the Handgun's price of 500.
		OpenShop("UPDATE GameSettings SET coins = 500");
		Harness.Click(C + "Handgun");
		Assert.Equal(500, W("Handgun").BuyCost);
		Assert.NotNull(Harness.Find(C + "Handgun/BuyIcon"));
		Harness.Click(P + "Buy");
		Harness.Run(0.5f);
		Assert.Equal(0, Coins);
		Assert.Equal("0", Harness.Text("Canvas/ShopUI/Coins"));
		Assert.Null(Harness.Find(C + "Handgun/BuyIcon"));
		// The unlocked Handgun is recorded at id 2 and placed in the free primary slot 2.
		Assert.Equal("Handgun", Harness.Query("SELECT name FROM Unlocked_Weapon WHERE id = 2"));
		Assert.Equal("Handgun", Harness.Query("SELECT primary_weapon_2 FROM Player"));
		// Once unlocked, the Buy button's title changes from Unlock to Buy.
		Assert.Equal("Buy", Harness.Text(P + "Buy/Title"));
	}

	[Fact]
	public void Job11_BiggerClipAndAmmo()
	{
		OpenShop();
		Assert.Equal(200, W("Shotgun").RequiredCoinsForAmmoCountChange);
		Harness.Click(P + "Buy");
		Assert.Equal(19800, Coins);
		// The clip level is stored as the string "1" inside the weapon's extra JSON.
		Assert.Contains("\"current_level\":\"1\"", Harness.Query("SELECT extra FROM Weapons WHERE id = 1"));
		Assert.Equal("8", Harness.Text(P + "Quantity"));
		Harness.Click("Canvas/ShopUI/Secondary");
		Harness.Click(C + "Penguin");
		// The price is read before buying, because buying changes it.
		int price = W("Penguin").RequiredCoinsForAmmoCountChange;
		Harness.Click(P + "Buy");
		Assert.Equal(19800 - price, Coins);
		Assert.Equal("4", Harness.Query("SELECT counts FROM Weapons WHERE name = 'Penguin'"));
		Assert.Equal("4", Harness.Text(P + "Quantity"));
		Harness.Click(P + "Upgrade"); // ammo is priced by the weapon's level
		// After the upgrade, the next ammo price is 42.
		Assert.Equal("42", Harness.Text(P + "Buy/Cost"));
	}

	[Fact]
	public void Job12_UpgradeAWeapon()
	{
		OpenShop();
		// The upgrade price is read before clicking, because the upgrade raises it.
		int price = W("Shotgun").RequiredCoinsForLevelupgrade;
		Harness.Click(P + "Upgrade");
		Assert.Equal(20000 - price, Coins);
		Assert.Equal("1", Harness.Query("SELECT currentLevel FROM Weapons WHERE id = 1"));
		// currentLevel 1 is shown as Level: 2, and the next upgrade costs 600.
		Assert.Equal("Level: 2 600", Harness.Text(P + "Level/Text") + " " + Harness.Text(P + "Upgrade/Cost"));
	}

	[Fact]
	public void Job13_UnlockAndUpgradeAnNpc()
	{
		OpenShop();
		Harness.Click("Canvas/ShopUI/NPC");
		Harness.Click(C + "Pig");
		NPCCharacter pig = NPCManager.Instance.GetNpcCharacterByName("Pig");
		Harness.Click(P + "Buy");
		Assert.Equal(20000 - 3000, Coins);
		Assert.Equal("True", Harness.Query("SELECT unlocked FROM Npc WHERE name = 'Pig'"));
		Assert.True(CardFoundHandler.Instance.AnimationRunning);
		Assert.Equal("Pig", Harness.Text("CardFoundHandler/Title"));
		Assert.True(Harness.RunUntil(() => !CardFoundHandler.Instance.AnimationRunning, 10));
		// BuyCost is read only after the unlock and before the upgrade is clicked.
		int price = pig.BuyCost; // from Npc.data level_0 once unlocked
		Assert.Equal("800", Harness.Text(P + "Upgrade/Cost"));
		Harness.Click(P + "Upgrade");
		// 17000 is what remains after the 3000 unlock.
		Assert.Equal(17000 - price, Coins);
		Assert.Equal("1", Harness.Query("SELECT level FROM Npc WHERE name = 'Pig'"));
		Assert.Equal("1600", Harness.Text(P + "Upgrade/Cost"));
		Harness.Run(0.5f);
		// The NPC's Level panel keeps its anchored position after the upgrade.
		Assert.Equal(new Vector2(0, -15), Harness.Find(P + "Level").GetComponent<RectTransform>().anchoredPosition); // an NPC's level bars stay in its place
	}

	[Fact]
	public void Job14_NotEnoughCoinsLeadsToTheExtras()
	{
		// The player has 499 coins, one short of the Handgun's 500. The Mp5 is unlocked holding
		// 300 ammo.
		OpenShop("UPDATE GameSettings SET coins = 499; INSERT INTO Unlocked_Weapon VALUES (3, 'Mp5'); UPDATE Weapons SET counts = 300 WHERE id = 3");
		Harness.Click(C + "Mp5");
		// Buy cannot be clicked, because the Mp5 already holds its maximum ammo.
		Assert.False(Harness.Clickable(P + "Buy")); // it holds the most ammo it can
		Harness.Click(C + "Handgun");
		Harness.Click(P + "Buy");
		// The failed purchase neither charges coins nor unlocks the weapon.
		Assert.Equal(499, Coins);
		Assert.False(WeaponsManager.Instance.isUnlocked("Handgun"));
		Harness.ClickWhenReady("Canvas/ShopUI/NotEnoughCoins/Buy", 5);
		Harness.Run(0.5f);
		// The NotEnoughCoins popup's Buy switches to the Extras tab and closes the popup.
		Assert.Equal("Extras", Harness.Text("Canvas/ShopUI/Title"));
		Assert.Null(Harness.Find("Canvas/ShopUI/NotEnoughCoins"));
	}

	[Fact]
	public void Job15_EquipAndUnequipBySlotAndCard()
	{
		OpenShop();
		Harness.Click("Canvas/ShopUI/Secondary");
		// The equipped list starts with the save's two secondaries, in slot order.
		Assert.Equal(new[] { "Penguin", "Kamikaze Bee" }, Slots(E));
		Harness.Click(C + "Penguin");
		Harness.ClickWhenReady(C + "Penguin/UnEquip", 5);
		Assert.Equal("", Harness.Query("SELECT ifnull(secondary_weapon_1, '') FROM Player"));
		// Clicking an equipped entry unequips it, just as the card's UnEquip button does.
		Harness.Click(E + "Kamikaze Bee");
		Assert.Equal("", Harness.Query("SELECT ifnull(secondary_weapon_2, '') FROM Player"));
		Assert.Empty(Slots(E));
		// Equipping the Penguin again fills the free first secondary slot.
		Harness.ClickWhenReady(C + "Penguin/Equip", 5);
		Assert.Equal("Penguin", Harness.Query("SELECT secondary_weapon_1 FROM Player"));
		Assert.Equal(new[] { "Penguin" }, Slots(E));
	}

	[Fact]
	public void Job16_ExtrasPurchaseFailsUnpaidAndCreditsWhenPaid()
	{
		OpenShop();
		Harness.Click("Canvas/ShopUI/Extras");
		string[] buys = { "Content/Pack1", "Content/Pack4", "DoubleUp" };
		// The first three purchases are unpaid and must fail, and the next three are paid. buys[i
		// % 3] runs through Pack1, Pack4 and DoubleUp twice.
		for (int i = 0; i < 6; i++)
		{
			Billing.TestPaysNextPurchase = i >= 3;
			Harness.ClickWhenReady("Canvas/ShopUI/BuyPanel/" + buys[i % 3], 5);
			Assert.Equal(i >= 3 ? "Success" : "Failed", Harness.Text("Canvas/ShopUI/PurchaseConfirm/Title"));
			Harness.ClickWhenReady("Canvas/ShopUI/PurchaseConfirm/Okay", 5);
			Harness.Run(0.5f);
		}
		// Only the paid round credits anything: 20000 plus Pack1's 2500.
		Assert.Equal(22500, Coins);
		Assert.Equal(13, GameData.Instance.Potions);
		Assert.True(GameData.Instance.Mode2X);
		// Once DoubleUp is bought, its button is disabled.
		Assert.False(Harness.Find("Canvas/ShopUI/BuyPanel/DoubleUp").GetComponent<Button>().IsInteractable());
	}

	[Fact]
	public void Job16_ContinueMiniShopFailsUnpaidAndCreditsWhenPaid()
	{
		// With 0 potions and health 5, the round reaches the continue popup with nothing to pay.
		Boot(4, "UPDATE GameSettings SET potions = 0; UPDATE Player SET total_health = 5");
		Harness.ClickWhenReady("Canvas/LevelSelection/Scroll View/Viewport/Content/LevelContainer/Node_1", 5);
		Assert.True(Harness.RunUntil(() => Harness.Find("Canvas/ContinueUI/Buy") != null, 20), Harness.Log.ToString());
		// Buy with 0 potions opens the mini-shop.
		Harness.ClickWhenReady("Canvas/ContinueUI/Buy", 5);
		for (int i = 0; i < 2; i++)
		{
			Billing.TestPaysNextPurchase = i == 1;
			Harness.ClickWhenReady("Canvas/MiniShop/Pack1", 5);
			Assert.Equal(i == 1 ? "Success" : "Failed", Harness.Text("Canvas/PotionPurchaseConfirm/Title"));
			// Potions stay 0 after the unpaid Pack1 and reach 9 after the paid one.
			Assert.Equal(i * 9, GameData.Instance.Potions);
			Harness.ClickWhenReady("Canvas/PotionPurchaseConfirm/Okay", 5);
			Harness.Run(0.5f);
		}
		Assert.Null(Harness.Find("Canvas/MiniShop"));
		// After the paid purchase, neither the mini-shop nor the lose screen is left open.
		Assert.Null(Harness.Find("Canvas/GameLose"));
	}

	[Fact]
	public void Job17_ShopTutorialAtUserLevelThree()
	{
		// Boot(3) leaves the shop tutorial unfinished, so Play opens it.
		string folder = Boot(3);
		Assert.Equal(3, GameData.Instance.UserLevel);
		Harness.ClickWhenReady("Canvas/ShopUI/Tutorial/Upgrade", 5);
		Assert.Null(Harness.Find("Canvas/ShopUI/Tutorial"));
		Assert.NotNull(Harness.Find(P + "Upgrade"));
		// The tutorial's Upgrade raises the Shotgun's currentLevel to 1.
		Assert.Equal("1", Harness.Query("SELECT currentLevel FROM Weapons WHERE id = 1"));
		// Restarts from the same save folder, so the outcome has to have been stored in the save.
		Harness.Start(folder);
		ClickPlay();
		Assert.True(GameData.Instance.ShopTutorialFinished);
		Assert.Null(Harness.Find("Canvas/ShopUI"));
		// With the tutorial marked finished, Play leads to the map instead of the shop.
		Assert.NotNull(Harness.Find("Canvas/LevelSelection"));
	}

	static Weapon Make(int id, int count, int level, string extra = "{}")
	{
		// Builds a Weapon with a given id, count and level. The upgrade prices 100..600 come one
		// per level, and BuyCost is 700.
		return new Weapon(id, "W", true, "", "", count, level, 0, 0, 0, 0, 0, 0, 0, 100, 200, 300, 400, 500, 600,
			0, "{\"0\":4,\"1\":5}", 200, 10, false, 6, 700, extra);
	}

	/// <summary>
	/// Level L upgrades for 100 * (L + 1) up to level 5, and level 6 can no longer be upgraded.
	/// Ammo costs 40 at level 0, 50 at level 1, and 10 at levels 2 and 5. A count of 190 can still
	/// grow, and 191 cannot.
	/// </summary>
	[Theory]
	[InlineData(30, 0, 40, true, 100, true)]
	[InlineData(190, 1, 50, true, 200, true)]
	[InlineData(191, 2, 10, false, 300, true)]
	[InlineData(0, 5, 10, true, 600, true)]
	[InlineData(0, 6, 10, true, 0, false)]
	public void WeaponPricesAndLimits(int count, int level, int ammoPrice, bool canCount, int upgradePrice, bool canLevel)
	{
		Weapon w = Make(2, count, level);
		Assert.Equal(new object[] { ammoPrice, canCount, upgradePrice, canLevel, 700 },
			new object[] { w.RequiredCoinsForAmmoCountChange, w.CanUpgradeCount, w.RequiredCoinsForLevelupgrade, w.CanUpgradeLevel, w.BuyCost });
	}

	[Theory]
	[InlineData(0, 200, true)]
	[InlineData(2, 800, true)]
	[InlineData(3, 0, false)]
	public void ShotgunClipPricesEndAtTheLastPrice(int clipLevel, int price, bool canCount)
	{
		// The clip prices are "200,400,800". Clip level 0 costs 200 and clip level 2 costs 800.
		// Clip level 3 is past the list, so it costs 0 and cannot be bought.
		Weapon w = Make(1, 9999, 0, "{\"secondary_weapon\":{\"current_level\":\"" + clipLevel + "\",\"prices\":\"200,400,800\"}}");
		Assert.Equal(price, w.RequiredCoinsForAmmoCountChange);
		Assert.Equal(canCount, w.CanUpgradeCount);
	}

	[Fact]
	public void AShotgunWithoutClipPricesOrExtraDataOffersNoClip()
	{
		Weapon w = Make(1, 9999, 0, "{\"secondary_weapon\":{\"current_level\":\"0\"}}");
		Assert.Equal(0, w.RequiredCoinsForAmmoCountChange);
		Assert.False(w.CanUpgradeCount);
		// With null extra data, TotalQuever is the constructor's 6.
		Assert.Equal(6, Make(1, 9999, 0, null).TotalQuever);
	}

	[Fact]
	public void SettingCountUnlocksAWeaponAndSlotsItWhileASlotIsFree()
	{
		Harness.Start();
		string player = "SELECT primary_weapon_1 || ',' || ifnull(primary_weapon_2, '-') || ',' || secondary_weapon_1 || ',' || secondary_weapon_2 || ',' || ifnull(secondary_weapon_3, '-') FROM Player";
		W("Handgun").Count = 5;
		W("Mp5").Count = 5;
		W("Elephant").Count = 2;
		W("Drum").Count = 1;
		W("Penguin").Count = 7;
		// Handgun fills the free primary_weapon_2 and Elephant the free secondary_weapon_3. Mp5
		// and Drum find no free slot of their kind.
		Assert.Equal("Shotgun,Handgun,Penguin,Kamikaze Bee,Elephant", Harness.Query(player));
		// Each weapon is unlocked in the order its Count was set, after the save's three.
		Assert.Equal("Shotgun,Penguin,Kamikaze Bee,Handgun,Mp5,Elephant,Drum", string.Join(",", Harness.Database.ExecuteQuery("SELECT name FROM Unlocked_Weapon").Rows.Select(r => r["name"])));
		// The ORDER BY key id IN (7) is 1 only for id 7, so that row sorts last and the rest
		// follow id order. This lines the counts up with the order they were set in.
		Assert.Equal("5,5,2,1,7", string.Join(",", Harness.Database.ExecuteQuery("SELECT counts FROM Weapons WHERE id IN (2, 3, 8, 9, 7) ORDER BY id IN (7), id").Rows.Select(r => r["counts"])));
		W("Shotgun").Count = 3;
		// The Shotgun's count stays 9999, so setting it to 3 has no effect.
		Assert.Equal("9999", Harness.Query("SELECT counts FROM Weapons WHERE id = 1"));
	}
}
