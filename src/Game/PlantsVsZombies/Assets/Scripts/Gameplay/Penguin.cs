/*
 * Raises PenguinFreezed(true) as soon as it starts. It then counts down freezTime over unpaused
 * frames only, and at the end raises false and destroys itself.
 */
using UnityEngine;
using System.Collections;
using DragonBones;

public delegate void PenguinEvent(bool freez);

//secondary weapon: while it stands on the field the enemies are frozen (slowed) and no new ones come
public class Penguin : Bullet
{
    public static event PenguinEvent PenguinFreezed;

    [SerializeField]
    private UnityArmatureComponent _armatureComponent;

    [SerializeField]
    private string freezState = "Freez";

    [SerializeField]
    private float freezTime = 5f;

    private bool freezing;

    void Start()
    {
        _armatureComponent = GetComponent<UnityArmatureComponent>();
        if (_armatureComponent != null)
        {
            _armatureComponent.armature.animation.Play(freezState, -1);
        }
        Freez(true);
        StartCoroutine("Unfreez");
    }

    IEnumerator Unfreez()
    {
        float timeLeft = freezTime;
        while (timeLeft > 0)
        {
            // Yields before counting, so each frame subtracts that frame's deltaTime. Paused
            // frames subtract nothing, so a pause stretches the freeze.
            yield return null;
            if (!paused)
            {
                timeLeft -= Time.deltaTime;
            }
        }
        Freez(false);
        DestroyGameObject();
    }

    void Freez(bool freez)
    {
        freezing = freez;
        if (PenguinFreezed != null)
        {
            PenguinFreezed(freez);
        }
    }

    //it stands still: no flight, and nothing to hit
    protected override void FixedUpdate()
    {
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // When it is destroyed before the countdown ends, listeners still get the release; after a
        // normal end freezing is already false, so the release isn't sent twice.
        if (freezing)
        {
            Freez(false);
        }
    }
}
