/*
 * Shows a brief credit bonus popup for a login bonus, a new license or a trust reward, then adds
 * the matching credits to the user. UpdateView sets the texts for the given type and starts
 * AnimateView. After two seconds the frame fades, the credits are added to both credit and reward
 * credit, and the money view is refreshed. Half a second later, game_mgr is notified and the popup
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;

public class CreditBonusVC : MonoBehaviour {
	
	private int type; // 0: login bonus, 1: get license, 2: trust bonus
	
	public Text textBonusType;
	public Text textCreditNum;
	public CanvasGroup cg_frame;

	
	public void UpdateView(int type) {

		this.type = type;

		if (type == 0) {
			textBonusType.text = g.sub_lang.getString("login_bonus");
			textCreditNum.text = string.Format("+{0}", g.gl.LoginBonusCredit);
		}
		else if (type == 1) {
			textBonusType.text = g.sub_lang.getString("license_bonus");
			textCreditNum.text = string.Format("+{0}", g.gl.GetLicenseCredit);
		}
		else if (type == 2) {
			textBonusType.text = g.sub_lang.getString("trust_bonus");
			textCreditNum.text = string.Format("+{0}", g.gl.TrustRewardcredit);
		}

		// Pulses the number up to 1.2 and back once, after a half-second delay.
		textCreditNum.transform.DOScale(Vector3.one * 1.2f, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine).SetDelay(0.5f);
		
		StartCoroutine("AnimateView");
	}
	
	
	private IEnumerator AnimateView() {
		
		yield return new WaitForSeconds(2);
		cg_frame.DOFade(0.2f, 0.5f);
		
		if (type == 0) {
			g.gl.User.credit += g.gl.LoginBonusCredit;
			g.gl.User.reward_credit += g.gl.LoginBonusCredit;
		}
		else if (type == 1) {
			g.gl.User.credit += g.gl.GetLicenseCredit;
			g.gl.User.reward_credit += g.gl.GetLicenseCredit;
		}
		else if (type == 2) {
			g.gl.User.credit += g.gl.TrustRewardcredit;
			g.gl.User.reward_credit += g.gl.TrustRewardcredit;
		}
		g.money_vc.UpdateValue();
		
		yield return new WaitForSeconds(0.5f);
		
		g.game_mgr.OnCreditBonusClosed(type);
		Destroy(this.gameObject);
	}
}
