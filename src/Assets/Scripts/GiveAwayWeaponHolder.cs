using UnityEngine;
using DG.Tweening;

//the box floating over the field (collider tagged "giveaway"): a tap reveals its GiveAwayWeapon, else it vanishes after a while
public class GiveAwayWeaponHolder : MonoBehaviour
{
    public static event WeaponEvents Added;
    public static event WeaponEvents Removed;

    [SerializeField]
    private GiveAwayWeapon giveAwayWeapon;

    //seconds it stays when nobody taps it (the level data may add more)
    [SerializeField]
    private float lifeTime = 8f;

    private float timeLeft;
    private Weapon weapon;
    private Collider2D coll;
    private Tutorial tutorial;
    private bool paused, removed;

    public void Initialize(GiveAwayWeapon giveAwayWeapon, int extraTime)
    {
        this.giveAwayWeapon = giveAwayWeapon;
        weapon = WeaponsManager.Instance.GetWeaponByName(giveAwayWeapon.ToString());
        timeLeft = lifeTime + extraTime;
        coll = GetComponent<Collider2D>();

        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        CardFoundHandler.GAME_PAUSED += OnCardFoundPausedHandler;

        if (Added != null)
        {
            Added(weapon);
        }

        tutorial = TutorialHandler.Instance.GetUnfinishedTutorialById(5);
        if (tutorial != null)
        {
            TutorialHandler.Instance.StartTutorial(true);
            Vector3 targetPos = new Vector3(transform.position.x + 0.5f, transform.position.y - 0.5f, transform.position.z);
            TutorialHandler.Instance.DisplayUI(5, targetPos);
        }
    }

    void Update()
    {
        if (paused || removed || tutorial != null)
        {
            return;
        }

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            removed = true;
            coll.enabled = false;
            transform.DOScale(Vector3.zero, 0.5f).OnComplete(Remove);
        }
    }

    public void Reveal()
    {
        if (removed)
        {
            return;
        }
        removed = true;
        coll.enabled = false;

        if (tutorial != null)
        {
            TutorialHandler.Instance.Complete(5);
            tutorial = null;
        }

        giveAwayWeapon.Reveal();
        Remove();
    }

    void Remove()
    {
        if (Removed != null)
        {
            Removed(weapon);
        }
        transform.DOKill();
        Destroy(gameObject);
    }

    void OnGamePausedHandler()
    {
        paused = true;
    }

    void OnGameUnPausedHandler()
    {
        paused = false;
    }

    void OnCardFoundPausedHandler(bool cardPaused)
    {
        paused = cardPaused;
    }

    void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
        CardFoundHandler.GAME_PAUSED -= OnCardFoundPausedHandler;
    }
}
