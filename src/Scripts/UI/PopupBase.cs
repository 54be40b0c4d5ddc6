/*
 * Base class for popups that slide in to x 0 and out to x -1500, fade a background, and scale
 * their buttons and toggles; they can also play DragonBones open, stay and close states. Show
 * activates the object and then either plays the opening state, whose loop-complete event leads to
 * StaticState, or fades in the background and calls StaticState when the fade ends. Hide disables
 * and shrinks the controls, then either plays the closing state or goes straight to HidePopup.
 * HidePopup fades the background, calls Closed, and finally moves the popup off-screen and
 * deactivates it. Subclasses plug in through virtual hooks such as InitializeEvents,
 * UpdateDatabase, Shown, Closed and the state-start methods.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using DG.Tweening;

using DragonBones;

public class PopupBase : MonoBehaviour
{
    [Header("Common Settings")]
    [SerializeField]
    protected Image background;
    protected Image backgroundImage;
    [SerializeField]
    protected RectTransform rectTrans;
    [SerializeField]
    protected DragonBones.Animation animator;
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;
    [SerializeField]
    protected RootUI rootUI;
    [SerializeField]
    protected List<Button> buttons;
    [SerializeField]
    protected List<Transform> extraHidingPool;
    [SerializeField]
    protected List<Toggle> toggles;

    /// <summary>
    /// Set by subclasses before Hide and read in their Closed override.
    /// </summary>
    protected string lastAction;
    /// <summary>
    /// Stored by Show for subclasses; this class does not read it.
    /// </summary>
    protected string targetAction;

    /// <summary>
    /// Names of the armature animations. PlayState compares against them to call the matching start
    /// hook, and an empty stayState skips the stay animation.
    /// </summary>
    public string openingState = "open";
    public string closingState = "close";
    public string stayState = "stay";

    /// <summary>
    /// Buttons and toggles are collected from direct children only when the serialized lists are
    /// null, and grandchildren are not searched. The controls start at scale 0 and stay disabled
    /// until the popup finishes opening.
    /// </summary>
    protected virtual void Start()
    {
        if (this._armatureComponent == null)
        {
            this._armatureComponent = this.GetComponentInChildren<UnityArmatureComponent>();
        }
        background = this.GetComponent<Image>();
        rectTrans = this.GetComponent<RectTransform>();

        if (this.buttons == null)
        {
            buttons = new List<Button>();
            foreach (Transform child in transform)
            {
                Button button = child.GetComponent<Button>();
                if (button != null)
                {
                    this.buttons.Add(button);
                }
            }
        }

        if (this.toggles == null)
        {
            this.toggles = new List<Toggle>();
            foreach (Transform child in transform)
            {
                Toggle toggle = child.GetComponent<Toggle>();
                if (toggle != null)
                {
                    this.toggles.Add(toggle);
                }
            }
        }

        InitializeEvents();
        DisplayButtons(false, 0);
        lastAction = string.Empty;
    }

    protected virtual void UpdateDatabase()
    {

    }

    /// <summary>
    /// The zero-length tween moves the popup off-screen at once, and its completion deactivates the
    /// object, so a popup stays hidden until Show.
    /// </summary>
    public void Initialize(RootUI rootUI)
    {
        this.rootUI = rootUI;

        rectTrans.DOAnchorPosX(-1500, 0)
           .OnComplete(DisableMe);

        InitializeUI();
    }

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {

        switch (type)
        {
            // Only LOOP_COMPLETE is handled. When the opening state ends, the popup moves to the
            // stay state and StaticState; when the closing state ends, the armature is hidden and
            // HidePopup runs.
            case EventObject.LOOP_COMPLETE:
                if (eventObject.animationState.name == openingState)
                {
                    if (!string.IsNullOrEmpty(this.stayState))
                    {
                        PlayState(stayState);
                    }
                    StaticState();
                }
                else if (eventObject.animationState.name == closingState)
                {
                    this._armatureComponent.gameObject.SetActive(false);
                    HidePopup();
                }
                break;
        }
    }

    protected virtual void InitializeUI()
    {
    }

    protected virtual void InitializeEvents()
    {

    }

    protected virtual void Shown()
    {

    }

    public virtual void Show(string targetAction = null)
    {
        this.targetAction = targetAction;
        UpdateDatabase();

        if (extraHidingPool != null && extraHidingPool.Count > 0)
        {
            foreach (Transform trans in extraHidingPool)
            {
                trans.gameObject.SetActive(true);
            }
        }

        this.gameObject.SetActive(true);
        float startAnimTime = 0.25f;

        if (this._armatureComponent != null)
        {
            // With an armature, the slide to x 0 is instant and the opening animation carries the
            // entrance; without one, the slide takes 0.25 s.
            startAnimTime = 0f;

            background.DOFade(0.75f, 0.25f);

            this._armatureComponent.gameObject.SetActive(true);
            this.animator = this._armatureComponent.armature.animation;

            // Show can run many times, so the listener is added only once. RemoveEvents removes it
            // on destroy.
            if (!this._armatureComponent.HasEventListener(EventObject.LOOP_COMPLETE))
            {
                this._armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
            }
            PlayState(openingState);
        }
        else
        {
            background.DOFade(0.75f, 0.25f)
                .OnComplete(StaticState);
            if (backgroundImage != null)
            {
                backgroundImage.GetComponent<RectTransform>().DOPunchScale(Vector2.one, 0.25f, 10);
            }
        }

        rectTrans.DOAnchorPosX(0, startAnimTime);
    }

    protected virtual void StaticState()
    {
        DisplayButtons(true, 0.05f);
        Shown();
    }

    void PlayState(string stateName)
    {
        if (this.animator != null)
        {
            // Plays the state once (play count 1), so LOOP_COMPLETE marks its end.
            this.animator.Play(stateName, 1);
        }

        // The start hooks run whether or not an animator is set.
        if (stateName.Equals(openingState))
        {
            OnOpenStateStart();
        }
        else if (stateName.Equals(stayState))
        {
            OnStayStateStart();
        }
        else if (stateName.Equals(closingState))
        {
            OnClosingStateStart();
        }
    }

    protected virtual void OnOpenStateStart()
    {

    }

    protected virtual void OnStayStateStart()
    {

    }

    protected virtual void OnClosingStateStart()
    {

    }

    void HidePopup()
    {
        background.DOFade(0.0f, 0.25f)
            .OnComplete(HideBackground);

        if (backgroundImage != null)
        {
            backgroundImage.GetComponent<RectTransform>().DOPunchScale(Vector2.zero, 0.25f, 10);
        }

        // Closed runs right away, while the background is still fading. HideBackground deactivates
        // the object only after the 0.25 s fade.
        Closed();
    }

    void HideBackground()
    {
        rectTrans.DOAnchorPosX(-1500, 0)
            .OnComplete(DisableMe);
    }

    /// <summary>
    /// The controls are disabled first, so no further clicks arrive during the closing animation.
    /// </summary>
    public virtual void Hide()
    {
        ActivateButtons(false);
        DisplayButtons(false, 0.25f);

        if (extraHidingPool != null && extraHidingPool.Count > 0)
        {
            foreach (Transform trans in extraHidingPool)
            {
                trans.gameObject.SetActive(false);
            }
        }

        Closing();
    }

    void Closing()
    {
        if (this._armatureComponent != null)
        {
            PlayState(closingState);
        }
        else
        {
            HidePopup();
        }
    }

    protected virtual void Closed()
    {

    }

    protected virtual void ActivateButtons(bool state = false)
    {
        if (buttons != null && buttons.Count > 0)
        {
            foreach (Button button in this.buttons)
            {
                button.enabled = state;
                button.interactable = state;
            }
        }

        if (this.toggles != null && this.toggles.Count > 0)
        {
            foreach (Toggle toggle in this.toggles)
            {
                toggle.interactable = state;
            }
        }
    }

    protected virtual void DisplayButtons(bool show, float time = 0.25f)
    {
        // Buttons and toggles are scaled to 1 or 0 over the given time, and button Animators are
        // switched off while the controls are hidden. The final ActivateButtons call makes
        // interactability match visibility.
        Vector3 scale = show ? Vector3.one : Vector3.zero;

        if (this.buttons != null && this.buttons.Count > 0)
        {
            foreach (Button button in this.buttons)
            {
                Animator buttonAnimator = button.GetComponent<Animator>();
                if (buttonAnimator != null)
                {
                    buttonAnimator.enabled = show;
                }
                button.GetComponent<RectTransform>().DOScale(scale, time);
            }
        }

        if (this.toggles != null && this.toggles.Count > 0)
        {
            foreach (Toggle toggle in this.toggles)
            {
                toggle.GetComponent<RectTransform>().DOScale(scale, time);
            }
        }

        ActivateButtons(show);
    }


    protected virtual void RemoveEvents()
    {
        if (this._armatureComponent != null)
        {
            this._armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }

    protected virtual void OnDestroy()
    {
        RemoveEvents();
    }

    protected virtual void DisableMe()
    {
        this.gameObject.SetActive(false);
    }
}
