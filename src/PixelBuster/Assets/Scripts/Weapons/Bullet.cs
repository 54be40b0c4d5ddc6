using System;
using UnityEngine;
using DragonBones;

public delegate void BulletEvents(GameObject other, Weapon weapon);
public delegate void BulletCountChangeEvents(Weapon weapon);

//main class for dealing with bullet animations and movements
public class Bullet : MonoBehaviour 
{
	//weapon reference of this bullet.
	[SerializeField]
	protected Weapon weaponRef;
	[SerializeField]
	protected Rigidbody2D rigid;

	[SerializeField]
	protected Collider2D coll;

	[SerializeField]
	protected AudioClip audioClip;

	[SerializeField]
	protected TrailRenderer trailRenderer;

	//use to verify weather two shotgun bullets colided or not
	[SerializeField]
	protected int signature;

	protected bool paused = false;

	protected float finalX = 8f;

	//delegate event to send collision data to BulletController
	public static event BulletEvents Hit;
	public static event BulletCountChangeEvents bulletCountChanged;

	//initializes the components
	public virtual void Initialize(String nameOfWeapon)
	{
		rigid = this.GetComponent<Rigidbody2D>();
		coll = this.GetComponent<Collider2D>();
		trailRenderer = this.GetComponent<TrailRenderer>();
		if (rigid != null)
		{
			// Kept asleep and kinematic until Throw, so it neither falls nor is pushed while
			// waiting.
			rigid.Sleep();
			rigid.isKinematic = true;
		}

		if (trailRenderer != null)
		{
			trailRenderer.sortingLayerName = "Effects";
		}

		weaponRef = WeaponsManager.Instance.GetWeaponByName(nameOfWeapon);

		// Every non-shotgun bullet starts a new shared signature; shotgun pellets keep the current
		// one, so pellets fired together share a value.
		if (!weaponRef.Name.Equals("Shotgun"))
		{
			MainChar.signature++;
		}
		weaponRef.signature = MainChar.signature;

		HudUI.GAME_PAUSED += OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED += OnGameUnPausedHandler;

		paused 	= false;
	}

	protected virtual void OnGamePausedHandler ()
	{
		paused = true;
	}

	protected virtual void OnGameUnPausedHandler ()
	{
		paused = false;
	}

	//update method
	protected virtual void FixedUpdate()
	{
		// The bullet is turned to face its velocity, e.g. velocity (1, 1) gives 45 degrees.
		Vector2 currentVelocity = rigid.velocity;
		if (currentVelocity != Vector2.zero)
		{
			float angle = Mathf.Atan2(currentVelocity.y, currentVelocity.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}

		// Sniper bullets are never removed here; in this class only a "bounds" hit destroys them.
		if (transform.position.x >= finalX && !weaponRef.Name.Equals("Sniper"))
		{
			DestroyGameObject();
		}
	}

	//used to throw the bullet
	public virtual void Throw(Vector2 vel, float angle, float finalX = 5f) 
	{
		// Always replaces the field's starting value of 8.
		this.finalX = finalX;
		this.transform.parent = null;
		this.transform.eulerAngles = new Vector3(0, 0, angle);

		if (rigid != null)
		{
			if (audioClip != null && weaponRef.Name.Equals("Shotgun"))
			{
				SFXManager.Instance.PlaySound(audioClip);
			}

			rigid.WakeUp();
			rigid.isKinematic = false;
			// The impulse follows the freshly rotated right vector. The int Random.Range excludes
			// 70, so strength is 40 to 69.
			rigid.AddForce((transform.right * UnityEngine.Random.Range(40, 70)), ForceMode2D.Impulse);
		}
		
	}

	//method is called when bullet collides with anything (bounds)
	protected virtual void OnCollisionEnter2D(Collision2D other)
	{
		// "bounds" removes the bullet without a hit event, and "weapon" objects are ignored.
		// Anything else raises Hit, and only Sniper bullets survive it.
		if (other.gameObject.tag.Equals("bounds"))
		{
			DestroyGameObject();
		}
		else if (!other.gameObject.tag.Equals("weapon"))
		{
			DispatchEvent(other.gameObject);
			if (!weaponRef.Name.Equals("Sniper"))
			{
				DestroyGameObject();
			}
		}
	}

	//method is called when bullet collides with anything which have rigidbody2d component
	protected virtual void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.tag.Equals("bounds"))
		{
			DestroyGameObject();
		}
		else if (!other.gameObject.tag.Equals("weapon"))
		{
			DispatchEvent(other.gameObject);
			if (!weaponRef.Name.Equals("Sniper"))
			{
				DestroyGameObject();
			}
		}
	}

	protected bool TrailVisible
	{
		get
		{
			if (trailRenderer != null)
			{
				return trailRenderer.enabled;
			}
			// With no trail, the bullet counts as visible.
			return true;
		}
		set
		{
			if (trailRenderer != null)
			{
				trailRenderer.enabled = value;
			}
		}
	}

	//used to notify bullet controller that bullet hit something
	protected virtual void DispatchEvent(GameObject other)
	{
		if (Hit != null)
		{
			Hit(other, weaponRef);
		}
	}

	//used to destroy/remove the gameobject
	protected virtual void DestroyGameObject()
	{
		TrailVisible = false;
		GameObject.Destroy(this.gameObject);
	}

	public override string ToString ()
	{
		return string.Format ("Bullet");
	}

	//the weapon reference of this bullet.
	public Weapon Weapon 
	{
		get {
			return weaponRef;
		}
	}

	//number of bullets left of this particular weapon.
	public virtual int Count 
	{
		get {
			if (weaponRef != null) return weaponRef.Count;
			else return 0;
		}
		set {
			if (weaponRef != null) {
				weaponRef.Count = value;
				// Writes through to the weapon object, then notifies listeners.
				if (bulletCountChanged != null) {
					bulletCountChanged (weaponRef);
				}
			}
		}
	}

	protected virtual void OnDestroy()
	{
		HudUI.GAME_PAUSED -= OnGamePausedHandler;
		PauseUI.GAME_UN_PAUSED -= OnGameUnPausedHandler;
	}
}
