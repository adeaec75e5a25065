/*
 * Fills a credit summary on Awake with localized labels and the user's purchased and free credit.
 * OnClose notifies the game manager and then destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserCreditVC : MonoBehaviour{
	public	Text	textTitle;
	public	Text	textPurchasedCredit;
	public	Text	textPurchasedCreditValue;
	public	Text	textFreeCredit;
	public	Text	textFreeCreditValue;

	void Awake(){
		updateView ();
	}

	void updateView(){
		textTitle.text = g.sub_lang.getString("own_credit");
		textPurchasedCredit.text = g.sub_lang.getString("purchased_credit") + " :";
		textFreeCredit.text =g.sub_lang.getString("free_credit") + " :";
		// Purchased credit is total minus reward credit, clamped at 0, e.g. 100 total with 120
		// reward shows 0.
		int purchased = g.gl.User.credit - g.gl.User.reward_credit;
		if (purchased < 0) {
			purchased = 0;
		}
		textPurchasedCreditValue.text = Currency.currency (purchased);
		textFreeCreditValue.text = Currency.currency (g.gl.User.reward_credit);
	}

	public	void	OnClose(){
		g.game_mgr.OnSubviewClose (this.gameObject.GetInstanceID(),true);
		Destroy (this.gameObject);
	}
}
