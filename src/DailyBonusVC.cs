/*
 * Runs the daily bonus popup as a five-step sequence driven by UpdateView: the chest spins and
 * closes, waits for a touch, opens, reveals a cash or coupon reward, then applies it and shows the
 * buttons. Update spins the chest while step 0 is active, and the WaitAnimation coroutine moves
 * the other timed steps forward. The state shared between them is current_step, chest_rotating,
 * check_identity and rot_vec. Try Again goes through a confirmation box, then a server request
 * whose reply sets a new reward and restarts the sequence at step 0. A second run offers only
 * Close. ShowRank plays on its own alongside this when the user has a rank.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class DailyBonusVC : NetworkObject {
	public Text textMessage, textBonusCash, textCouponType, textCouponValue, textCouponCaution;

	public Text textRankTitle, textUserRank, textUserRankChange;

	public Image imageCouponType, imageRankIcon, imageUserRankChange;

	public Button buttonTryAgain, buttonClose;

	public RectTransform rectTrFrame, rectTrBonusCash, rectTrCoupon, rectTrUserRankChange;

	public Transform trChest, trTwinkle;

	public Sprite[] spriteCouponType;

	public Sprite spriteCash, spriteCoupon;

	public Animation aniChest;

	/// <summary>
	/// Twinkle shown around the chest while it waits for a touch.
	/// </summary>
	public MirzaBeig.VFX.ParticleSystems particleTwinkle;

	/// <summary>
	/// Cached state of the "Take 001" clip. It plays backwards to close the chest and forwards to
	/// open it.
	/// </summary>
	AnimationState ani_state_chest;

	/// <summary>
	/// Spin speed around y in degrees per second. It starts at 420 and is lowered each frame.
	/// </summary>
	Vector3 rot_vec;

	/// <summary>
	/// Set after a paid retry succeeds. Step 4 then hides Try Again, so a retry can only happen
	/// once per popup.
	/// </summary>
	bool try_again;

	bool chest_rotating;

	int current_step;

	/// <summary>
	/// Turns on 2 seconds into the spin. After that the spin slows gently and can stop once it
	/// faces forward.
	/// </summary>
	bool check_identity;

	/// <summary>
	/// Values match g.gl.DailyBonusType. Type 1 means cash, so coupons start at 2.
	/// </summary>
	enum CouponType {
		BuyShipCostDiscount = 2,
		FuelPriceDiscount,
		MaintenanceCostDiscount
	};

	enum REQUEST {
		RETRY_DAILY_BONUS = 0
	};

	void Start () {
		ani_state_chest = aniChest ["Take 001"];
		ani_state_chest.wrapMode = WrapMode.Once;

		textMessage.text = g.sub_lang.getString ("touch_box");
		buttonTryAgain.GetComponentInChildren <Text> ().text = g.sub_lang.getString ("try_again");
		buttonClose.GetComponentInChildren <Text> ().text = g.sub_lang.getString ("close");

		InitView ();

		UpdateView (0);

		// The rank panel stays hidden from InitView unless the user has a positive rank.
		if (g.gl.User.rank > 0) {
			StartCoroutine ("ShowRank");
		}
	}

	void Update () {
		if (chest_rotating) {
			trChest.Rotate (rot_vec * Time.deltaTime);
			if (check_identity) {
				// This reads the quaternion y component, not an Euler angle. A value within ±0.05
				// means the chest is close to its unrotated pose, so it can snap to identity in
				// step 1 without a visible jump.
				if (trChest.rotation.y < 0.05f) {
					if (trChest.rotation.y > -0.05f) {
						chest_rotating = false;
						UpdateView (1);
					}
				}
			}

			// The decrease is per frame, not per second. Before check_identity it drops 4 per
			// frame, so 420 reaches the 190 floor after about 58 frames. After that it drops 0.3
			// per frame, but the floor is already reached.
			if (check_identity) {
				rot_vec.y -= 4f * 4.5f / 60f;
			} else {
				rot_vec.y -= 4f;
			}

			// The speed never falls below 190, so the chest keeps turning until it lines up or the
			// 4-second fallback in WaitAnimation stops it.
			rot_vec.y = Mathf.Max (rot_vec.y, 190f);
		}
	}

	void InitView () {
		imageRankIcon.gameObject.SetActive (false);
		textRankTitle.gameObject.SetActive (false);
		textUserRank.gameObject.SetActive (false);
		rectTrUserRankChange.gameObject.SetActive (false);
	}

	void UpdateView (int step) {
		current_step = step;

		if (step == 0) {
			textMessage.gameObject.SetActive (false);
			buttonTryAgain.gameObject.SetActive (false);
			buttonClose.gameObject.SetActive (false);
			rectTrBonusCash.gameObject.SetActive (false);
			rectTrCoupon.gameObject.SetActive (false);
			particleTwinkle.stop ();

			rot_vec = new Vector3 (0, 420f, 0);
			// Step 1 disables the component to stop Update. This turns it back on for a replay
			// after a retry.
			enabled = true;

			chest_rotating = true;

			check_identity = false;

			ani_state_chest.normalizedTime = 0f;
			// A negative speed starting from time 0 plays the clip backwards, closing the chest.
			ani_state_chest.speed = -1f;
			aniChest.Play ();

			StartCoroutine ("WaitAnimation", step);
		} else if (step == 1) {
			enabled = false;
			// Cancels the 4-second fallback when Update has already lined the chest up, so step 1
			// does not run twice.
			StopCoroutine ("WaitAnimation");

			textMessage.gameObject.SetActive (true);

			trChest.rotation = Quaternion.identity;
			trChest.localScale = Vector3.one;
			// Pulses between scale 1 and 1.1 without end. Step 2 kills this tween.
			trChest.DOScale (Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutSine);

			particleTwinkle.play ();
		} else if (step == 2) {
			textMessage.gameObject.SetActive (false);

			// Stops the pulse before the opening animation. The scale is then reset, because the
			// kill leaves it wherever the tween was.
			trChest.DOKill (false);

			trChest.localScale = Vector3.one;

			ani_state_chest.normalizedTime = 0f;
			ani_state_chest.speed = 1f;
			aniChest.Play ();

			StartCoroutine ("WaitAnimation", step);
		} else if (step == 3) {
			g.gl.PlayEffect (SFX.DAILY_BONUS);

			if (g.gl.DailyBonusType == 1) {
				rectTrBonusCash.gameObject.SetActive (true);
				rectTrBonusCash.anchoredPosition = Vector3.zero;
				rectTrBonusCash.transform.localScale = Vector3.one * 0.1f;
				rectTrBonusCash.transform.DOScale (Vector3.one, 0.3f).SetEase(Ease.OutBack);
				textBonusCash.text = Currency.currency (g.gl.DailyBonusAmount);
			} else if (g.gl.DailyBonusType > 1) {
				rectTrCoupon.gameObject.SetActive (true);
				rectTrCoupon.anchoredPosition = Vector3.zero;
				rectTrCoupon.transform.localScale = Vector3.one * 0.1f;
				rectTrCoupon.transform.DOScale (Vector3.one, 0.3f).SetEase(Ease.OutBack);
				// For coupons the amount is a percentage, e.g. 15 shows "15% off".
				textCouponValue.text = string.Format("{0}% off", g.gl.DailyBonusAmount);

				if (g.gl.DailyBonusType == (int)CouponType.BuyShipCostDiscount) {
					textCouponType.text = g.sub_lang.getString ("buy_ship_cost_discount");
					textCouponCaution.text = string.Empty;
					imageCouponType.sprite = spriteCouponType [0];
				} else if (g.gl.DailyBonusType == (int)CouponType.FuelPriceDiscount) {
					textCouponType.text = g.sub_lang.getString ("fuel_price_discount");
					textCouponCaution.text = g.sub_lang.getString ("use_for_the_free_operation");
					imageCouponType.sprite = spriteCouponType [1];
				} else if (g.gl.DailyBonusType == (int)CouponType.MaintenanceCostDiscount) {
					textCouponType.text = g.sub_lang.getString ("maintenance_cost_discount");
					textCouponCaution.text = g.sub_lang.getString ("use_for_the_free_operation");
					imageCouponType.sprite = spriteCouponType [2];
				}					
			}

			StartCoroutine ("WaitAnimation", step);
		} else if (step == 4) {
			// This adds the reward to the local user values only. The money display is then
			// refreshed from them.
			if (g.gl.DailyBonusType == 1) {		// Cash
				g.gl.User.company_cash += g.gl.DailyBonusAmount;
			} else if (g.gl.DailyBonusType > 1) {	// Coupon
				if (g.gl.DailyBonusType == (int)CouponType.BuyShipCostDiscount) {
					g.gl.User.buy_ship_cost_discount_coupon++;
				} else if (g.gl.DailyBonusType == (int)CouponType.FuelPriceDiscount) {
					g.gl.User.fuel_price_discount_coupon++;
				} else if (g.gl.DailyBonusType == (int)CouponType.MaintenanceCostDiscount) {
					g.gl.User.maintenance_cost_discount_coupon++;
				}
			}
		
			g.money_vc.UpdateValue ();

			if (!try_again) {
				buttonTryAgain.gameObject.SetActive (true);
				buttonClose.gameObject.SetActive (true);
			} else {				
				buttonTryAgain.gameObject.SetActive (false);
				buttonClose.gameObject.SetActive (true);
				RectTransform rtr = buttonClose.GetComponent <RectTransform> ();
				// With Try Again hidden, Close is moved to x = 0 so it sits alone in the center.
				rtr.anchoredPosition = new Vector2 (0, rtr.anchoredPosition.y);
			}
		}
	}

	/// <summary>
	/// Timed follow-ups for each step. Step 0 enables the slow-down after 2 s and forces step 1
	/// after 4 s if the spin has not stopped. Step 2 waits for the clip length, then reveals the
	/// reward. Step 3 waits 0.5 s, then applies it.
	/// </summary>
	IEnumerator WaitAnimation(int step) {
		if (step == 0) {
			yield return new WaitForSeconds (2f);

			check_identity = true;

			yield return new WaitForSeconds (2f);

			if (chest_rotating) {
				chest_rotating = false;
				UpdateView (1);
			}
		} else if (step == 2) {
			yield return new WaitForSeconds (ani_state_chest.length);

			UpdateView (3);
		} else if (step == 3) {
			yield return new WaitForSeconds( 0.5f );

			UpdateView (4);
		}
	}

	IEnumerator ShowRank () {
		textRankTitle.text = g.sub_lang.getString ("ranking");
		textUserRank.text = g.gl.User.rank.ToString ();
		if (g.gl.User.pre_rank > 0) {
			// Shows how far the rank moved. For example, pre_rank 10 and rank 7 shows "3".
			textUserRankChange.text = Mathf.Abs (g.gl.User.pre_rank - g.gl.User.rank).ToString ();
			// A smaller rank number is better, so that case is green. Anything else is red with
			// the arrow turned 180°.
			if (g.gl.User.rank < g.gl.User.pre_rank) {
				textUserRankChange.color = g.gl.Color_Green;
				imageUserRankChange.color = g.gl.Color_Green;
			} else {
				textUserRankChange.color = new Color (0.8f, 0.078431375f, 0.078431375f, 1f);
				imageUserRankChange.color = new Color (0.8f, 0.078431375f, 0.078431375f, 1f);
				imageUserRankChange.transform.localRotation = Quaternion.Euler (0, 0, 180f);
			}
		}
		imageRankIcon.gameObject.SetActive (true);
		textRankTitle.gameObject.SetActive (true);
		imageRankIcon.transform.localScale = new Vector3 (1f, 0.1f, 1f);
		textRankTitle.transform.localScale = new Vector3 (1f, 0.1f, 1f);
		imageRankIcon.transform.DOScaleY (1f, 0.5f).SetEase (Ease.OutBack);
		textRankTitle.transform.DOScaleY (1f, 0.5f).SetEase (Ease.OutBack);

		yield return new WaitForSeconds (0.6f);

		ActivateTwinkleImage ();

		yield return new WaitForSeconds (0.1f);

		textUserRank.gameObject.SetActive (true);

		// The change row only appears when there is a previous rank and it differs from the
		// current one.
		if ((g.gl.User.pre_rank > 0) && (g.gl.User.rank - g.gl.User.pre_rank != 0)) {
			yield return new WaitForSeconds (0.6f);

			rectTrUserRankChange.gameObject.SetActive (true);
			rectTrUserRankChange.transform.localScale = new Vector3 (1f, 0.1f, 1f);
			rectTrUserRankChange.transform.DOScaleY (1f, 0.5f).SetEase (Ease.OutBack);
		}
	}

	/// <summary>
	/// Restarts the 2-second hide timer, so a repeated call extends the twinkle instead of cutting
	/// it short.
	/// </summary>
	void ActivateTwinkleImage() {
		StopCoroutine ("DeactivateTwinkeImage");

		if( g.ui_particle != null )
			g.ui_particle.ShowTwinkle();
		trTwinkle.gameObject.SetActive (true);

		StartCoroutine ("DeactivateTwinkeImage");
	}

	IEnumerator DeactivateTwinkeImage () {
		yield return new WaitForSeconds (2f);

		trTwinkle.gameObject.SetActive (false);
	}

	public void OnTouchBox () {
		// Touches are ignored except while the chest waits in step 1.
		if (current_step == 1) {
			UpdateView (2);
		}
	}

	public void OnTryAgain () {
		// Message index 190 comes back through CloseMessage_Ok when the user confirms the retry
		// cost.
		ShowMessageBox (3, 190, g.gl.DailyBonusTryAgainCredit.ToString (), false);
	}

	public void OnClose () {
		if (g.ship_action_list_vc != null)
			g.ship_action_list_vc.SetVisible (true);

		// The game timer is only resumed in the GameMain scene.
		if (SceneManager.GetActiveScene ().name.Equals ("GameMain")) {
			g.game_timer.ResumeTimer (false);
		}

		Destroy (gameObject);
	}

	override protected void CloseMessage_Ok (int message_index) {
		base.CloseMessage_Ok (message_index);

		if (message_index == 31) {
			// Index 31 follows a failed credit check. Its OK opens the in-app view one sorting
			// order above this popup.
			Canvas cv = GetComponentInChildren<Canvas> ();

			g.game_mgr.LoadInAppVC (cv.sortingOrder + 1);
		} else if (message_index == 190) {
			// The credit check runs on the client before any request is sent. If the user lacks
			// credit, message 31 is shown instead.
			if (g.gl.User.credit < g.gl.DailyBonusTryAgainCredit) {
				ShowMessageBox (3, 31, null, false);
			} else {
				string post_data = string.Format ("{0}` {1}` {2}` {3}", Global.GetRequestID (), g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
				RequestToServer ("login/retry_daily_bonus.php", post_data, true, (int)REQUEST.RETRY_DAILY_BONUS);
			}
		}
	}

	override protected void ResponseFromServer (string content, int request_idx) {
		if (request_idx == (int)REQUEST.RETRY_DAILY_BONUS) {
			// The reply is fields separated by "` ". The last field is the status, and fields 0
			// and 1 hold the new bonus type and amount.
			string[] token = Regex.Split (content, "` ");

			if (token [token.Length - 1].Equals ("retry_daily_bonus_ok")) {
				g.gl.DailyBonusType = int.Parse (token [0]);
				g.gl.DailyBonusAmount = int.Parse (token [1]);
				g.gl.User.credit -= g.gl.DailyBonusTryAgainCredit;
				// The retry cost is also taken from reward_credit, which is clamped at 0 when it
				// holds less than the cost.
				g.gl.User.reward_credit -= g.gl.DailyBonusTryAgainCredit;

				if (g.gl.User.reward_credit < 0) {
					g.gl.User.reward_credit = 0;
				}

				g.money_vc.UpdateValue ();

				try_again = true;
				UpdateView (0);
			} else {
				ShowNetworkErrorMessage (content);
			}
		}
	}
}
