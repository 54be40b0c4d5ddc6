using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Guarantees the SpriteRenderer that Start fetches and every fade uses.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class Preloader : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private Sprite makeInIndia;

    private void Start ()
    {
        var eventName = "Preloader";
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("coins", GameData.Instance.UserLevel);
        eventParams.Add("version", Application.version);
        Analytics.CustomEvent(eventName, eventParams);

        spriteRenderer = GetComponent<SpriteRenderer>();
        DOTween.Init();

        FadeIn();
        // Timeline: the logo fades in over 1 s and fades out at 3 s. The second sprite fades in at
        // about 3.25 s and fades out at 5.25 s. The "splash" scene loads at about 5.5 s.
        Invoke("FadeOutLogo", 3f);

        // -1 is SleepTimeout.NeverSleep, keeping the screen on.
        Screen.sleepTimeout = -1;
    }

    public void FadeOutLogo()
    {
        spriteRenderer.DOFade(0f, 0.25f).OnComplete(ShowMakeInIndia);
    }

    private void ShowMakeInIndia()
    {
        spriteRenderer.sprite = makeInIndia;
        spriteRenderer.DOFade(1f, 0.25f);
        Invoke("HideMakeInIndia", 2f);
    }

    private void HideMakeInIndia()
    {
        spriteRenderer.DOFade(0f, 0.25f).OnComplete(Complete);
    }

    private void Complete()
    {
        Destroy(this.gameObject);
        // Destroy takes effect at the end of the frame, so this line still runs; "splash" must be
        // a scene in the build.
        UnityEngine.SceneManagement.SceneManager.LoadScene("splash");
    }

    public void FadeIn()
    {
        // A zero-duration fade sets alpha to 0 at once, so the next fade starts from fully
        // transparent.
        spriteRenderer.DOFade(0f, 0f);
        spriteRenderer.DOFade(1f, 1f);
    }

    void DidLaunchWithLocalNotificationEvent (VoxelBusters.NativePlugins.CrossPlatformNotification _notification)
    {
        print ("Application did launch with local notification."+_notification.UserInfo);
        print ("clearing all nitifications");
    }

    void DidReceiveLocalNotificationEvent (VoxelBusters.NativePlugins.CrossPlatformNotification _notification)
    {
        print ("Application received local notification.");
    }

    void OnEnable ()
    {
        print ("registering notification invoke");
        //Check if app is launched by clicking notification. This is useful when app is in killed state and on tap of notification you want to do something.
        //Check if app receives notification while in foreground. This is useful when app is in foreground and on receive of notification you want to do something.
        VoxelBusters.NativePlugins.NotificationService.DidLaunchWithLocalNotificationEvent    += DidLaunchWithLocalNotificationEvent;
        VoxelBusters.NativePlugins.NotificationService.DidReceiveLocalNotificationEvent       += DidReceiveLocalNotificationEvent;
    }

    void OnDestroy ()
    {
        VoxelBusters.NativePlugins.NotificationService.DidLaunchWithLocalNotificationEvent    -= DidLaunchWithLocalNotificationEvent;
        VoxelBusters.NativePlugins.NotificationService.DidReceiveLocalNotificationEvent       -= DidReceiveLocalNotificationEvent;
    }

}
