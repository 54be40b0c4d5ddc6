/*
 * Drives a projectile fired by an enemy. Initialize puts it at the enemy's position with its
 * physics asleep and kinematic, and subscribes to pause and unpause. Throw releases it from its
 * parent, rotates it and applies an impulse along that heading. FixedUpdate destroys it once x
 * reaches finalX. A collision or trigger with anything not tagged bounds calls SendEvent on the
 * owning enemy, and every contact destroys the bullet. OnDestroy unsubscribes the pause handlers.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    [SerializeField]
    protected Rigidbody2D rigid;
    [SerializeField]
    protected Collider2D coll;
    [SerializeField]
    protected AudioClip audioClip;

    private EnemyCharacter enemy;

    public static event EnemyBulletEvents Hit;


    [SerializeField]
    protected bool paused;
    /// <summary>
    /// This is the x threshold at or below which FixedUpdate destroys the bullet. Throw overwrites
    /// it, with 5 when no value is passed.
    /// </summary>
    protected float finalX = -8;

    //--------------------------------------------------------------------------
    public virtual void Initialize(EnemyCharacter enemy)
    {
        this.enemy = enemy;

        rigid = GetComponent<Rigidbody2D>();
        coll = GetComponent<Collider2D>();
        if (rigid != null)
        {
            // Keeping the body asleep and kinematic holds the bullet still at the enemy until
            // Throw turns physics back on.
            rigid.Sleep();
            rigid.isKinematic = true;
        }

        transform.position = enemy.transform.position;

        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;

        paused = false;
    }

    //--------------------------------------------------------------------------
    protected virtual void OnGamePausedHandler()
    {
        paused = true;
    }

    protected virtual void OnGameUnPausedHandler()
    {
        paused = false;
    }

    //--------------------------------------------------------------------------

    protected virtual void FixedUpdate()
    {
        //
        // When out of the screen.. Destroy it..!
        //
        if (transform.position.x <= finalX)
        {
            DestroyGameObject();
        }
    }

    //--------------------------------------------------------------------------
    public void Throw(Vector2 vel, float angle, float finalX = 5)
    {
        this.finalX = finalX;
        // Unparenting stops the bullet from moving with the enemy once it is thrown.
        transform.parent = null;
        transform.eulerAngles = new Vector3(0, 0, angle);

        // The sound and the launch happen only when a Rigidbody2D exists. The integer Range gives
        // an impulse of 40 to 69 along the rotated right axis.
        if (rigid != null)
        {
            SFXManager.Instance.PlaySound(audioClip);
            rigid.WakeUp();
            rigid.isKinematic = false;

            rigid.AddForce(transform.right * UnityEngine.Random.Range(40, 70), ForceMode2D.Impulse);
        }
    }

    //--------------------------------------------------------------------------

    protected virtual void OnCollisionEnter2D(Collision2D other)
    {
        // Hitting bounds just removes the bullet. Any other contact first notifies the owning
        // enemy through SendEvent.
        if (other.gameObject.tag.Equals("bounds"))
        {
            DestroyGameObject();
        }
        else
        {
            if (enemy != null)
            {
                enemy.SendEvent(enemy);
            }
            DestroyGameObject();
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag.Equals("bounds"))
        {
            DestroyGameObject();
        }
        else
        {
            if (enemy != null)
            {
                enemy.SendEvent(enemy);
            }
            DestroyGameObject();
        }
    }

    //--------------------------------------------------------------------------

    protected virtual void DispatchEvent(GameObject other)
    {
        if (Hit != null)
            Hit();
    }

    //--------------------------------------------------------------------------

    protected virtual void DestroyGameObject()
    {
        Destroy(gameObject);
    }

    //--------------------------------------------------------------------------

    public override string ToString()
    {
        return string.Format("EnemyBullet");
    }

    //--------------------------------------------------------------------------

    protected virtual void OnDestroy()
    {
        HudUI.GAME_PAUSED -= OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
    }
}
