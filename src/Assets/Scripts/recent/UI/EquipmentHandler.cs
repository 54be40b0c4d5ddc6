/*
 * Drives an equipment panel whose categorie value picks which items are listed and how the
 * player's equipped choices are written to the game database. Resize sets the category, resets
 * equipedItems and calls DisplayContent, which rebuilds the item buttons from manager data and
 * adds every listed name to equipedItems. The static SlotsButton.Equiped event reaches
 * OnSlotButtonEquipHandler, which edits equipedItems, builds an UPDATE statement from it, runs it
 * and redraws. A briefcase gift button is driven by RootUI.TIMER_TICK: reaching BonusDaysData's
 * next notification time unlocks it, Claim opens and hides it, and EnableBriefcase starts the next
 * countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DragonBones;
using System;

public class EquipmentHandler : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private Button equipButton;

    [SerializeField]
    private Button briefcaseButton;

    /// <summary>
    /// Chooses both the list shown and the statement built on equip: 0 primary weapons, 1
    /// non-primary weapons, 2 NPCs, 3 nothing; Resize sets it.
    /// </summary>
    [SerializeField]
    private int categorie;

    /// <summary>
    /// Order matters: OnSlotButtonEquipHandler maps entries to database columns by index, and its
    /// trimming always drops the last entry.
    /// </summary>
    [SerializeField]
    private List<string> equipedItems;

    /// <summary>
    /// True from the tick that finds the countdown finished until Claim runs; it keeps later ticks
    /// from starting the ready animation loop again.
    /// </summary>
    private bool claimed;

    [SerializeField]
    protected DragonBones.Animation animator;

    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

    /// <summary>
    /// Singleton slot, filled by the first instance to run Awake.
    /// </summary>
    private static EquipmentHandler _instance;

    [SerializeField]
    private Text timerText;

    [SerializeField]
    private NotificationGift notificationGift;

    [SerializeField]
    private RootUI rootUI;

    public static EquipmentHandler Instance { get { return _instance; } }


    /// <summary>
    /// A later duplicate only destroys its GameObject and returns, so only the kept instance
    /// subscribes to the static events; the kept one survives scene loads.
    /// </summary>
    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {

            rectTransform = GetComponent<RectTransform>();

            // Buttons are created under and cleared from this transform; if the path is absent,
            // Find returns null and this line throws.
            content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();

            // Both static subscriptions are removed in OnDestroy.
            SlotsButton.Equiped += OnSlotButtonEquipHandler;
            RootUI.TIMER_TICK += OnTimerTickHandler;

            if (briefcaseButton == null)
            {
                briefcaseButton = transform.Find("BrifcaseHolder").GetComponent<Button>();
            }

            claimed = false;
            // Stays locked until a timer tick finds the notification time reached.
            briefcaseButton.interactable = false;

            _instance = this;
            DontDestroyOnLoad(this);
        }
    }

    

    /// <summary>
    /// Runs after Awake; finds the armature under the briefcase when none is assigned and shows the
    /// static briefcase with the gift notification turned off.
    /// </summary>
    protected virtual void Start()
    {
        if (_armatureComponent == null)
            _armatureComponent = briefcaseButton.GetComponentInChildren<UnityArmatureComponent>();

        // The HasEventListener check stops a second registration of the same listener.
        if (!_armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);

        animator = _armatureComponent.armature.animation;

        animator.Play("3 Hourly_Static", -1);

        briefcaseButton.interactable = false;

        notificationGift.Activate(this, false);
    }

    /// <summary>
    /// Each tick compares local time with BonusDaysData.Instance.NextNotificationTime; ticks are
    /// ignored while the panel is inactive. At or past the target the text reads "Open", the
    /// briefcase unlocks and the ready loop starts once; otherwise the briefcase stays locked and
    /// the remainder is shown.
    /// </summary>
    private void OnTimerTickHandler()
    {

        if (!gameObject.activeInHierarchy)
            return;

        var now = DateTime.Now;
        var future = BonusDaysData.Instance.NextNotificationTime;
        var ts = future.Subtract(now);

        if (ts.TotalSeconds <= 0)
        {
            timerText.text = "Open";

            if (!claimed)
            {
                // Zero delay still defers the call through Invoke; claimed, set below, prevents a
                // second start on the following ticks.
                Invoke("PlayReadyAnim", 0f);
            }

            briefcaseButton.interactable = true;
            claimed = true;
        }
        else
        {
            briefcaseButton.interactable = false;
            // Only the Hours, Minutes and Seconds parts are used, so whole days are dropped: 1 day
            // 2 h 3 min 4 s left shows 02:03:04.
            string formatted = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            timerText.text = formatted;
        }
    }

    /// <summary>
    /// Does nothing when rootUI is unassigned. Otherwise it sends the notification, shows the
    /// briefcase locked with the static animation, stops the ready loop and has BonusDaysData
    /// update its notification dates for the next countdown.
    /// </summary>
    public void EnableBriefcase()
    {
        if (rootUI != null)
        {
            rootUI.SendNotification();
            briefcaseButton.gameObject.SetActive(true);

            briefcaseButton.interactable = false;
            animator.Play("3 Hourly_Static", -1);
            CancelInvoke("PlayReadyAnim");
            BonusDaysData.Instance.UpdateNotificationDates();
        }

    }

    /// <summary>
    /// Acts only after a tick has set claimed, so calls before the countdown ends do nothing. It
    /// stops the ready loop, turns on the gift notification, plays the open animation once and
    /// hides the briefcase button.
    /// </summary>
    public void Claim()
    {
        if (claimed)
        {
            claimed = false;
            CancelInvoke("PlayReadyAnim");
            if (notificationGift != null)
            {
                notificationGift.Activate(this, true);
            }

            animator.Play("3 Hourly_Open", 1);
            briefcaseButton.interactable = false;
            briefcaseButton.gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// Loop-complete listener registered in Start; empty here and virtual so subclasses can react.
    /// </summary>
    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {

    }

    /// <summary>
    /// Self-rescheduling loop: it cancels any pending call, plays the ready animation once, punches
    /// the timer text's scale, and queues itself again after 3 seconds. Only the CancelInvoke calls
    /// in EnableBriefcase and Claim end it.
    /// </summary>
    private void PlayReadyAnim()
    {
        CancelInvoke("PlayReadyAnim");
        animator.Play("3 Hourly_ReadytoOpen", 1);

        timerText.GetComponent<RectTransform>().DOPunchScale(new Vector3(1.25f, 1.5f, 1.25f), 0.25f, 10, 1f);

        Invoke("PlayReadyAnim", 3f);
    }

    /// <summary>
    /// Doubles single quotes so a name can sit inside a quoted SQL literal: O'Brien becomes
    /// O''Brien. Null returns null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Handles SlotsButton.Equiped. It updates equipedItems by the rules of the current categorie
    /// and builds an UPDATE statement from the result. When a statement was built and itemName is
    /// non-empty, it runs the statement and redraws the panel. Category 3 builds nothing.
    /// </summary>
    public void OnSlotButtonEquipHandler(string itemName, bool isEquip)
    {


        if (isEquip)
        {
            ConsoleApp.Log("adding item: " + itemName);
        }

        string query = null;
        string columnName = null;

        switch (categorie)
        {
            // Two slots. With two or more entries, the last one is dropped before an equip
            // appends, so [A, B] plus equip C gives [A, C]. Entry 0 becomes current_weapon and
            // primary_weapon_1, and entry 1 becomes primary_weapon_2. An unequip with two or more
            // entries drops the last one, and primary_weapon_2 is set to null either way.
            case 0://main character weapons
                query = "UPDATE Player Set ";

                if (equipedItems.Count >= 2)
                {
                    equipedItems.RemoveAt(equipedItems.Count - 1);
                }
                if (isEquip)
                {
                    equipedItems.Add(itemName);
                }
                // An empty list builds no query, so there is no database write and no redraw.
                if (equipedItems.Count == 0)
                {
                    query = null;
                    break;
                }

                query += " current_weapon = '" + EscapeSql(equipedItems[0]) + "'";

                if (equipedItems.Count >= 1)
                {
                    query += " ,primary_weapon_1 = '" + EscapeSql(equipedItems[0]) + "'";

                }
                if (isEquip)
                {
                    if (equipedItems.Count >= 2)
                    {
                        query += " ,primary_weapon_2 = '" + EscapeSql(equipedItems[1]) + "'";
                    }
                }
                else
                {
                    query += " ,primary_weapon_2 = (null)";
                }

                break;
            // Three slots. With three or more entries, an equip drops the last one and an unequip
            // removes the named item. A name already present is not added twice. On equip, entries
            // 0 to 2 fill secondary_weapon_1 to 3 in order: [A, B, C] plus equip D gives [A, B,
            // D].
            case 1://Thrower equipment
                query = "UPDATE Player Set ";

                if (equipedItems.Count >= 3)
                {
                    if (isEquip)
                    {
                        equipedItems.RemoveAt(equipedItems.Count - 1);
                    }
                    else
                    {
                        equipedItems.Remove(itemName);
                    }
                }
                if (isEquip)
                {
                    if (!equipedItems.Contains(itemName))
                        equipedItems.Add(itemName);

                    if (equipedItems.Count >= 1)
                    {
                        query += " secondary_weapon_1 = '" + EscapeSql(equipedItems[0]) + "'";
                    }
                    if (equipedItems.Count >= 2)
                    {
                        query += " ,secondary_weapon_2 = '" + EscapeSql(equipedItems[1]) + "'";
                    }
                    if (equipedItems.Count >= 3)
                    {
                        query += " ,secondary_weapon_3 = '" + EscapeSql(equipedItems[2]) + "'";
                    }
                }
                else
                {
                    // On unequip, the stored Player rows are read to find which secondary column
                    // holds itemName. The first match in column order 1, 2, 3 wins, and the break
                    // leaves the row loop. Only that column is set to null.
                    DataTable dataTable = GameData.Instance.Database.ExecuteQuery("Select secondary_weapon_1,secondary_weapon_2,secondary_weapon_3 from Player");
                    if (dataTable != null)
                    {
                        List<DataRow> rows = dataTable.Rows;
                        foreach (DataRow row in rows)
                        {
                            if (row != null)
                            {
                                object obj1 = row["secondary_weapon_1"];
                                object obj2 = row["secondary_weapon_2"];
                                object obj3 = row["secondary_weapon_3"];

                                string secondary_weapon_1 = obj1 == null ? null : obj1.ToString();
                                string secondary_weapon_2 = obj2 == null ? null : obj2.ToString();
                                string secondary_weapon_3 = obj3 == null ? null : obj3.ToString();

                                if (itemName == secondary_weapon_1)
                                {
                                    columnName = "secondary_weapon_1";
                                    break;
                                }
                                else if (itemName == secondary_weapon_2)
                                {
                                    columnName = "secondary_weapon_2";
                                    break;
                                }
                                else if (itemName == secondary_weapon_3)
                                {
                                    columnName = "secondary_weapon_3";
                                    break;
                                }
                            }
                        }
                    }

                    if (equipedItems.Contains(itemName))
                    {
                        equipedItems.Remove(itemName);
                    }

                    // If no stored column holds the name, no statement is built.
                    if (columnName == null)
                    {
                        query = null;
                        break;
                    }
                    query += " " + columnName + " = (null)";
                }

                break;
            // Four slots. With four or more entries, the last one is dropped before the equip or
            // unequip is applied. Each entry is resolved to an NPC by name, and its Id is quoted
            // into the IN list: ids 3 and 7 give where id IN ('3','7').
            case 2://equipment potion and boosters

                query = "UPDATE Npc SET unlocked = 'true' where id IN (";

                if (equipedItems.Count >= 4)
                {
                    equipedItems.RemoveAt(equipedItems.Count - 1);
                }
                if (isEquip)
                {
                    equipedItems.Add(itemName);
                }
                else
                {
                    equipedItems.Remove(itemName);
                }
                NPCCharacter npc = null;
                if (equipedItems.Count > 0)
                {
                    npc = NPCManager.Instance.GetNpcCharacterByName(equipedItems[0]);
                    query += "'" + EscapeSql(Convert.ToString(npc.Id)) + "'";
                }

                if (equipedItems.Count >= 2)
                {
                    npc = NPCManager.Instance.GetNpcCharacterByName(equipedItems[1]);
                    query += ",'" + EscapeSql(Convert.ToString(npc.Id)) + "'";

                }
                if (equipedItems.Count >= 3)
                {
                    npc = NPCManager.Instance.GetNpcCharacterByName(equipedItems[2]);
                    query += ",'" + EscapeSql(Convert.ToString(npc.Id)) + "'";
                }
                if (equipedItems.Count >= 4)
                {
                    npc = NPCManager.Instance.GetNpcCharacterByName(equipedItems[3]);
                    query += ",'" + EscapeSql(Convert.ToString(npc.Id)) + "'";
                }
                query += ")";

                break;
            case 3://additional
                break;
        }



        // Both conditions are required; the print logs the statement before it runs.
        if (query != null && !string.IsNullOrEmpty(itemName))
        {
            print("itemName: " + itemName + ", columnName: " + columnName + ", " + query);
            GameData.Instance.Database.ExecuteNonQuery(query);

            // The redraw adds every listed name back into equipedItems.
            DisplayContent();
        }

    }

    /// <summary>
    /// Called when switching category. It resets equipedItems, tweens the panel width over 0.25 s
    /// to 465 for category 0 or 620 for 1 to 3 while keeping the height, then redraws. Any other
    /// value keeps the current size.
    /// </summary>
    public void Resize(int categorie = 0)
    {
        equipedItems = new List<string>();

        this.categorie = categorie;

        Vector2 targetSize = GetComponent<RectTransform>().sizeDelta;

        switch (this.categorie)
        {
            case 0:
                targetSize = new Vector2(465, targetSize.y);
                break;
            case 1:
            case 2:
            case 3:
                targetSize = new Vector2(620, targetSize.y);
                break;
        }

        GetComponent<RectTransform>().DOSizeDelta(targetSize, 0.25f);

        DisplayContent();
    }

    /// <summary>
    /// Displaies the content.
    /// </summary>
    private void DisplayContent()
    {
        // Destroys the old buttons, then builds the list for the category: parsed main-character
        // weapons split by Weapon.IsPrimary for 0 and 1, and NPCManager's unlocked list after
        // ParseData(1) for 2. Each non-null name gets a clone of equipButton named after it and
        // initialized with this handler, and the name is added to equipedItems if absent.
        RemoveContent();

        // Called directly so the timer text is current at once instead of at the next tick.
        OnTimerTickHandler();

        if (equipButton != null)
        {
            List<string> itemList = new List<string>();
            switch (categorie)
            {

                case 0://weapons

                    WeaponsManager.Instance.ParseMainCharWeapons();

                    string[] weaponNames = WeaponsManager.Instance.MainCharWeapons;

                    foreach (string weaponName in weaponNames)
                    {
                        if (weaponName != null)
                        {
                            Weapon weapon = WeaponsManager.Instance.GetWeaponByName(weaponName);
                            if (weapon != null)
                            {
                                if (weapon.IsPrimary)
                                    itemList.Add(weaponName);
                            }

                        }
                    }


                    break;
                case 1://equipment

                    WeaponsManager.Instance.ParseMainCharWeapons();

                    string[] equipmentRows = WeaponsManager.Instance.MainCharWeapons;

                    foreach (string equipment in equipmentRows)
                    {
                        if (equipment != null)
                        {
                            Weapon weapon = WeaponsManager.Instance.GetWeaponByName(equipment);
                            if (weapon != null)
                            {
                                if (!weapon.IsPrimary)
                                    itemList.Add(equipment);
                            }
                        }

                    }

                    break;
                case 2://npc

                    NPCManager.Instance.ParseData(1);
                    itemList = NPCManager.Instance.UnlockedNpcList;

                    break;
                case 3://additional

                    break;
            }

            if (itemList != null)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    if (itemList[i] != null)
                    {
                        Button button = Instantiate(equipButton, content);
                        button.name = itemList[i];
                        // The Animator state played has the same name as the item, so each card's
                        // look follows its name.
                        button.GetComponent<Animator>().Play(itemList[i]);
                        button.GetComponent<CardEquipButton>().Initialize(this);
                        if (!equipedItems.Contains(itemList[i]))
                        {
                            equipedItems.Add(itemList[i]);
                        }
                    }
                }
            }
            else
            {
                ConsoleApp.Log("item not found");
            }
        }
        else
        {
            ConsoleApp.LogError("no equip button assigned in handler");
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old children still sit under content
    /// while DisplayContent adds the new ones.
    /// </summary>
    private void RemoveContent()
    {
        foreach (UnityEngine.Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// After DisplayContent this also returns true for every listed name, because drawing adds each
    /// one.
    /// </summary>
    public bool isEquiped(string itemName)
    {
        return equipedItems.Contains(itemName);
    }

    private void UnequipItem(string itemName)
    {

    }

    /// <summary>
    /// Removes the armature listener and both static handlers. This also runs for destroyed
    /// duplicates, where removing a handler that was never added has no effect.
    /// </summary>
    public void OnDestroy()
    {
        if (_armatureComponent != null)
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        SlotsButton.Equiped -= OnSlotButtonEquipHandler;
        RootUI.TIMER_TICK -= OnTimerTickHandler;

    }
}
