/*
 * Popup offering the special no-ads purchase. Show fills its texts from GameSettings messages and
 * its price from Purchaser, logs a show event and plays Enter. ClickBuy logs, starts the purchase
 * through the Purchaser on GameState and closes straight after.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINoAdsSpecialPopup : MonoBehaviour {
	public static bool showed = false;

	public Text textTitle;
	public Text textPrice;
	public Button buttonBuy;

	public void Show() {
		gameObject.SetActive(true);
		showed = true;

		textTitle.text = GameSettings.instance.GetMessage("noads_special_title");
		textPrice.text = Purchaser.priceNoADSSpecial;
		buttonBuy.GetComponentInChildren<Text>().text = GameSettings.instance.GetMessage("noads_special_buy");
		GameEvent.DefaultCommit("noads_special_show", string.Empty);

		GetComponent<Animator>().Play("Enter");
	}

	public void ClickBuy() {
		GameEvent.DefaultCommit("noads_special_buy", string.Empty);
		GameState.instance.GetComponent<Purchaser>().BuyNoADSSpecial();
		Close();
	}

	public void Close() {
		gameObject.SetActive(false);
		showed = false;
	}
}
