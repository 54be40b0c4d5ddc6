using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Tutorial for shop UI
/// </summary>
public class ShopTutorial : MonoBehaviour {

	[SerializeField]
	private RectTransform UpgradeButton, UpgradeButtonParent;

	public void Activate() { ///Intializes the shop tutorial
		// Shows only while the shop tutorial is unfinished and tutorials are not being skipped.
		bool showTutorial = GameData.Instance.ShopTutorialFinished == false && !TutorialHandler.Instance.skipAllTutorial;
		this.gameObject.SetActive(showTutorial);

		if (showTutorial)
		{
			// Moved under the tutorial so the button shows over its overlay. Sibling index 0 puts
			// it behind the tutorial's other children.
			UpgradeButton.SetParent(this.transform);
			///To Center the Upgrade Button
			UpgradeButton.DOAnchorPos(new Vector2(547f, -118.83f), 0.05f).SetDelay(0.25f);
			UpgradeButton.SetSiblingIndex(0);
		}
	}

	/// <summary>
	/// value is ignored. Acts only while the tutorial is showing, so repeat calls do nothing.
	/// </summary>
	public void CompleteStep(int value) { ///Marks the tutorial complete
		if (this.gameObject.activeSelf)
		{
			GameData.Instance.ShopTutorialFinished = true;
			UpgradeButton.SetParent(UpgradeButtonParent, false);
			// Snaps back to the upgrade slot that DisplayButton uses for the Both state.
			UpgradeButton.DOAnchorPos(new Vector2(147, -207), 0f);
			this.gameObject.SetActive(false);
		}
	}
}
