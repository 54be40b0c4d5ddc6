using UnityEngine;
using System.Collections.Generic;

//secondary weapon dropped by WeaponsUI: dives from where it is placed down to the ground and blows up (also the base of the grenade, Projectile)
public class KamikazeBee : Bullet
{
    //the explosion effect that hands the enemies in reach to the hit handling
    [SerializeField]
    protected Blast blast;

    [SerializeField]
    protected float speed = 6f;

    //reach of the explosion
    protected float radius = 2f;
    //height of the ground where it blows up
    protected float ypos;
    //how far right of where it is placed it comes down (WeaponsUI places it this far left of the drop point)
    protected float blastPosAdjust;

    public override void Initialize(string nameOfWeapon)
    {
        base.Initialize(nameOfWeapon);

        if (weaponRef.ExtraData != null && weaponRef.ExtraData.ContainsKey("radius"))
        {
            Dictionary<string, object> data = (Dictionary<string, object>)weaponRef.ExtraData["radius"];
            if (data.ContainsKey(weaponRef.CurrentLevel.ToString()))
            {
                radius = (float)System.Convert.ToDouble(data[weaponRef.CurrentLevel.ToString()]);
            }
        }

        ypos = EnemyManager.Instance.Pos[1];
        blastPosAdjust = 4f;
    }

    //runs once WeaponsUI has placed it; a thrown Projectile is already flying
    protected virtual void Start()
    {
        if (rigid.isKinematic)
        {
            Vector2 target = new Vector2(transform.position.x + blastPosAdjust, ypos);
            rigid.WakeUp();
            rigid.isKinematic = false;
            rigid.gravityScale = 0;
            rigid.velocity = (target - (Vector2)transform.position).normalized * speed;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (!rigid.isKinematic && rigid.velocity.y < 0 && transform.position.y <= ypos)
        {
            Explode();
        }
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        if (!rigid.isKinematic && other.CompareTag("enemy"))
        {
            Explode();
        }
    }

    protected virtual void Explode()
    {
        rigid.velocity = Vector2.zero;
        rigid.isKinematic = true;
        Blow();
        DestroyGameObject();
    }

    //hits every enemy within the radius through a Blast
    protected void Blow()
    {
        List<GameObject> enemies = new List<GameObject>();
        foreach (Collider2D hit in Physics2D.OverlapCircleAll(transform.position, radius))
        {
            if (hit.GetComponent<IEnemyCharacter>() != null)
            {
                enemies.Add(hit.gameObject);
            }
        }

        Blast blastClone = Instantiate(blast, transform.position, Quaternion.identity);
        blastClone.Initialize(weaponRef.Name);
        blastClone.SendEnemies(enemies);
    }
}
