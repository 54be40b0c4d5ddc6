/*
 * Shows a card panel and plays the armature clip named after an NPC once. Initialize must run
 * before ShowAnimation so the completion listener is registered, and the HasEventListener check
 * keeps repeated calls from adding it twice. Unless the card comes from the shop,
 * GAME_PAUSED(true) is raised on show and GAME_PAUSED(false) when the clip completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DragonBones;

public delegate void CardFoundHandlerEvent(bool paused);

//shows the card of a newly unlocked NPC; during a round the game pauses until the card animation is over
public class CardFoundHandler : MonoBehaviour
{
    public static event CardFoundHandlerEvent GAME_PAUSED;

    public static CardFoundHandler Instance { get; private set; }

    [SerializeField]
    private CanvasGroup panel;

    [SerializeField]
    private Text titleText;

    //plays one clip per NPC, named after it
    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private AudioClip cardFoundClip;

    private bool fromShop;

    public bool AnimationRunning { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void Initialize()
    {
        AnimationRunning = false;
        // A fade with zero duration hides the panel at once.
        panel.DOFade(0, 0);
        // Stops the invisible panel from catching clicks.
        panel.blocksRaycasts = false;

        if (!_armatureComponent.HasEventListener(EventObject.COMPLETE))
        {
            _armatureComponent.AddEventListener(EventObject.COMPLETE, AnimationEventHandler);
        }
    }

    public void ShowAnimation(string npcName, bool fromShop)
    {
        // Stored because the completion handler gets no such argument and must decide whether to
        // unpause.
        this.fromShop = fromShop;
        AnimationRunning = true;
        if (!fromShop && GAME_PAUSED != null)
        {
            GAME_PAUSED(true);
        }

        titleText.text = npcName;
        panel.blocksRaycasts = true;
        panel.DOFade(1, 0.25f);
        _armatureComponent.armature.animation.Play(npcName, 1);

        if (cardFoundClip != null)
        {
            SFXManager.Instance.PlaySound(cardFoundClip);
        }
    }

    void AnimationEventHandler(string type, EventObject eventObject)
    {
        // Fades the panel out and lets clicks pass again; the unpause below uses the same fromShop
        // test as ShowAnimation, so pause and unpause come as a pair.
        panel.DOFade(0, 0.25f);
        panel.blocksRaycasts = false;
        AnimationRunning = false;
        if (!fromShop && GAME_PAUSED != null)
        {
            GAME_PAUSED(false);
        }
    }

    void OnDestroy()
    {
        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.COMPLETE, AnimationEventHandler);
        }
    }
}
