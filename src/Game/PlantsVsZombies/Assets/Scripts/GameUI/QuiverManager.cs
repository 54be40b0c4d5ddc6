/*
 * Shows a weapon's quiver as a row of animated slot icons. InitializeData finds the weapon whose
 * name matches this GameObject and sets the slot count from its base capacity plus a level bonus.
 * It then rebuilds the list of slot animators and lights up as many slots as the current counter.
 * OnWeaponThrow and QuiverFiller change the counter and redraw the slots. Awake subscribes to
 * weapon unlocks so a matching unlock runs initialization again, and OnDestroy removes that
 * subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuiverManager : MonoBehaviour
{
    #region Public Functions
    
    /// <summary>
    /// Initializes the data.
    /// </summary>
    public void InitializeData(){

        // The GameObject's name is the weapon lookup key. If no weapon matches, weapon stays null
        // and the serialized maxQuiver and quiverCounter are used unchanged.
        string name = transform.name;
        weapon = WeaponsManager.Instance.GetWeaponByName(name);

        int currentLevel = 0;
        int extraQuiver = 0;

        if(weapon != null){
            // Reads a level-keyed bonus table. For example, current_level 2 with data {"2": 3}
            // gives extraQuiver 3. If any key is missing, the bonus stays 0.
            if(weapon.ExtraData.ContainsKey("secondary_weapon") && weapon.ExtraData["secondary_weapon"] != null){
                Dictionary<string, object> secondaryWeapon = (Dictionary<string, object>)weapon.ExtraData["secondary_weapon"];
                if(secondaryWeapon.ContainsKey("current_level")){
                    currentLevel = System.Convert.ToInt32(secondaryWeapon["current_level"]);
                    if(secondaryWeapon.ContainsKey("data")){
                        Dictionary<string, object> data = (Dictionary<string, object>)secondaryWeapon["data"];
                        if(data != null && data.ContainsKey(currentLevel.ToString())){
                            extraQuiver = System.Convert.ToInt32(data[currentLevel.ToString()]);
                        }
                    }
                }
            }
            // For example, MaxQuiver 5 plus a bonus of 3 gives 8 slots. The counter starts full
            // but is capped at weapon.Count, so with 6 left only 6 light up.
            maxQuiver = weapon.MaxQuiver + extraQuiver;
            quiverCounter = maxQuiver;
            if(quiverCounter > weapon.Count){
                quiverCounter = weapon.Count;
            }
        }

        // Initialize must run before UpdateQuivers because it rebuilds the quivers list that
        // UpdateQuivers walks.
        Initialize();
        UpdateQuivers();
    }

    /// <summary>
    /// Updates the quiver animations.
    /// </summary>
    public void UpdateQuivers()
    {
        // Indices below quiverCounter play "active" and the rest play "enactive". With a counter
        // of 3 and 5 slots, indices 0-2 are active. Null entries from children without an Animator
        // are skipped.
        for (int Index = 0; Index < quivers.Count; Index++)
        {

            if (quivers[Index] != null)
            {
                if (Index < quiverCounter)
                {
                    quivers[Index].Play("active");
                }
                else
                {
                    quivers[Index].Play("enactive");
                }
            }
        }
    }

    /// <summary>
    /// Raises the weapon throw event.
    /// </summary>
    public void OnWeaponThrow()
    {
        // Clamped at zero, so throws after the quiver is empty leave the counter at 0.
        quiverCounter--;
        if (quiverCounter < 0)
        {
            quiverCounter = 0;
        }
        UpdateQuivers();
    }

    public void QuiverFiller(){

        if (this.gameObject.activeSelf)
        {
            // These named weapons refill a whole quiver at once, capped by weapon.Count, so weapon
            // must have been found. All other weapons gain one slot per call. For example, a
            // counter of 1 with max 6 and Count 4 becomes 7, then 4.
            if (this.name.Equals("Mp5") || this.name.Equals("M29") || this.name.Equals("Handgun") || this.name.Equals("GrenadeLauncher") || this.name.Equals("Sniper"))
            {
                quiverCounter += maxQuiver;
                if (quiverCounter > weapon.Count)
                {
                    quiverCounter = weapon.Count;
                }
            }
            else
            {
                quiverCounter++;
            }

            // Final cap: a counter of 6 with max 6 stays 6 after the +1 branch.
            if (quiverCounter > maxQuiver)
            {
                quiverCounter = maxQuiver;
            }

            UpdateQuivers();
        }
    }
    #endregion


    #region Properties

    public int MaxQuiver
    {
        get
        {
            return maxQuiver;
        }
    }

    public int QuiverCounter
    {
        get
        {
            return quiverCounter;
        }
    }
    #endregion

    #region Private Functions
    void Awake()
    {
        Weapon.WeaponUnlocked += OnWeaponUnlockedHandler;
    }

    /// <summary>
    /// Reacts only to the unlock of the weapon that shares this object's name, so the capacity is
    /// recomputed from current data.
    /// </summary>
    void OnWeaponUnlockedHandler(Weapon weapon)
    {
        if (weapon.Name.Equals(this.name))
        {
            InitializeData();
        }
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    private void Initialize()
    {
        // Children are taken in hierarchy order. The first maxQuiver children are shown and their
        // Animators collected, and the rest are hidden. For example, 8 children with maxQuiver 5
        // show 5.
        int counter = 0;
        quivers = new List<Animator>();
        foreach (Transform child in this.transform)
        {
            if (counter < maxQuiver)
            {

                quivers.Add(child.GetComponent<Animator>());
                child.gameObject.SetActive(true);

            }
            else
            {
                child.gameObject.SetActive(false);
            }
            counter++;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        Weapon.WeaponUnlocked -= OnWeaponUnlockedHandler;
    }
    #endregion

    #region UIElements
    [SerializeField]
    private RectTransform quiver;
    #endregion

    #region Private Members
    private Weapon weapon;
    [SerializeField]
    private int maxQuiver;
    [SerializeField]
    private int quiverCounter;
    [SerializeField]
    private List<Animator> quivers;
    bool reseted;
    #endregion
    
}
