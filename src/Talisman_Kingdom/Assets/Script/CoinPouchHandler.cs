/*
 * Drives a coin pouch that flies across the screen and pays out coins when hit. Initialize must be
 * called to subscribe to pause, death, round-over, card and menu events, and OnDestroy
 * unsubscribes them. Start plays the flying animation and tweens the pouch from x=10 to x=-10. It
 * may also set up hit tutorial 6, which DisplayTutorial shows later. Reveal raises CoinChanged,
 * shows a pooled message, stops the tween and plays the collected animation. When that animation
 * completes, AnimationEventHandler calls Remove. Remove finishes any tutorial, disables the
 * collider, kills tweens and destroys the object, and it also runs when the flight tween ends.
 */
using UnityEngine;
using DragonBones;
using DG.Tweening;
using System;

public class CoinPouchHandler : MonoBehaviour
{
    [SerializeField]
    protected UnityArmatureComponent _armatureComponent;

    [SerializeField]
    protected Animation animator;

    [SerializeField]
    private AudioClip defaultClip;

    [SerializeField]
    private AudioClip revealClip;

    [SerializeField]
    private Collider2D coll;

    //----------------------------------------------------------------------------

    private Tutorial tutorial;
    public static event CoinPouchEvent CoinChanged;
    private Tweener tweener;

    //----------------------------------------------------------------------------
    private string defaultState = "Coinfly";
    private string collectedState = "Shot";    

    //----------------------------------------------------------------------------    
    public void Initialize()
    {
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        MainChar.Killed += OnMainCharacterKilledHandler;
        MainChar.RoundOver += OnMainCharacterKilledHandler;
        CardFoundHandler.GAME_PAUSED += OnCardFoundPausedHandler;
        PauseUI.SHOW_MAIN_MENU += Remove;
        PauseUI.REPLAY += Remove;
    }

    /// <summary>
    /// A true flag freezes the flight tween and makes the pouch unhittable; false resumes both.
    /// </summary>
    private void OnCardFoundPausedHandler(bool cardPaused)
    {
        if (cardPaused)
        {
            tweener.Pause();
            coll.enabled = false;
        }
        else
        {
            tweener.Play();
            coll.enabled = true;
        }
    }

    protected virtual void OnMainCharacterKilledHandler(MainChar mainChar)
    {
        Remove();
    }

    //----------------------------------------------------------------------------
    void Start()
    {
        //
        // Init Dragon AnimationHandler
        //

        if (_armatureComponent != null)
        {
            // The listener is removed again in OnDestroy, and only under the same null check on
            // the armature component.
            animator = _armatureComponent.armature.animation;
            _armatureComponent.AddEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);


            //
            // Play the animation form animator.
            // If LoopCount > 0, the animaiton will stoped. else if loopCount < 0 the animation will loop Infinitly.
            //
            if (animator != null)
            {
                animator.Play(defaultState);
            }

            //
            // Play launch sound
            //
            if (defaultClip != null)
            {
                SFXManager.Instance.PlaySound(defaultClip);
            }

            // The pouch starts at x=10 with a random height from 0 to 2. It moves linearly to
            // x=-10 over 10 seconds, 2 units per second, and is removed when it arrives.
            transform.position = new Vector3(10, UnityEngine.Random.Range(0.0f, 2.0f), 0);
            tweener = transform.DOMoveX(-10, 10).SetEase(Ease.Linear).OnComplete(Remove);

            //
            // Show Hit Tutorial
            //
            coll = GetComponent<Collider2D>();
            // While tutorial 6 is unfinished, the collider stays off until DisplayTutorial runs
            // 2.5 seconds later, when the pouch has flown to about x=5.
            tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(6);
            if (tutorial != null)
            {
                TutorialHandler.Instance.StartTutorial(true);
                coll.enabled = false;
                Invoke("DisplayTutorial", 2.5f);
            }
        }
    }

    private void DisplayTutorial()
    {
        if (tutorial != null)
        {
            // The flight tween pauses here so the pouch waits at the pointer. The box collider is
            // tripled to make the tutorial tap easier, and the UI appears half a unit right of and
            // below the pouch.
            tweener.Pause();
            coll.enabled = true;
            (coll as BoxCollider2D).size = ((coll as BoxCollider2D).size) * 3;
            Vector3 targetPos = new Vector3(transform.position.x + 0.5f, transform.position.y - 0.5f, transform.position.z);
            TutorialHandler.Instance.DisplayUI(6, targetPos);
        }
    }
    //----------------------------------------------------------------------------

    public void Reveal()
    {
        // The amount is ten per selected level plus an integer from -5 to 9. For example, level 3
        // gives 25 to 39.
        int coinAmnt = (RootUI.selectedLevel * 10) + UnityEngine.Random.Range(-5, 10);

        if (coll != null)
        {
            coll.enabled = false;
        }

        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(6);
        }
        // Setting tutorial to null stops Remove from calling Complete(6) a second time.
        tutorial = null;

        var displayMessage = MessagePool.Instance.GetPooledObject();
        displayMessage.transform.position = transform.position;
        // Listeners get the full amount. Only the displayed number is divided by
        // ReplayCoinsDevider once the level is cleared, using integer division that truncates.
        if (CoinChanged != null)
            CoinChanged(coinAmnt);
        coinAmnt = (RootUI.cleared) ? coinAmnt / GameData.Instance.ReplayCoinsDevider : coinAmnt;
        displayMessage.Tween(coinAmnt.ToString());

        // Killing the transform's tweens stops the flight, so the collected animation plays where
        // the pouch was hit.
        DG.Tweening.DOTween.Kill(transform);
        //
        // Play the animation form animator.
        // If LoopCount > 0, the animaiton will stoped. else if loopCount < 0 the animation will loop Infinitly.
        //
        if (animator != null)
        {
            animator.Play(collectedState);
        }

        //
        // Play reveal sound
        //
        if (revealClip != null)
        {
            SFXManager.Instance.PlaySound(revealClip);
        }
    }

    //----------------------------------------------------------------------------

    protected virtual void AnimationEventHandler(string type, EventObject eventObject)
    {
        switch (type)
        {
            case EventObject.LOOP_COMPLETE:
                // Only the end of the collected animation removes the pouch; the looping flight
                // animation does not.
                if (eventObject.animationState.name == collectedState)
                {
                    Remove();
                }
                break;
        }
    }

    //----------------------------------------------------------------------------

    private void OnGamePausedHandler()
    {
        // These pause and resume every tween on this transform, including the flight tween.
        transform.DOPause();
    }

    private void OnGameUnPausedHandler()
    {
        transform.DOPlay();
    }

    //----------------------------------------------------------------------------

    private void Remove()
    {
        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(6);
        }
        tutorial = null;

        if (coll != null)
        {
            coll.enabled = false;
        }
        // Tweens are killed before Destroy so none of them touches the destroyed transform.
        transform.DOKill(false);
        Destroy(gameObject);
    }

    //----------------------------------------------------------------------------

    void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        MainChar.Killed -= OnMainCharacterKilledHandler;
        MainChar.RoundOver -= OnMainCharacterKilledHandler;
        CardFoundHandler.GAME_PAUSED -= OnCardFoundPausedHandler;
        PauseUI.SHOW_MAIN_MENU -= Remove;
        PauseUI.REPLAY -= Remove;

        if (_armatureComponent != null)
        {
            _armatureComponent.RemoveEventListener(EventObject.LOOP_COMPLETE, AnimationEventHandler);
        }
    }
}
