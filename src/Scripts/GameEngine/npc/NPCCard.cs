using UnityEngine;
using UnityEngine.UI;

public delegate void NPCCardEvent(string npcName, int cost, NPCCard source);

//a card of the NPC hud (named after its NPC): once the milk bar holds its cost, a click spends it and sends the NPC in
[RequireComponent(typeof(Button))]
public class NPCCard : MonoBehaviour
{
    public static event NPCCardEvent NPCCard_Clicked;

    public NPCHudUI npcHud;

    [SerializeField]
    private Image fillImage;

    [SerializeField]
    private int cost;

    private Button button;
    private bool activate;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    public bool Activate
    {
        get { return activate; }
        set
        {
            activate = value;
            if (activate)
            {
                cost = NPCManager.Instance.GetNpcCharacterByName(name).Cost;
            }
            Fill(0);
        }
    }

    //the milk bar got more points: the card shows how much of its cost is there
    public void Fill(int elixierPoints)
    {
        fillImage.fillAmount = activate ? Mathf.Clamp01(npcHud.CurrentMilkPorgress / cost) : 0;
        button.interactable = activate && npcHud.CurrentMilkPorgress >= cost;
    }

    public void Reset()
    {
        Activate = false;
    }

    void OnClick()
    {
        if (!activate || npcHud.CurrentMilkPorgress < cost)
        {
            return;
        }

        SFXManager.Instance.PlaySoundTap();
        if (NPCCard_Clicked != null)
        {
            NPCCard_Clicked(name, cost, this);
        }
        NPCManager.Instance.Generate(name);
        Fill(0);
    }
}
