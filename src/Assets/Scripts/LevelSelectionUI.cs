using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// Level selection UI.
/// </summary>
public class LevelSelectionUI : MonoBehaviour
{
    /// <summary>
    /// The enemy char icons.
    /// </summary>
    [SerializeField]
    Sprite[] enemyCharIcons;
    /// <summary>
    /// The animator.
    /// </summary>
    [SerializeField]
    protected DragonBones.Animation animator;

    /// <summary>
    /// The share armature component.
    /// </summary>
    [SerializeField]
    protected DragonBones.UnityArmatureComponent _shareArmatureComponent;

    /// <summary>
    /// The content.
    /// </summary>
    [SerializeField]
    RectTransform Content;
    /// <summary>
    /// The gap.
    /// </summary>
    [SerializeField]
    int gap = 410;
    /// <summary>
    /// The scroller.
    /// </summary>
    [SerializeField]
    ScrollRect Scroller;
    /// <summary>
    /// The scroll duration.
    /// </summary>
    float scrollDuration = .5f;
    /// <summary>
    /// The worlds.
    /// </summary>
    [SerializeField]
    Toggle[] worlds;
    /// <summary>
    /// The world.
    /// </summary>
    [SerializeField]
    RectTransform world;
    /// <summary>
    /// The node UI.
    /// </summary>
    [SerializeField]
    List<NodeUI> nodeUI;
    /// <summary>
    /// The root U.
    /// </summary>
    RootUI rootUI;
    /// <summary>
    /// The toggle group.
    /// </summary>
    [SerializeField]
    ToggleGroup toggleGroup;
    /// <summary>
    /// The shop button.
    /// </summary>
    [SerializeField]
    Button shopButton;
    /// <summary>
    /// The facebook.
    /// </summary>
    [SerializeField]
    Button facebook;
    /// <summary>
    /// The whatsapp.
    /// </summary>
    [SerializeField]
    Button whatsapp;

    /// <summary>
    /// The tutorial.
    /// </summary>
    Tutorial tutorial;
    /// <summary>
    /// The last level.
    /// </summary>
    int currentLevel;
    /// <summary>
    /// The last world.
    /// </summary>
    int currentWorld;
    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="rootUI">Root U.</param>
    public void Initialize(RootUI rootUI)
    {
        this.rootUI = rootUI;
        if (Scroller == null)
        {
            // Fallback lookups used only when Inspector references are missing. They require the
            // child paths "Scroll View" and "Scroll View/Viewport/Content/LevelContainer".
            Scroller = transform.Find("Scroll View").GetComponent<ScrollRect>();
        }
        if (Content == null)
        {
            Content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
        }
        if (world == null)
        {
            world = Content.transform.Find("LevelContainer").GetComponent<RectTransform>();
        }
        if (_shareArmatureComponent == null)
        {
            _shareArmatureComponent = GetComponentInChildren<DragonBones.UnityArmatureComponent>();


        }

        // Requires a DragonBones armature under this object. Otherwise this line throws.
        animator = _shareArmatureComponent.armature.animation;
    }

    /// <summary>
    /// Shares via what's app.
    /// </summary>
    public void ShareViaWhatsApp()
    {
        //Do not change text displayed
        string customEventName = "Share";
        var customEventData = new Dictionary<string, object>();

        customEventData.Add("level", GameData.Instance.UserLevel);
        customEventData.Add("potions", GameData.Instance.Potions);
        customEventData.Add("coins", GameData.Instance.Coins);
        customEventData.Add("shareVia", "WhatsApp");
        customEventData.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
        customEventData.Add("version", Application.version);
        Analytics.CustomEvent(customEventName, customEventData);


        WhatsAppShareComposer _composer = new WhatsAppShareComposer();
        _composer.Text = "Farm Guns: try this game. it is awesome, download via google play at - https://play.google.com/store/apps/details?id=com.mibenix.ragemo";
        NPBinding.Sharing.ShowView(_composer, FinishedSharing);
    }

    /// <summary>
    /// Shares via facebook.
    /// </summary>
    public void ShareViaFacebook()
    {
        //Do not change text displayed
        string customEventName = "Share";
        var customEventData = new Dictionary<string, object>();

        customEventData.Add("level", GameData.Instance.UserLevel);
        customEventData.Add("potions", GameData.Instance.Potions);
        customEventData.Add("coins", GameData.Instance.Coins);
        customEventData.Add("shareVia", "Facebook");
        customEventData.Add("isAdsAvailable", GameData.Instance.IsAdsAvailable);
        customEventData.Add("version", Application.version);
        Analytics.CustomEvent(customEventName, customEventData);


        FBShareComposer _composer = new FBShareComposer();
        _composer.Text = "Farm Guns: try this game. it is awesome, download via google play!";
        _composer.URL = "https://play.google.com/store/apps/details?id=com.mibenix.ragemo";
        NPBinding.Sharing.ShowView(_composer, FinishedSharing);
    }
    /// <summary>
    /// Finisheds the sharing.
    /// </summary>
    /// <param name="_result">Result.</param>
    void FinishedSharing(eShareResult _result)
    {
        if(facebook!=null)
        {
            facebook.gameObject.SetActive(false);

        }
        if(whatsapp!=null)
        {
            whatsapp.gameObject.SetActive(false);
        }
        Debug.Log("Finished sharing");

        Debug.Log("Share Result = " + _result);
        // Awards 3000 coins and marks the game as shared whatever the result is, so the share
        // prompt stays hidden afterwards.
        GameData.Instance.Coins += 3000;
        GameData.Instance.CodeShared = true;

        string customEventName = "ShareFinished";
        var customEventData = new Dictionary<string, object>();

        customEventData.Add("level", GameData.Instance.UserLevel);
        customEventData.Add("coins", GameData.Instance.Coins);
        customEventData.Add("version", Application.version);
        Analytics.CustomEvent(customEventName, customEventData);

        _shareArmatureComponent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ons the world switch.
    /// </summary>
    public void onWorldSwitch()
    {
        Toggle tgl = getActiveToggel();
        // Assumes one toggle in the group is on. FirstOrDefault returns null when none is.
        if (tgl.isOn && tgl.IsInteractable())
        {
            // Toggle names must be of the form "prefix_N" with an integer N, or int.Parse throws.
            // For example, "World_2" gives world 2.
            string[] names = tgl.name.Split('_');
            int world = int.Parse(names[1]);
            if (currentWorld != world)
            {
                InitializeUI(world);

            }
        }
    }

    /// <summary>
    /// Gets the active toggel.
    /// </summary>
    /// <returns>The active toggel.</returns>
    Toggle getActiveToggel()
    {
        return toggleGroup.ActiveToggles().FirstOrDefault();
    }
    /// <summary>
    /// Updates the buttons.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    private void UpdateButtons(bool enable = false)
    {
        shopButton.interactable = whatsapp.interactable = facebook.interactable = enable;
    }
    /// <summary>
    /// Inits the UI.
    /// </summary>
    void InitializeUI(int tempWorld = 0)
    {
        // Zero keeps the current world.
        if (tempWorld != 0)
        {
            currentWorld = tempWorld;
        }

        GetNodes();
        InitializeNodeData();
        ParseNodes();

        // Gives the position within a 16-level world. A finished world shows its last slot,
        // because 16 % 16 and 32 % 16 are both 0.
        int levelInWorld = currentLevel % 16;
        if (currentWorld == 1 && currentLevel >= 16)
        {
            levelInWorld = 16;
        }
        if (currentWorld == 2 && currentLevel >= 32)
        {
            levelInWorld = 16;
        }
        // Centres the scroll on the current level. For example, level 5 with a gap of 410 gives
        // -500 - 2 * 410 = -1320.
        int pos = (-500 - ((levelInWorld - 3) * gap));

        // Levels 0 to 2 fit on screen, so the view scrolls back to the start.
        if (levelInWorld > 2)
        {
            Content.DOAnchorPosX(pos, scrollDuration).OnComplete(()=> {
            });
        }
        else
        {
            Content.DOAnchorPosX(0, scrollDuration).OnComplete(()=> {
            });
        }

        // The share prompt shows only if the game has not been shared yet and the user level is 3
        // or more.
        _shareArmatureComponent.gameObject.SetActive(!GameData.Instance.CodeShared && !(GameData.Instance.UserLevel < 3));
        // Early players have scrolling and the shop locked while tutorial 7 guides them.
        if (GameData.Instance.UserLevel <= 2 && !TutorialHandler.Instance.skipAllTutorial)
        {
            Scroller.enabled = false;
            shopButton.gameObject.SetActive(false);
            tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(7);
            if (tutorial != null)
            {
                TutorialHandler.Instance.DisplayUI(7);
            }

        }
        else
        {
            Scroller.enabled = true;
            shopButton.gameObject.SetActive(true);
        }

    }
    /// <summary>
    /// Gets the nodes.
    /// </summary>
    void GetNodes()
    {
        // Rebuilt from the children each time, so only children with a NodeUI count, in sibling
        // order.
        nodeUI = new List<NodeUI>();
        foreach (Transform child in world)
        {
            NodeUI nodeUI = child.GetComponent<NodeUI>();
            if (nodeUI != null)
                this.nodeUI.Add(nodeUI);
        }
    }
    /// <summary>
    /// Gets the icon by name.
    /// </summary>
    /// <returns>The icon by name.</returns>
    /// <param name="itemName">Item name.</param>
    public Sprite GetIconByName(string itemName)
    {
        if (enemyCharIcons != null)
        {
            foreach (Sprite s in enemyCharIcons)
            {
                if (s.name.Equals(itemName))
                {
                    return s;
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Inits the node data.
    /// </summary>
    private void InitializeNodeData()
    {
        NodesManager.Instance.ParseData();

    }

    /// <summary>
    /// Parses the nodes.
    /// </summary>
    void ParseNodes()
    {
        int len = nodeUI.Count;
        for (int i = 0; i < len; i++)
        {
            // Each world holds 16 nodes. Slot i of world w maps to node i + (w - 1) * 16, so Nodes
            // must cover every slot shown.
            int idx = i + (currentWorld-1) * 16;
            Node node = NodesManager.Instance.Nodes[idx];
            nodeUI[i].Initialize(node, this, currentLevel);
        }
    }
    /// <summary>
    /// Show this instance.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        currentLevel = GameData.Instance.UserLevel;
        currentWorld = 1;
        // Levels up to 16 are world 1, 17 to 32 are world 2 and anything above 32 is world 3.
        if (currentLevel  > 16 && currentLevel <= 32)
        {
            currentWorld = 2;
        }
        else if (currentLevel > 32)
        {
            currentWorld = 3;
        }

        worlds[currentWorld - 1].isOn = true;
        // Assumes exactly three world toggles. Worlds up to the current one can be selected and
        // later ones are locked.
        for (int i = 0; i < 3; i++)
        {
            if (i < currentWorld)
            {
                worlds[i].interactable = true;
            }
            else
            {
                worlds[i].interactable = false;

            }
        }
        InitializeUI(currentWorld);
    }
    /// <summary>
    /// Hide this instance.
    /// </summary>
    public void Hide()
    {
        if(tutorial!=null)
        {
            TutorialHandler.Instance.Hide(7);
        }
        tutorial = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {

    }
}
