using UnityEngine;
using DG.Tweening;

//delegate for sending callbacks to MessageController
public delegate void CallBackEvent(string name, string text);

public class CallBackScript : MonoBehaviour
{

	//assign an event
	public static event CallBackEvent CallBack;

	//call this method in a tween of animation to remove the game object
	public void KillMe()
	{
		Destroy(this.gameObject);
	}

	//call this method in a tween of animation to release this gameobject to TapObjectPool
	public void Release()
	{
		TapObjectPool.Instance.DestroyPooledObject(this.gameObject);
	}

	public void Tween(string text = "")
	{
		this.gameObject.SetActive(true);
		transform.GetComponentInChildren<TextMesh>().text = text;
		// Lifts the object one unit up from wherever it currently stands.
		transform.position = new Vector3(transform.position.x,transform.position.y+1,transform.position.z);
		// Moving to the current x changes nothing, so this 1-second tween only acts as a timer
		// before the message goes back to MessagePool.
		transform.DOMoveX(transform.position.x, 1f).OnComplete(ReleaseMessage);
	}

	void ReleaseMessage()
	{
		MessagePool.Instance.DestroyPooledObject(this);
	}

	public void RemoveWithFade(float endValue, float time = 1f)
	{
		var rend = GetComponentInChildren<SpriteRenderer>();
		if (rend != null)
		{
            rend.DOFade(endValue,time).OnComplete(() => { Object.Destroy(this.gameObject); });
		}
	}

	//used in UI events
	public void OnWeaponIconClick(string buttonName)
	{
		// The event is null when nothing has subscribed.
		if (CallBack != null)
		{
			CallBack("OnWeaponIconClick", buttonName);
		}
	}

}
