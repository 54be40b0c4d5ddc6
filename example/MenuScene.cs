// The UI side of scene "game", as its scene file would build it: RootUI on "Canvas", its popups, the shop, the level map.
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Inspector;

/// <summary>
/// Builds the menu half of the "game" scene under "Canvas" and wires each script's fields through
/// Inspector.Fill/Set, whose arguments alternate field name and value. Objects are made before the
/// scripts that refer to them, so the order of Build's steps matters.
/// </summary>
public static class MenuScene
{
	static Button Btn(Transform parent, string path, UnityAction click = null)
	{
		Ui<Image>(parent, path);
		Button b = Ui<Button>(parent, path);
		if (click != null) b.onClick.AddListener(click);
		return b;
	}

	static UnityArmatureComponent Arm(Transform parent, string path = "Armature")
	{
		return Ui<UnityArmatureComponent>(parent, path);
	}

	// A popup: Image background on its root; an armature child when its script plays open/close states.
	static T Popup<T>(Transform parent, string name, bool armature = false) where T : PopupBase
	{
		// The Image is requested before the script at the same path, so the popup's root carries
		// its background.
		Ui<Image>(parent, name);
		T p = Ui<T>(parent, name);
		// Only popups whose script plays open/close states pass armature, and they get an
		// "Armature" child stored in the private _armatureComponent field.
		if (armature) Inspector.Set(p, "_armatureComponent", Arm(p.transform));
		return p;
	}

	// A purchase answer: Okay, title and description.
	static T Confirm<T>(Transform parent, string name) where T : PurchaseConfirmPopup
	{
		T p = Popup<T>(parent, name);
		Inspector.Fill(p, "okay", Btn(p.transform, "Okay"), "title", Txt(p.transform, "Title", ""), "description", Txt(p.transform, "Description", ""));
		return p;
	}

	/// <summary>
	/// The indices run from 1 to n, not from 0. Each(3, f) calls f(1), f(2), f(3) in order, and
	/// callers that index a zero-based array subtract 1.
	/// </summary>
	static List<T> Each<T>(int n, System.Func<int, T> make) { return Enumerable.Range(1, n).Select(make).ToList(); }

	static PurchaseSlot Slot(Transform parent, string path)
	{
		Button b = Btn(parent, path);
		// The PurchaseSlot sits on the same path as its button. Its Cost and Quantity texts hang
		// under that button.
		return Ui<PurchaseSlot>(parent, path, "button", b, "costText", Txt(b.transform, "Cost"), "quantityText", Txt(b.transform, "Quantity"));
	}

	static T WinLose<T>(Transform canvas, string name, ShopUI shop, GameInit game) where T : GameWinUI
	{
		T ui = Popup<T>(canvas, name);
		// Each of the three score rows gets an Image, a CanvasGroup and a text at
		// "<part>/Image/Text". For example, "bonus" yields "bonus/Image/Text".
		foreach (string part in new[] { "earning", "bonus", "total" })
		{
			Ui<Image>(ui.transform, part);
			Ui<CanvasGroup>(ui.transform, part);
			Txt(ui.transform, part + "/Image/Text");
		}
		Btn(ui.transform, "Panel/DoubleUp", ui.OnDoubleUpClick);
		Btn(ui.transform, "Replay", ui.Replay);
		// The same shop and GameInit references go to both the win and lose popups. Their buttons
		// list starts empty.
		Inspector.Fill(ui, "upgradeUI", shop, "gameInit", game, "buttons", new List<Button>());
		return ui;
	}

	public static void Build()
	{
		Transform canvas = Ui(null, "Canvas").transform;
		Transform prefabs = Inspector.Make("Prefabs", null, false).transform;
		RootUI root = Inspector.Add<RootUI>(canvas.gameObject);
		// This is looked up rather than created. Scenes runs RoundScene.Build before this method,
		// so a GameInit already exists. Without it, game is null for the popups and RootUI.
		GameInit game = Object.FindObjectOfType<GameInit>();
		// These are bare named sprites that only feed fields: locked/unlocked go to every NodeUI,
		// and bar/bar_on go to ShopInfoPanel's normal and highlighted bars.
		Sprite locked = new Sprite { name = "locked" }, unlocked = new Sprite { name = "unlocked" }, bar = new Sprite { name = "bar" }, barOn = new Sprite { name = "bar_on" };

		Ui<Image>(canvas, "DummyPanel");
		Ui<Image>(canvas, "ParticleSystem");
		Ui<CanvasGroup>(canvas, "FlashBack");
		Transform info = Ui<CanvasGroup>(canvas, "RoundInfo").transform;
		Txt(info, "TitleText", "");
		Txt(info, "DescriptionText", "");

		MainMenuUI menu = Popup<MainMenuUI>(canvas, "MainMenu");
		Txt(Btn(menu.transform, "Play", menu.Play).transform, "Text", "Play");

		// Level map: one container of 16 nodes shows the world chosen by the World_n toggles.
		LevelSelectionUI map = Ui<LevelSelectionUI>(canvas, "LevelSelection");
		RectTransform content = Ui<RectTransform>(map.transform, "Scroll View/Viewport/Content");
		Transform nodes = Ui(content, "LevelContainer").transform;
		// The same 16 nodes are reused for every world. Each node is a button carrying a NodeUI
		// wired to its stars, briefcase, icons and two level labels.
		for (int i = 1; i <= 16; i++)
		{
			// Making "Star<s>/Fill" also makes "Star<s>", which Find then returns. So starIcon
			// holds Star1..Star3, not their Fill children.
			Transform n = Btn(nodes, "Node_" + i).transform;
			GameObject stars = Ui(n, "Stars");
			Inspector.Add<NodeUI>(n.gameObject, "starPlate", stars, "briefcase", Ui(n, "Briefcase"), "weaponIcon", Ui<Image>(n, "Icon"), "upperLayer", Ui<Image>(n, "Upper"),
				"starIcon", Each(3, s => { Ui(stars.transform, "Star" + s + "/Fill", false); return stars.transform.Find("Star" + s); }).ToArray(),
				"lockedNodeIcon", locked, "unlockedIcon", unlocked, "levelTextFieldLeft", Txt(n, "Left/Level", ""), "levelTextFieldCenter", Txt(n, "Level", ""));
		}
		ToggleGroup worlds = Ui<ToggleGroup>(map.transform, "Worlds");
		UnityArmatureComponent share = Arm(map.transform, "Share");
		// Each World_<w> toggle joins the worlds group. Its listener ignores the new value, so
		// onWorldSwitch runs when a toggle turns off as well as on.
		Inspector.Fill(map, "Scroller", Ui<ScrollRect>(map.transform, "Scroll View"), "Content", content, "world", nodes,
			"toggleGroup", worlds, "_shareArmatureComponent", share, "enemyCharIcons", new Sprite[0],
			"shopButton", Btn(map.transform, "Shop", () => root.ShowShopMenu()),
			"facebook", Btn(share.transform, "Facebook", map.ShareViaFacebook), "whatsapp", Btn(share.transform, "WhatsApp", map.ShareViaWhatsApp),
			"worlds", Each(3, w => { Toggle t = Ui<Toggle>(worlds.transform, "World_" + w); t.group = worlds; t.onValueChanged.AddListener(on => map.onWorldSwitch()); return t; }).ToArray());

		PauseUI pause = Popup<PauseUI>(canvas, "PauseUI", true);
		Btn(pause.transform, "Menu", pause.ShowLevelSelection); // buttons[0]: PauseUI enables it once node 1 is cleared
		Btn(pause.transform, "Resume", pause.HideUI);
		Btn(pause.transform, "Replay", pause.Replay);
		Btn(pause.transform, "Settings", pause.Settings);

		// Each settings toggle discards its value and calls the matching Toggle method, so every
		// change flips the setting once.
		GameSettingsUI settings = Popup<GameSettingsUI>(canvas, "GameSettingsUI", true);
		Ui<Toggle>(settings.transform, "Music").onValueChanged.AddListener(on => settings.ToggleMusic());
		Ui<Toggle>(settings.transform, "Sound").onValueChanged.AddListener(on => settings.ToggleSound());
		Ui<Toggle>(settings.transform, "Vibrate").onValueChanged.AddListener(on => settings.ToggleVibrate());
		Btn(settings.transform, "Close", settings.HideUI);
		Btn(settings.transform, "Credits", settings.ShowCredits);
		Btn(settings.transform, "Terms", settings.ShowTerms);

		// Shop: tabs, slots of the chosen tab, item info with Buy/Upgrade, extras (in-app packs), equipment bar with the timed gift.
		ShopUI shop = Popup<ShopUI>(canvas, "ShopUI");
		Transform st = shop.transform;
		string[] tabs = { "Primary", "Secondary", "NPC", "Extras" };
		// i is the lambda's own parameter, so each tab button keeps its own index. The third tab,
		// "NPC", is built with i = 3 and calls OnCategoriesClickHandler(2).
		List<Button> categories = Each(4, i => { Button b = Btn(st, tabs[i - 1], () => shop.OnCategoriesClickHandler(i - 1)); b.gameObject.AddComponent<Animator>(); return b; });
		Btn(st, "Map", shop.OnMapClick);

		ShopInfoPanel panel = Ui<ShopInfoPanel>(st, "InfoPanel");
		Transform pt = panel.transform;
		ShopTutorial tutorial = Ui<ShopTutorial>(st, "Tutorial");
		// The tutorial starts hidden. The Upgrade button's click runs the panel's handler first
		// and then completes tutorial step 0.
		tutorial.gameObject.SetActive(false);
		Button buy = Btn(pt, "Buy", panel.OnBuyClick), upgrade = Btn(pt, "Upgrade", () => { panel.OnUpgradeClick(); tutorial.CompleteStep(0); });
		Inspector.Fill(tutorial, "UpgradeButton", upgrade.transform, "UpgradeButtonParent", pt);
		UnityArmatureComponent preview = Arm(pt, "Preview");
		// The six level bars Level/Bar1..Bar6 form the panel's slots list. The Buy and Upgrade
		// costs and shines sit under their own buttons.
		Inspector.Fill(panel, "baseRect", pt, "levelBase", Ui<RectTransform>(pt, "Level"), "titleText", Txt(pt, "Title", ""), "subTitleText", Txt(pt, "SubTitle", ""),
			"quantityTitleText", Txt(pt, "QuantityTitle", ""), "quantityText", Txt(pt, "Quantity", ""), "levelText", Txt(pt, "Level/Text", ""),
			"descriptionText", Txt(pt, "Description", ""), "slots", Each(6, i => Ui<Image>(pt, "Level/Bar" + i)), "buyButton", buy, "upgradeButton", upgrade,
			"buyTitleText", Txt(buy.transform, "Title", ""), "buyCostText", Txt(buy.transform, "Cost"), "upgradeCostText", Txt(upgrade.transform, "Cost"),
			"maxText", Txt(pt, "Max", ""), "buyShiningAnimation", Ui<Animator>(buy.transform, "Shine"), "upgradeShiningAnimation", Ui<Animator>(upgrade.transform, "Shine"),
			"_shopUI", shop, "_armatureComponent", preview, "_effectArmatureComponent", Arm(pt, "Effect"), "normalBar", bar, "highlightedBar", barOn);

		BuyShopPanel extras = Ui<BuyShopPanel>(st, "BuyPanel");
		Button doubleUp = Btn(extras.transform, "DoubleUp", extras.purchaseDoubleUpCoins);
		// The extras panel holds six purchase slots, Content/Pack1..Pack6, plus a DoubleUp button
		// whose cost text is its child.
		Inspector.Fill(extras, "baseRect", extras.transform, "content", Ui<RectTransform>(extras.transform, "Content"),
			"slots", Each(6, i => Slot(extras.transform, "Content/Pack" + i)), "doubleUpCoins", doubleUp, "costText", Txt(doubleUp.transform, "Cost"));

		NotEnoughCoinsPopup poor = Popup<NotEnoughCoinsPopup>(st, "NotEnoughCoins");
		Txt(poor.transform, "Title", "Not enough coins");
		// The popup is created under the shop and also gets a reference back to it.
		Inspector.Fill(poor, "okay", Btn(poor.transform, "Okay"), "buy", Btn(poor.transform, "Buy"), "shopUI", shop);
		PurchaseConfirmPopup confirm = Confirm<PurchaseConfirmPopup>(st, "PurchaseConfirm");

		// This template lives under Prefabs, not the canvas. The shop receives its SlotsButton as
		// slotButtonRef when the shop is filled.
		Transform slot = Btn(prefabs, "Slot").transform;
		slot.gameObject.AddComponent<Animator>();
		Arm(slot);
		Inspector.Add<SlotsButton>(slot.gameObject, "buyIcon", Ui(slot, "BuyIcon"), "equipButton", Btn(slot, "Equip"), "unEquipButton", Btn(slot, "UnEquip"));

		Button card = Btn(prefabs, "EquipCard");
		card.gameObject.AddComponent<Animator>();
		// The listener is bound to the CardEquipButton added on the same line, so clicking the
		// card calls that component's Remove. The card then becomes the equipment handler's
		// equipButton.
		card.onClick.AddListener(card.gameObject.AddComponent<CardEquipButton>().Remove);

		NotificationGift gift = Ui<NotificationGift>(canvas, "NotificationGift");
		// The Image is added straight onto the gift's root object. Its two card buttons, each with
		// an armature and text, are stored as GameObjects.
		Inspector.Fill(gift, "_armatureComponent", Arm(gift.transform), "image", gift.gameObject.AddComponent<Image>(), "closeButton", Btn(gift.transform, "Close", gift.Close),
			"cardFlipObjects", Each(2, i => { Button b = Btn(gift.transform, "Card" + i); Arm(b.transform); Txt(b.transform, "Text", ""); return b.gameObject; }));

		EquipmentHandler equipment = Ui<EquipmentHandler>(st, "Equipment");
		Ui<RectTransform>(equipment.transform, "Scroll View/Viewport/Content");
		Button briefcase = Btn(equipment.transform, "BrifcaseHolder", equipment.Claim);
		// Clicking the briefcase holder calls equipment.Claim. Its armature and timer text are
		// children of that button.
		Inspector.Fill(equipment, "briefcaseButton", briefcase, "_armatureComponent", Arm(briefcase.transform), "timerText", Txt(briefcase.transform, "Timer", ""),
			"equipButton", card, "notificationGift", gift, "rootUI", root, "equipedItems", new List<string>());

		// The shop is filled last because its fields need the panel, extras, popups, tutorial and
		// slot template built above.
		Inspector.Fill(shop, "baseImage", Ui<RectTransform>(st, "Base"), "_categories", categories, "content", Ui(st, "Scroll View/Viewport/Content").transform,
			"slotButtonRef", slot.GetComponent<SlotsButton>(), "coinPurchase", Btn(st, "CoinPurchase"), "potionPurchase", Btn(st, "PotionPurchase"),
			"coinsText", Txt(st, "Coins"), "titleText", Txt(st, "Title", ""), "potionText", Txt(st, "Potions"), "shopInfoPanel", panel, "buyShopPanel", extras,
			"notEnoughCoins", poor, "purchaseConfirmPopup", confirm, "shopTutorial", tutorial);

		GameWinUI win = WinLose<GameWinUI>(canvas, "GameWin", shop, game);
		Btn(win.transform, "Next", win.HideUI);
		// Win and lose share the WinLose layout. Win adds Next to hide itself; lose keeps its Play
		// button as playButton and adds Map.
		GameLoseUI lose = WinLose<GameLoseUI>(canvas, "GameLose", shop, game);
		Inspector.Fill(lose, "playButton", Btn(lose.transform, "Play", lose.HideUI));
		Btn(lose.transform, "Map", lose.ShowLevelSelection);

		CoinsDoubleUpUI doubled = Popup<CoinsDoubleUpUI>(canvas, "CoinsDoubleUpUI");
		Inspector.Fill(doubled, "coinsText", Txt(doubled.transform, "Coins"));
		Btn(doubled.transform, "Close", doubled.HideUI);
		// The wheel gets only a popup background and script, with no children or fields.
		Popup<WheelOfFortune>(canvas, "WheelOfFortune");

		DailyBonusUI bonus = Popup<DailyBonusUI>(canvas, "DailyBonusUI", true);
		Transform bt = bonus.transform;
		Arm(bt, "Panel/Daily_Bonus1_Banner");
		Transform rewards = Ui(bt, "FadeBg/rewards").transform;
		Ui<Image>(bt, "FadeBg");
		Arm(rewards);
		Txt(rewards, "Text", "");
		Arm(bt, "FadeBg/BriefCase");
		// Arguments are evaluated left to right. The textFields list therefore creates
		// "Panel/Left/Day" before bt.Find("Panel/Left") runs; otherwise Find would return null and
		// .gameObject would throw.
		Inspector.Fill(bonus, "textFields", new List<Text> { Txt(bt, "Panel/Left/Day", ""), Txt(bt, "Panel/Day", ""), Txt(bt, "Panel/NextDay", "") },
			"earnMoreText", Txt(bt, "Panel/EarnMore", ""), "leftDisplay", bt.Find("Panel/Left").gameObject, "dummyBriefcase", Ui(bt, "Panel/Briefcase"),
			"crossButton", Btn(bt, "Close", bonus.Hide), "extraHidingPool", new List<Transform>());
		Btn(bt, "Claim", bonus.Claim);

		// The continue offer when the farmer falls, its mini-shop of potion packs and their purchase answer.
		ContinueUI cont = Popup<ContinueUI>(canvas, "ContinueUI");
		Button pay = Btn(cont.transform, "Buy");
		// No click listeners are added to the continue offer's Buy and Watch buttons here, only
		// the field references.
		Inspector.Fill(cont, "meter", Ui<Image>(cont.transform, "Meter"), "buyButton", pay, "watchButton", Btn(cont.transform, "Watch"), "buyCost", Txt(pay.transform, "Cost"));
		MiniShopUI mini = Popup<MiniShopUI>(canvas, "MiniShop");
		Inspector.Fill(mini, "slots", Each(3, i => Slot(mini.transform, "Pack" + i)));
		Btn(mini.transform, "Close", mini.Closepopup);
		PotionPurchaseConfirmPopup potionConfirm = Confirm<PotionPurchaseConfirmPopup>(canvas, "PotionPurchaseConfirm");

		// RootUI is filled only after every popup it refers to exists.
		Inspector.Fill(root, "shopUI", shop, "miniShopUI", mini, "potionPurchaseConfirmPopup", potionConfirm, "game", game);
		Inspector.Set(game, "rootUI", root); // the round's side, built first, refers to the UI
	}
}
