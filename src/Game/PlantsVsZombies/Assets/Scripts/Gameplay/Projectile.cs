using UnityEngine;
using System.Collections.Generic;

public class Projectile : KamikazeBee
{
    #region Overrided Functions

    /// <summary>
    /// Initialize data for the projectile
    /// </summary>
    /// <param name="nameOfWeapon">Name of weapon.</param>
    public override void Initialize(string nameOfWeapon)
    {
        rigid = GetComponent<Rigidbody2D>();
        coll = GetComponent<Collider2D>();
        trailRenderer = GetComponent<TrailRenderer>();

        if (rigid != null)
        {
            rigid.Sleep();
            // Kept asleep and kinematic until Throw, so it ignores gravity while it is held.
            rigid.isKinematic = true;
        }

        if (trailRenderer != null)
        {
            trailRenderer.sortingLayerName = "Effects";
        }

        weaponRef = WeaponsManager.Instance.GetWeaponByName(nameOfWeapon);
        // Every weapon except Shotgun takes a new signature. Shotgun projectiles reuse the current
        // one.
        if (!weaponRef.Name.Equals("Shotgun"))
        {
            MainChar.signature++;
        }
        weaponRef.signature = MainChar.signature;

        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("radius"))
        {
            Dictionary<string, object> data = (Dictionary<string, object>)weaponRef.ExtraData["radius"];
            // The radius table is keyed by level as a string. The 2.0 default applies only when
            // there is no radius table at all.
            if (data.ContainsKey(weaponRef.CurrentLevel.ToString()))
            {
                radius = (float)System.Convert.ToDouble(data[weaponRef.CurrentLevel.ToString()]);
            }
        }
        else
        {
            radius = 2.0f;
        }

        ypos = -1.5f;
        blastPosAdjust = 4.5f;

        // These handlers are subscribed again on every Initialize.
        HudUI.GAME_PAUSED += OnGamePausedHandler;
        PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;
        paused = false;
    }

    /// <summary>
    /// Throw the specified object towards target.
    /// </summary>
    /// <param name="target">Target.</param>
    public virtual void Throw(Vector3 target)
    {
        //When the projectile is thrown, it is released from its parent.
        transform.parent = null;

        //Let's calculate vertical velocity.
        Vector3 newVelocity = (target - transform.position);
        //Target - current height.
        float heightDiff = newVelocity.y;
        // The launch direction is set to 45 degrees: horizontal distance d forward and d up. The
        // speed is sqrt((d + height difference) * g). Example: a target 6 right and 2 up with g
        // 9.81 gives direction (6,6) and speed sqrt(8 * 9.81) ≈ 8.86.
        newVelocity.y = 0;
        //get horizontal distance between target point and starting point.
        float distance = newVelocity.magnitude;
        newVelocity.y = distance;
        distance += heightDiff;

        float launchSpeed = Mathf.Sqrt(distance * Physics.gravity.magnitude);

        Vector3 velocity = launchSpeed * newVelocity.normalized;

        //This is where the throwing starts.
        rigid.WakeUp();

        rigid.isKinematic = false;
        // Impulse adds momentum, so the resulting speed is this velocity divided by the body's
        // mass.
        rigid.AddForce(velocity, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Raises the collision enter2d event.
    /// </summary>
    /// <param name="other">Other.</param>
    protected override void OnCollisionEnter2D(Collision2D other)
    {
    }

    public override string ToString()
    {
        return string.Format("GrenadeLauncher");
    }
    #endregion

}
