/*
 * Runs a boss enemy through three phases: floating in at y 0, an appear animation once it reaches
 * stopAt, and then movement toward a fixed main-character point. Create sets floating, and Start
 * plays the float animation. Update calls OnMoveCompleteHandler when the x threshold is reached,
 * which switches the flags to appearing. AnimationEventHandler clears appearing when the appear
 * loop completes, and from then on Update moves the boss each frame.
 */
using UnityEngine;
using DG.Tweening;

public class FloatingBoss : EnemyCharacter 
{
    /// <summary>
    /// floating is true from Create until the boss reaches stopAt; while appearing is true, Update
    /// does nothing.
    /// </summary>
    protected bool floating;
     protected bool appearing;

    /// <summary>
    /// The state of the animation.
    /// </summary>
    [SerializeField]
    protected string floatState;
    [SerializeField]
    protected string AppeareState;

    [SerializeField]
    protected AudioClip floatSound;
    [SerializeField]
    protected AudioClip appearSound;

    protected override void Start()
    {
        // The float animation and its sound start once; the sound is not repeated.
        base.Start();
        if(animator != null)
        {
            animator.Play(floatState, -1);
            if(floatSound != null)
            {
				SFXManager.Instance.PlaySound(floatSound, false, false);
            }
        }        
    }

    /// <summary>
    /// Called when float complte, changes animationState,
    /// plays another sound
    /// </summary>
    void OnMoveCompleteHandler()
    {
        // Setting appearing freezes Update until the appear loop completes in
        // AnimationEventHandler.
        animator.Play(AppeareState, -1);
        if(appearSound != null)
        {
            SFXManager.Instance.PlaySound(appearSound, false, false);
        }
        floating = false;
        appearing = true;
    }

    /// <summary>
    /// Create the specified deadWeaponGiveAwayId, deadWeaponGiveAwayCount and moreHealth.
    /// </summary>
    /// <param name="deadWeaponGiveAwayId">Dead weapon give away id.</param>
    /// <param name="deadWeaponGiveAwayCount">Dead weapon giv away count.</param>
    /// <param name="moreHealth">More health.</param>
    public override void Create(int deadWeaponGiveAwayId = 0, int deadWeaponGiveAwayCount = 0, double moreHealth = 0, string version = "", bool positionOverride = false)
    {
        // Passes true for positionOverride whatever the caller gave, then fixes y at 0 so the
        // float-in happens on the centre line.
        base.Create(deadWeaponGiveAwayId, deadWeaponGiveAwayCount, moreHealth, version, true);
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        // Draws the boss 100 orders above the manager's running counter; with a counter of 1003 it
        // gets 1103.
        origionalSortingOrderDepth = 100 + EnemyManager.Instance.sortingOrder;
        floating = true;
        appearing = false;
    }

    /// <summary>
    /// Animations the event handler.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="eventObject">Event object.</param>
    protected override void AnimationEventHandler(string type, DragonBones.EventObject eventObject)
    {
        // The base handler runs first; after that, start and frame events are only logged.
        base.AnimationEventHandler(type, eventObject);
        switch (type) 
		{
		case "start":
			print ("started: " + eventObject.animationState.name);
			break;
		case "frameEvent":
			print("frame event: " + eventObject.animationState.name);
			break;
		case "loopComplete":
                // playing main movement
                if(eventObject.animationState.name == AppeareState)
                {
				    animator.Play(walkState, -1);
    				if(walkSound != null)
                    {
                        SFXManager.Instance.PlaySound(walkSound, false, false);
                    }
                    appearing = false;
                }
                else if(eventObject.animationState.name == walkState)
                {
                    if(walkSound != null)
                    {
                        SFXManager.Instance.PlaySound(walkSound, false, false);
                    }
                }
			break;
		}
    }
	
    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update() 
	{
		// Any one of these flags halts all movement for the frame.
		if(!canMove || paused || cardFoundAnim || appearing)
        {
            return;
        }

        // The target is reset every frame to a fixed point, overriding any value set elsewhere.
        mainCharPos = new Vector2(-5.4f, 0f);
        if(floating)
        {
            // Checked only while floating; OnMoveCompleteHandler clears floating, so the appear
            // phase starts just once.
            if(transform.position.x <= stopAt)
            {
                OnMoveCompleteHandler();
				return;
            }
        }

        if(canFly)
        {
            FlyUpdate();
        }
        else if(freez)
        {
            // Frozen speed is speed divided by half of freezDivider; a divider of 4 halves the
            // speed.
            float speed = this.speed / (freezDivider / 2);
            transform.position = Vector2.MoveTowards(transform.position, mainCharPos, speed * Time.deltaTime);
        }
        else
        {
            // MoveTowards steps at most speed·deltaTime and never overshoots the target.
            transform.position = Vector2.MoveTowards(transform.position, mainCharPos, speed * Time.deltaTime);
        }
    }


    public override string ToString()
    {
        return string.Format("FloatingBoss");
    }
}
