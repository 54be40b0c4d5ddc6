/*
 * Shows one level node on the level-selection map and reports clicks on it. Initialize must run
 * before any click: it stores the node, picks the locked or unlocked sprite, and plays the Active
 * animation for the current level. It also chooses between the icon layout and the centered level
 * text, and fills the stars. OnClickHandler raises the static LEVEL_SELECTED event with the node
 * when the node is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void NodeUIEvent(Node node);
public class NodeUI : MonoBehaviour
{
    public static event NodeUIEvent LEVEL_SELECTED;
    [SerializeField]
    private GameObject starPlate;
    [SerializeField]
    private GameObject briefcase;
    [SerializeField]
    private Transform[] starIcon;
    [SerializeField]
    private Image weaponIcon;
    [SerializeField]
    private Image upperLayer;
    [SerializeField]
    private Sprite lockedNodeIcon;
    [SerializeField]
    private Sprite unlockedIcon;
    [SerializeField]
    private Text levelTextFieldLeft;
    [SerializeField]
    private Text levelTextFieldCenter;

    private Node node;

    [SerializeField]
    private LevelSelectionUI levelSelectionUI ;

    private Button button;
    [SerializeField]
    private Animator anim;
      
    void Awake()
    {
        button = this.GetComponent<Button>();
        button.onClick.AddListener(OnClickHandler);
        if (anim == null)
        {
            anim = this.GetComponent<Animator>();
        }
    }

    private void OnClickHandler()
    {
        // Level 1 cannot be selected again while the player's level is 2 or lower.
        if (GameData.Instance.UserLevel <= 2 && node.Id == 1)
            return;

        if (!this.node.Locked)
        {
            if (LEVEL_SELECTED != null)
                LEVEL_SELECTED(this.node);
        }
    }

    /// <summary>
    /// currentLevel is compared with node.Id to choose the Active or Default animator state.
    /// </summary>
    public void Initialize(Node node, LevelSelectionUI levelSelectionUI, int currentLevel)
    {
        this.levelSelectionUI = levelSelectionUI;
        this.node = node;

        if(anim !=null)
        {
            if(this.node.Id == currentLevel )
            {
                anim.Play("Active");
            }else
            {
                 anim.Play("Default");
            }
        }

        if (node.Locked)
        {
            upperLayer.sprite = lockedNodeIcon;
        }
        else
        {
            upperLayer.sprite = unlockedIcon;
        }

        if(levelTextFieldLeft !=null)
        {
            levelTextFieldLeft.text = node.Level;
        }

        if(levelTextFieldCenter !=null)
        {
            levelTextFieldCenter.text = node.Level;

        }
        // Starts from the left-hand level text with the icons hidden. The branches below switch to
        // the centered text when there is no weapon icon.
        levelTextFieldCenter.gameObject.SetActive(false);
        levelTextFieldLeft.transform.parent.gameObject.SetActive(true);

        weaponIcon.enabled =false;
        briefcase.SetActive(false);
        
        if(!string.IsNullOrEmpty(node.Icon))
        {
            // Icon is read as "briefcase,weapon" and must contain a comma when it is not empty.
            // Example: "case,Rifle" on a locked node shows the briefcase and loads the sprite
            // named Rifle_Locked. ",Rifle" shows only the weapon, and "case," shows the briefcase
            // with the centered level text.
            string[] iconNames = node.Icon.Split(',');
            string briefcaseIconName = iconNames[0] ; 
            string weaponIconName= iconNames[1];
            if(!string.IsNullOrEmpty(weaponIconName))
            {
                weaponIconName = node.Locked? weaponIconName +"_Locked": weaponIconName;
            }
            
            if(!string.IsNullOrEmpty(briefcaseIconName))
            {
                briefcase.SetActive(true);
            }

            if(!string.IsNullOrEmpty(weaponIconName))
            {
                weaponIcon.enabled = true;
                weaponIcon.sprite = levelSelectionUI.GetIconByName(weaponIconName);
            }else
            {
                  levelTextFieldCenter.gameObject.SetActive(true);
                  levelTextFieldLeft.transform.parent.gameObject.SetActive(false);
            }
        }else{
            levelTextFieldCenter.gameObject.SetActive(true);
            levelTextFieldLeft.transform.parent.gameObject.SetActive(false);
        }

        // Locked nodes hide the star plate and cannot be clicked.
        starPlate.SetActive(!this.node.Locked);
        button.interactable = !node.Locked;

        for(int i = 0 ; i< this.starIcon.Length ; i++)
        {
            // Star i is filled when the node is unlocked and cleared and i is below StarRating.
            // With StarRating 2 and three icons, the first two are filled.
            this.starIcon[i].GetChild(0).gameObject.SetActive(!node.Locked && node.Cleared && i < this.node.StarRating);
        }
    }

    public Node Node
    {
        get{
            return this.node;
        }
    }

    
    /// <summary>
    /// Removes the listener that Awake added.
    /// </summary>
    void OnDestroy()
    {
        button.onClick.RemoveListener(OnClickHandler);
    }
}
