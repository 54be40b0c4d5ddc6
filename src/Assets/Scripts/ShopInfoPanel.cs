/*
 * Drives the shop's item detail panel. When a SlotsButton raises Selected, OnSlotSelected stores
 * the item name, category and slot, plays that item's DragonBones animation, looks the item up in
 * WeaponsManager or NPCManager, and fills the texts through ShowInfo. DisplayButton then picks
 * which of the buy and upgrade buttons show, where they slide, whether buy is clickable and
 * whether each shine runs. The click handlers read the stored _categorie and _itemName, spend
 * GameData coins, change the item and redraw the same texts and buttons. When coins fall short
 * they raise NotEnoghCoins with a reason tag instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DragonBones;

/// <summary>
/// Shop information.
/// </summary>
public class ShopInfoPanel : MonoBehaviour
{
	// Show or hide the shop information
	public bool Activate {
		get {
			return this.gameObject.activeSelf;
		}

		// Setting only tweens baseRect's scale over 0.25 s: to 1 after a 0.1 s delay, or to 0 at
		// once. It never activates or deactivates the GameObject, and does nothing when baseRect
		// is missing.
		set {
			if (value)
			{
				if(baseRect != null) {
					baseRect.DOScale(1, 0.25f).SetEase(Ease.InOutExpo).SetDelay(0.1f);
				}
			}
			else 
			{
				if(baseRect != null) {
					baseRect.DOScale(0, 0.25f).SetEase(Ease.InOutExpo);
				}
			}
		}
	}

	/// <summary>
	/// Raised with "weapon_purchase", "weapon_upgrade", "npc_purchase" or "npc_upgrade" when a cost
	/// exceeds GameData.Instance.Coins; each Invoke is skipped when nobody subscribed.
	/// </summary>
	public static event ShopInfoPanelEvent NotEnoghCoins;

	[SerializeField]
	private RectTransform baseRect; //Item Info Panel rect

	[SerializeField]
	private RectTransform levelBase; // Level indication

	[SerializeField]
	protected Text titleText; // Item name

	[SerializeField]
	protected Text subTitleText; // Item Subtitle

	[SerializeField]
	protected Text quantityTitleText; // Qunatity title (Upgrade or rechange)

	[SerializeField]
	protected Text quantityText; // Item quantity

	[SerializeField]
	protected Text levelText; // Level text

	[SerializeField]
	protected Text descriptionText; // Description text

	[SerializeField]
	protected List<Image> slots; // The bars list (indicate level)

	[SerializeField]
	protected Button buyButton; // Buy button

	[SerializeField]
	protected Button upgradeButton; // Upgrade button

	[SerializeField]
	protected Text buyTitleText; // Buy button title

	[SerializeField]
	protected Text buyCostText; // Buy button cost

	[SerializeField]
	protected Text upgradeCostText; // Upgrade button cost

	/// <summary>
	/// DisplayButton writes "Maximum" here when the ammo count is capped and clears it otherwise;
	/// UpgradeWeapon reads it back as that flag.
	/// </summary>
	[SerializeField]
	protected Text maxText; // Null text for specific cases

	[SerializeField]
	private Animator buyShiningAnimation; // Buy light shining

	[SerializeField]
	private Animator upgradeShiningAnimation; // Upgrade light shining

	private int _categorie; // By default -> 0 Weapon -> 1 NPCCharacters -> 2 Items -> 3
	private string _itemName; // Seleceted shop item name

	[SerializeField]
	private ShopUI _shopUI;

	[SerializeField]
	private DragonBones.Animation animator;

	[SerializeField]
	private DragonBones.Animation effectAnimator;

	[SerializeField]
	private UnityArmatureComponent _armatureComponent;

	[SerializeField]
	private UnityArmatureComponent _effectArmatureComponent;

	/// <summary>
	/// Slot button from the last selection; the purchase methods notify it after an unlock.
	/// </summary>
	private SlotsButton slot;

	[SerializeField]
	private Sprite normalBar, highlightedBar;

	[SerializeField]
	private AudioClip purchaseSound;

	/// <summary>
	/// Both places buy at x -147 and upgrade at x 147, a lone button slides to x 0, and a hidden
	/// button is parked at its side position.
	/// </summary>
	public enum ButtonState {
		OnlyBuy,
		OnlyUpgrade,
		Both,
		None
	}

	private void Awake() {
		// Selected is static, so OnDestroy must remove this handler or the event keeps calling a
		// destroyed panel.
		SlotsButton.Selected += OnSlotSelected; // Subscribing for slot selection
	}

	void OnSlotSelected(string itemName, int categorie, int index, SlotsButton slot) 
	{ 
		// Cleared first so a "Maximum" from the previous item does not carry over, since
		// UpgradeWeapon treats a non-empty maxText as the capped state.
		maxText.text = string.Empty;

		// Animation handles are fetched lazily on the first selection; the effect armature is
		// hidden then and only shown by PlayEffectUpgrade.
		if(animator== null)
			animator = _armatureComponent.armature.animation;

		if(effectAnimator==null) 
		{
			effectAnimator = _effectArmatureComponent.armature.animation;
			_effectArmatureComponent.gameObject.SetActive(false);
		}
				
		this.slot = slot;

		_categorie = categorie; /// current shop category
		_itemName = itemName;

		// The item name is used directly as the DragonBones animation name.
		animator.Play(_itemName); /// plays dragonbone animation based on the name of selected shop item
				
		// Categories 0 and 1 both resolve to a Weapon, and 2 to an NPCCharacter. Category 3 only
		// gets the cleared maxText and the animation, so the previous item's texts and buttons
		// stay.
		switch (categorie)
		{
			case 0:
			case 1:
				Weapon weapon = WeaponsManager.Instance.GetWeaponByName(itemName);
				bool isWeaponUnlocked = WeaponsManager.Instance.isUnlocked(weapon.Name);
				string countText = weapon.Count.ToString();			

				// Weapon Id 1 always gets "Bigger Clip", and other weapons read "Buy" once
				// unlocked and "Unlock" before. PurchaseWeapon later branches on this exact title.
				if(weapon.Id != 1 && isWeaponUnlocked) {
					buyTitleText.text = "Buy";	
				}
				else if (weapon.Id == 1) {
					buyTitleText.text = "Bigger Clip";	
				}
				else {
					buyTitleText.text = "Unlock";
				}
				
				if(!isWeaponUnlocked) {
					buyCostText.text = weapon.BuyCost.ToString();
					upgradeCostText.text = "0";
					DisplayButton(ButtonState.OnlyBuy, weapon.BuyCost);
				}				
				else {					
					buyCostText.text = weapon.RequiredCoinsForAmmoCountChange.ToString();
					upgradeCostText.text = weapon.RequiredCoinsForLevelupgrade.ToString();
					
					// The three tests below have disjoint conditions, so at most one overrides
					// Both. Ammo cost "0" with CanUpgradeLevel true gives OnlyUpgrade; cost 30
					// with CanUpgradeLevel false gives OnlyBuy; a non-zero cost with level
					// upgrades left stays Both.
					ButtonState state = ButtonState.Both;

					if (buyCostText.text == "0" && !weapon.CanUpgradeLevel)
					{
						state = ButtonState.None;
					}

					if (buyCostText.text == "0" && weapon.CanUpgradeLevel) {
						state = ButtonState.OnlyUpgrade;
					}

					if (buyCostText.text != "0" && !weapon.CanUpgradeLevel)
					{
						state = ButtonState.OnlyBuy;
					}

					/// checks if a weapon's current quantity is max or not
					bool canUpgradeQuantity = weapon.CanUpgradeCount;

					// When the count is capped, the title is blanked, the cost is forced to "0",
					// and DisplayButton gets disablePurchase true. That shows "Maximum", hides the
					// cost and makes a visible buy button non-interactable.
					if (canUpgradeQuantity)
					{
						buyCostText.text = weapon.RequiredCoinsForAmmoCountChange.ToString();
					}
					else
					{
						buyTitleText.text = string.Empty;
						buyCostText.text = "0";
					}
					DisplayButton(state, weapon.RequiredCoinsForAmmoCountChange, weapon.RequiredCoinsForLevelupgrade, !canUpgradeQuantity);
				}
				ShowInfo(categorie, itemName, weapon.SubTitle, countText, weapon.CurrentLevel, weapon.Description);				
				break;
			case 2:
				NPCCharacter character = NPCManager.Instance.GetNpcCharacterByName(itemName);
				bool isNPCUnlocked = NPCManager.Instance.isUnlocked(itemName);
				
				if (isNPCUnlocked)
				{
					// Levels 0 to 5 can still be upgraded, each time for BuyCost. At level 6 both
					// buttons hide.
					if (character.Level < 6)
					{
						DisplayButton(ButtonState.OnlyUpgrade, 0, character.BuyCost);
						upgradeCostText.text = character.BuyCost.ToString();
					}
					else
					{
						upgradeCostText.text = "0";
						DisplayButton(ButtonState.None);
					}
				}
				else
				{
					buyTitleText.text = "Unlock";
					buyCostText.text = character.BuyCost.ToString();
					DisplayButton(ButtonState.OnlyBuy, character.BuyCost);
				}
				// "NPC" is a marker that ShowInfo checks to move the level block and blank the
				// quantity texts.
				ShowInfo(categorie, itemName, character.SubTitle, "NPC", character.Level, character.Description);			
				break;
			case 3:
				break;
		}
	}

	void ShowInfo(int categorie, string title, string subTitle, string quantity, int level, string description)
	{
		titleText.text = title;
		subTitleText.text = subTitle;
		
		if (quantity == "NPC")
		{
			// The "NPC" marker slides the level block to x 0; any other quantity puts it at x 142.
			levelBase.DOAnchorPos(new Vector2(0, -15), 0.25f);
		}
		else
		{
			levelBase.DOAnchorPos(new Vector2(142, -15), 0.25f);		
		}
		// The level shows one-based, so stored level 2 reads "Level: 3".
		levelText.text = "Level: " + (level + 1);
		descriptionText.text = description;
				
		if (categorie == 0 || categorie == 1)
		{
			// The weapon is looked up again by _itemName, not by the title argument, so _itemName
			// must already hold the selected item.
			Weapon weapon = WeaponsManager.Instance.GetWeaponByName(_itemName);
			
			// Weapon Id 1 shows TotalQuever under "Quiver count" instead of the passed quantity.
			if (weapon.Id == 1)
			{
				quantityTitleText.text = "Quiver count";				
				quantityText.text = weapon.TotalQuever.ToString();				
			}
			else
			{
				quantityTitleText.text = "Quantity";
				quantityText.text = quantity;
			}
		}
		else
		{
			quantityTitleText.text = string.Empty;
			quantityText.text = string.Empty;
		}

		// Bars 0 through level are highlighted. Level 2 lights slots 0, 1 and 2; a level at or
		// beyond slots.Count lights them all.
		for (int i = 0; i < slots.Count; i++)
		{
			if (i <= level)
			    slots[i].sprite = highlightedBar;
			else
			    slots[i].sprite = normalBar;
		}
	}

	public void OnBuyClick()
	{
		SFXManager.Instance.PlaySoundTap();	/// play sound on button click		

		// The category stored by the last selection picks the handler; category 3's handler is
		// empty.
		switch (_categorie)
		{
			case 0:
			case 1:
				PurchaseWeapon();
				break;
			case 2:
				PurchaseNPC();
				break;
			case 3:
				PurchaseExtra();
				break;
		}
	}

	void PlayEffect()
	{
		_armatureComponent.gameObject.transform.DOPunchScale(new Vector3(120, 120), 0.2f, 10, 1);		
	}

	void PlayEffectUpgrade()
	{
		_effectArmatureComponent.gameObject.SetActive(true);
		// Plays the effect animation once; the purchase sound only plays when a clip is assigned.
		effectAnimator.Play("animtion0",1);
		
		if (purchaseSound != null)
		{
			SFXManager.Instance.PlaySound(purchaseSound);
		}
				
		_armatureComponent.gameObject.transform.DOPunchScale(new Vector3(120, 120), 0.2f, 10, 1);
		
	}

	void PurchaseWeapon()
	{
		Weapon weapon = WeaponsManager.Instance.GetWeaponByName(_itemName);

		// The button title set during selection picks the path. "Unlock" buys the weapon, and any
		// title other than "Max" buys ammo count, including the blank title used when the count is
		// capped.
		if (buyTitleText.text == "Unlock") 
		{			
			if (weapon.BuyCost <= GameData.Instance.Coins)
			{				
				// Coins are spent before UnlockWeapon, and ShowInfo runs after it so the panel
				// reflects the unlocked weapon.
				GameData.Instance.Coins -= weapon.BuyCost;
				WeaponsManager.Instance.UnlockWeapon(weapon, true);
				ShowInfo(_categorie, _itemName, weapon.SubTitle, weapon.Count.ToString(), weapon.CurrentLevel, weapon.Description);
				PlayEffect();
				buyCostText.text = weapon.RequiredCoinsForAmmoCountChange.ToString();
				upgradeCostText.text = weapon.RequiredCoinsForLevelupgrade.ToString();				
				
				if (slot != null)
				{
					slot.OnWeaponUnlocked();
				}

				// Same state rules as in OnSlotSelected, recomputed from the costs after
				// unlocking.
				ButtonState state = ButtonState.Both;

				if (buyCostText.text == "0" && !weapon.CanUpgradeLevel)
				{
					state = ButtonState.None;
				}

				if (buyCostText.text == "0" && weapon.CanUpgradeLevel)
				{
					state = ButtonState.OnlyUpgrade;
				}

				if (buyCostText.text != "0" && !weapon.CanUpgradeLevel)
				{
					state = ButtonState.OnlyBuy;
				}				
				DisplayButton(state, weapon.RequiredCoinsForAmmoCountChange, weapon.RequiredCoinsForLevelupgrade);
			}
			else
			{
				if (NotEnoghCoins != null)
					NotEnoghCoins.Invoke("weapon_purchase");                
			}
		}
		else if (buyTitleText.text != "Max")
		{
			if(weapon.RequiredCoinsForAmmoCountChange <= GameData.Instance.Coins)
			{				
				GameData.Instance.Coins -= weapon.RequiredCoinsForAmmoCountChange;
				weapon.UpdateCount();
				// For weapon Id 1, an ammo cost of 0 after UpdateCount switches the title to
				// "Max", which makes later buy clicks skip both branches.
				if (weapon.Id == 1) 
				{					
					if (weapon.RequiredCoinsForAmmoCountChange == 0)
					{
						buyTitleText.text = "Max";
					}
					else 
					{
						buyTitleText.text = "Bigger Clip";
					}
				}
				else
				{
					buyTitleText.text = "Buy";
				}
				buyCostText.text = weapon.RequiredCoinsForAmmoCountChange.ToString();

				ButtonState state = ButtonState.Both;

				if (buyCostText.text == "0" && !weapon.CanUpgradeLevel)
				{
					state = ButtonState.None;
				}

				if (buyCostText.text == "0" && weapon.CanUpgradeLevel)
				{
					state = ButtonState.OnlyUpgrade;
				}

				if (buyCostText.text != "0" && !weapon.CanUpgradeLevel)
				{
					state = ButtonState.OnlyBuy;
				}

				/// Qunatity upgrade check for (max)
				bool canUpgradeQuantity = weapon.CanUpgradeCount;
				if (canUpgradeQuantity)
				{
					buyCostText.text = weapon.RequiredCoinsForAmmoCountChange.ToString();
				}
				else
				{
					buyTitleText.text = string.Empty;
					buyCostText.text = "0";
				}
				
				DisplayButton(state, weapon.RequiredCoinsForAmmoCountChange, weapon.RequiredCoinsForLevelupgrade, !canUpgradeQuantity);
				ShowInfo(_categorie, _itemName, weapon.SubTitle, weapon.Count.ToString(), weapon.CurrentLevel, weapon.Description);
			}
			else
			{
				if (NotEnoghCoins != null)
					NotEnoghCoins.Invoke("weapon_purchase");                
			}
		}
		
	}

	void PurchaseNPC()
	{
		NPCCharacter character = NPCManager.Instance.GetNpcCharacterByName(_itemName);
		
		// BuyCost is the unlock price and is then offered again as the first upgrade price.
		if (character.BuyCost <= GameData.Instance.Coins)
		{			
			GameData.Instance.Coins -= character.BuyCost;
			NPCManager.Instance.UnlockNPC(_itemName, true);
			NPCManager.Instance.ParseData(1);
			
			if (slot != null)
			{
				slot.OnWeaponUnlocked();
			}

			PlayEffect();
			upgradeCostText.text = character.BuyCost.ToString();
			// Only the upgrade button is shown after unlocking; ShowInfo is not called here.
			DisplayButton(ButtonState.OnlyUpgrade, 0, character.BuyCost);
		}
		else
		{			
			if (NotEnoghCoins != null)
				NotEnoghCoins.Invoke("npc_purchase");
		}
	}

	void PurchaseExtra()
	{ }

	public void OnUpgradeClick()
	{
		SFXManager.Instance.PlaySoundTap();	/// play sound on click

		switch (_categorie)
		{
			case 0:
			case 1:
				UpgradeWeapon();
				break;
			case 2:
				UpgradeNPC();
				break;
			case 3:
				UpgradeExtra();
				break;
		}
	}

	void UpgradeWeapon()
	{
		Weapon weapon = WeaponsManager.Instance.GetWeaponByName(_itemName);

		if (weapon.RequiredCoinsForLevelupgrade <= GameData.Instance.Coins)
		{			
			GameData.Instance.Coins -= weapon.RequiredCoinsForLevelupgrade;
			// The level is raised before ShowInfo, so the bars and level text already show the new
			// level.
			weapon.CurrentLevel++;
			PlayEffectUpgrade();			
			string counttext = weapon.Count.ToString();
			
			if (weapon.Id == 1)
			{
				counttext = "∞";
			}

			upgradeCostText.text = weapon.RequiredCoinsForLevelupgrade.ToString();
			ShowInfo(_categorie, _itemName, weapon.SubTitle, counttext, weapon.CurrentLevel, weapon.Description);
			
			/// Qunatity upgrade check for (max)
			bool canUpgradeQuantity = weapon.CanUpgradeCount;
			if (canUpgradeQuantity)
			{
				buyCostText.text = weapon.RequiredCoinsForAmmoCountChange.ToString();
			}
			else
			{
				buyTitleText.text = string.Empty;
				buyCostText.text = "0";
			}

			ButtonState state = ButtonState.Both;

			if (buyCostText.text == "0" && !weapon.CanUpgradeLevel)
			{
				// A non-empty maxText is the "Maximum" left by the previous DisplayButton call.
				// For weapons not named "Shotgun", the disabled buy button then stays visible with
				// that label instead of hiding.
				if (maxText.text != string.Empty && !weapon.Name.Equals("Shotgun"))
				{
					state = ButtonState.OnlyBuy;	
				}                    
				else
				{
					state = ButtonState.None;
				}
			}

			if (buyCostText.text == "0" && weapon.CanUpgradeLevel)
			{
				if (maxText.text != string.Empty && !weapon.Name.Equals("Shotgun"))
				{
					state = ButtonState.Both;
				}					
				else
				{
					state = ButtonState.OnlyUpgrade;
				}
			}

			if (buyCostText.text != "0" && !weapon.CanUpgradeLevel)
			{
				state = ButtonState.OnlyBuy;
			}
			// buyCostText holds either the ammo cost or "0" here, so int.Parse receives a number.
			DisplayButton(state, int.Parse(buyCostText.text), weapon.RequiredCoinsForLevelupgrade, !canUpgradeQuantity);
		}
		else
		{
			if (NotEnoghCoins != null)
					NotEnoghCoins.Invoke("weapon_upgrade");               
		}

		// Runs after both success and shortfall, leaving buyCostText at the ammo cost even where
		// it was set to "0" above.
		buyCostText.text = weapon.RequiredCoinsForAmmoCountChange.ToString();
	}

	void UpgradeNPC()
	{
		NPCCharacter character = NPCManager.Instance.GetNpcCharacterByName(_itemName);
		
		if (character.BuyCost <= GameData.Instance.Coins)
		{			
			GameData.Instance.Coins -= character.BuyCost;
			// The limit of 6 is checked on the raised level, so upgrading from 5 to 6 hides both
			// buttons.
			character.Level++;
			PlayEffectUpgrade();			
			NPCManager.Instance.ParseData(1);
			ShowInfo(_categorie, _itemName, character.SubTitle, "NPC", character.Level, character.Description);

			if (character.Level < 6)
			{
				DisplayButton(ButtonState.OnlyUpgrade, 0, character.BuyCost);
				upgradeCostText.text = character.BuyCost.ToString();
			}
			else
			{
				upgradeCostText.text = "0";
				DisplayButton(ButtonState.None);
			}

		}
		else
		{				
			if (NotEnoghCoins != null)
					NotEnoghCoins.Invoke("npc_upgrade");                
		}
	}

	void DisplayButton(ButtonState buttonState, int buyCost = 0, int upgradeCost = 0, bool disablePurchase = false)
	{
		/// light effect
		buyShiningAnimation.gameObject.SetActive(false);        
		// Both shines start off. A shine returns only when its cost is above 0 and within current
		// coins: a cost of 50 with 40 coins shows no shine, though the button stays clickable.
		upgradeShiningAnimation.gameObject.SetActive(false);
		
		/// For the weapon max quantity case
		if (disablePurchase)
		{
			// interactable is reset to true only in the else branch; the switch below sets it
			// false for OnlyBuy and Both.
			maxText.text = "Maximum";
			buyCostText.gameObject.SetActive(false);
		}
		else
		{
			buyCostText.gameObject.SetActive(true);
			maxText.text = string.Empty;
			buyButton.interactable = true;
		}

		switch (buttonState)
		{
			case ButtonState.None:
				buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147, -207),0.25f);
				upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147, -207),0.25f);
				buyButton.gameObject.SetActive(false);
				upgradeButton.gameObject.SetActive(false);
				break;
			case ButtonState.OnlyBuy:
				buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -207),0.25f);
				upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147, -207),0.25f);
				buyButton.gameObject.SetActive(true);
				upgradeButton.gameObject.SetActive(false);
				if(disablePurchase)
					buyButton.interactable = false;
				else if (buyCost > 0 && buyCost <= GameData.Instance.Coins && !disablePurchase)
				{
					buyButton.interactable = true;
					buyShiningAnimation.gameObject.SetActive(true);
				}					
				break;
			case ButtonState.OnlyUpgrade:
				buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147, -207),0.25f);
				upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -207),0.25f);
				buyButton.gameObject.SetActive(false);
				upgradeButton.gameObject.SetActive(true);
				if (upgradeCost > 0 && upgradeCost <= GameData.Instance.Coins)
				{
					upgradeShiningAnimation.gameObject.SetActive(true);	
				}					
				break;
			case ButtonState.Both:
				buyButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-147, -207),0.25f);
				upgradeButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(147, -207),0.25f);
				buyButton.gameObject.SetActive(true);
				upgradeButton.gameObject.SetActive(true);
				if(disablePurchase)
					buyButton.interactable = false;
				else if (buyCost > 0 && buyCost <= GameData.Instance.Coins && !disablePurchase)
				{
					buyButton.interactable = true;
					buyShiningAnimation.gameObject.SetActive(true);					
				}
				if (upgradeCost > 0 && upgradeCost <= GameData.Instance.Coins)
				{
					upgradeShiningAnimation.gameObject.SetActive(true);					
				}   
				break;
		}
	}

	void UpgradeExtra()
	{ }
		
	/// <summary>
	/// Called from OnDestroy to undo the subscription made in Awake.
	/// </summary>
	void RemoveEvent()
	{ SlotsButton.Selected -= OnSlotSelected; }

	void OnDestroy()
	{ RemoveEvent(); }

}
