/*
 * Keeps a heads-up display of company cash, value, credit, experience, trust, game date, remaining
 * days and a clock alive across scene loads. Awake keeps only the first instance, registers it as
 * g.money_vc, and loading the Title scene destroys it and resets the count. Each animated stat is
 * a two-slot array: slot 1 holds the last value read from g.gl.User and slot 0 the displayed
 * value, which DOTween moves toward slot 1 while OnUpdate callbacks rewrite the text. Other code
 * calls UpdateValue, UpdateExpAndTrust, UpdateDate, UpdateColock and UpdateViewAtEveryDay when
 * game state changes, and Start must run first to allocate the arrays. Changes to experience or
 * trust, and increases in credit, move one shared twinkle effect onto the changed text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using DG.Tweening;


public class MoneyVC : BaseObject
{
	public Image imageClockHourHand, imageRemainDay, imageNewLicense, imageBidBlock;
	public Text textDate, textRemainDay, textCompanyName, textCompanyValue, textCompanyCash, textCredit;
	public Text textCompanyCashChange;
	public Text textExperience, textTrust;
	public Transform trTwinkle;

	/// <summary>
	/// Duration in seconds of each number tween.
	/// </summary>
	const float Change_Time = 0.6f;

	/// <summary>
	/// In each of these arrays, slot 0 is the value on screen and slot 1 is the value the tween is
	/// heading to.
	/// </summary>
	long[] company_cash;
	long[] company_value;
	int[] credit;
	int[] experience;
	int[] trust;

	CanvasGroup canvas_group_company_cash_change;

	GameObject company_status_vc;
	GameObject user_credit_vc;

	/// <summary>
	/// Static, so it counts across instances; while it is above zero, any new copy destroys itself
	/// in Awake.
	/// </summary>
	static int awake_count = 0;

	void Awake()
	{
		if (awake_count > 0)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		awake_count++;

		g.money_vc = this;

		// OnDestroy removes this handler so the static event stops calling into a destroyed
		// instance.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void Start()
	{
		// Without g.gl the stat arrays stay unallocated, so the methods that read them cannot be
		// used on this instance.
		if (g.gl == null)
		{
			return;
		}

		company_cash = new long[2];
		company_value = new long[2];
		credit = new int[2];
		experience = new int[2];
		trust = new int[2];

		// Both slots start equal, so the first UpdateValue reacts only to real changes.
		company_cash[0] = company_cash[1] = g.gl.User.company_cash;
		company_value[0] = company_value[1] = g.gl.User.company_value;
		credit[0] = credit[1] = g.gl.User.credit;
		experience[0] = experience[1] = g.gl.User.experience;
		trust[0] = trust[1] = g.gl.User.trust;

		// The CanvasGroup fades the cash-change label, which starts hidden.
		canvas_group_company_cash_change = textCompanyCashChange.transform.GetComponent<CanvasGroup>();
		canvas_group_company_cash_change.alpha = 0f;

		trTwinkle.gameObject.SetActive(false);

		UpdateView();
		UpdateDate();
		UpdateColock();
		UpdateExpAndTrust();
		UpdateViewAtEveryDay();
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name.Equals("Title"))
		{
			// Resetting the count lets the next instance survive Awake after the game returns to
			// the title.
			awake_count = 0;
			Destroy(gameObject);
		}
	}

	public void UpdateValue()
	{
		if (company_cash[1] != g.gl.User.company_cash)
		{
			// For example, cash going from 1000 to 1500 shows "+" and the formatted 500 in green,
			// while a drop is shown in red without the added plus.
			long cash_change = g.gl.User.company_cash - company_cash[1];
			if (cash_change >= 0)
			{
				textCompanyCashChange.text = string.Format("+{0}", Currency.currencyL(cash_change));
				textCompanyCashChange.color = new Color32(128, 255, 128, 255);
			}
			else
			{
				textCompanyCashChange.text = Currency.currencyL(cash_change);
				textCompanyCashChange.color = new Color32(255, 128, 128, 255);
			}

			// Killing the earlier fade makes a new change show at full opacity, then fade over 2
			// seconds after a 3-second delay.
			canvas_group_company_cash_change.DOKill();
			canvas_group_company_cash_change.alpha = 1f;
			canvas_group_company_cash_change.DOFade(0f, 2f).SetDelay(3f);

			company_cash[1] = g.gl.User.company_cash;
			// The tween starts from the displayed value, so a change that arrives mid-tween
			// carries on from what is on screen.
			DOTween.To(() => company_cash[0], x => { company_cash[0] = x; }, company_cash[1], Change_Time).OnUpdate(UpdateCompanyCashText);
		}

		if (company_value[1] != g.gl.User.company_value)
		{
			company_value[1] = g.gl.User.company_value;
			DOTween.To(() => company_value[0], x => { company_value[0] = x; }, company_value[1], Change_Time).OnUpdate(UpdateCompanyValueText);
		}

		if (credit[1] != g.gl.User.credit)
		{
			if (g.gl.User.credit > credit[1])
			{
				ActivateTwinkleImage(textCredit.transform);
			}

			credit[1] = g.gl.User.credit;
			DOTween.To(() => credit[0], x => { credit[0] = x; }, credit[1], Change_Time).OnUpdate(UpdateCreditText);
		}
	}

	void UpdateCompanyCashText()
	{
		textCompanyCash.text = Currency.currencyL(company_cash[0]);
	}

	void UpdateCompanyValueText()
	{
		textCompanyValue.text = Currency.currencyL(company_value[0]);
	}

	void UpdateCreditText()
	{
		textCredit.text = Currency.currency(credit[0]);
	}

	public void UpdateDate()
	{
		// CurrentTime is YYYYMMDDHH: 2031071514 gives year 2031, month 7 and day 15, shown as
		// "07/15/2031".
		int year = (int)(g.gl.CurrentTime / 1000000), month = (int)(g.gl.CurrentTime % 1000000 / 10000), day = (int)(g.gl.CurrentTime % 10000 / 100);
		textDate.text = string.Format("{0:00}/{1:00}/{2}", month, day, year);

		// The remaining-day count is shown only when ChannelProceedTime is at most 5 years after
		// now; otherwise the text is cleared and the bar is full.
		long addYearDateTime = DateFunc.addYearToDate(g.gl.CurrentTime, 5);
		if (g.gl.ChannelProceedTime <= addYearDateTime)
		{
			int remian_day = 0;
			if (g.gl.CurrentTime < g.gl.ChannelProceedTime)
			{
				// In multiplayer, once PlayEndTime is reached, the count shows 0.
				if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY && g.gl.CurrentTime >= g.gl.PlayEndTime)
				{
					remian_day = 0;
				}
				else
				{
					remian_day = Mathf.CeilToInt(DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.ChannelProceedTime));
				}
			}

			textRemainDay.text = remian_day.ToString();
			// The bar is scaled against 730 days, so 365 days left fills half of it and more than
			// 730 stays full.
			imageRemainDay.fillAmount = Mathf.Clamp01(remian_day / 730.0f);
		}
		else
		{
			textRemainDay.text = string.Empty;
			imageRemainDay.fillAmount = 1f;
		}
	}

	public void UpdateColock()
	{
		// The last two digits are the hour, so hour 12 gives a fill of 0.12.
		imageClockHourHand.fillAmount = (g.gl.CurrentTime % 100) * 0.01f;
	}

	/// <summary>
	/// Sets every text directly without tweens and leaves the stat arrays unchanged.
	/// </summary>
	public void UpdateView()
	{
		textCompanyName.text = g.gl.User.company_name;
		textCompanyCash.text = Currency.currencyL(g.gl.User.company_cash);
		textCompanyValue.text = Currency.currencyL(g.gl.User.company_value);
		textCredit.text = Currency.currency(g.gl.User.credit);
		textExperience.text = Currency.currency(g.gl.User.experience);
		textTrust.text = Currency.currency(g.gl.User.trust);
	}

	public void UpdateViewAtEveryDay()
	{
		imageNewLicense.gameObject.SetActive(g.gl.IsNewLicense);

		// The bid-block icon stays visible while bid_block_time is at or after the current time.
		if (g.gl.User.bid_block_time < g.gl.CurrentTime)
		{
			imageBidBlock.gameObject.SetActive(false);
		}
		else
		{
			imageBidBlock.gameObject.SetActive(true);
		}
	}

	public void UpdateExpAndTrust()
	{
		if (experience[1] != g.gl.User.experience)
		{
			experience[1] = g.gl.User.experience;
			DOTween.To(() => experience[0], x => { experience[0] = x; }, experience[1], Change_Time).OnUpdate(UpdateExpText);
			ActivateTwinkleImage(textExperience.transform);
		}

		if (trust[1] != g.gl.User.trust)
		{
			trust[1] = g.gl.User.trust;
			DOTween.To(() => trust[0], x => { trust[0] = x; }, trust[1], Change_Time).OnUpdate(UpdateTrustText);
			ActivateTwinkleImage(textTrust.transform);
		}
	}

	void UpdateExpText()
	{
		textExperience.text = Currency.currency(experience[0]);
	}

	void UpdateTrustText()
	{
		textTrust.text = Currency.currency(trust[0]);
	}

	void ActivateTwinkleImage(Transform parent)
	{
		// Stopping the pending hide first restarts the 2-second timer when another stat changes;
		// the string form matches the string StartCoroutine below.
		StopCoroutine("DeactivateTwinkeImage");

		g.ui_particle.ShowTwinkle();
		trTwinkle.gameObject.SetActive(true);
		// A single twinkle object is re-parented, so only the most recently changed text twinkles.
		trTwinkle.SetParent(parent, false);
		trTwinkle.localPosition = Vector3.zero;

		StartCoroutine("DeactivateTwinkeImage");
	}

	IEnumerator DeactivateTwinkeImage()
	{
		yield return new WaitForSeconds(2f);
		trTwinkle.gameObject.SetActive(false);
	}

	public void OnLoadCompanyStatusVC()
	{
		// During the tutorial only step 66 may open this window, and opening it then moves the
		// tutorial on.
		if (g.gl.TutorialOn && g.gl.TutorialIdx != 66)
		{
			return;
		}

		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		// If the window already exists, only the sound plays; a new window is registered with the
		// game manager and stops timer 0.
		if (company_status_vc == null)
		{
			company_status_vc = Instantiate(Resources.Load("Subview/GameMain/CompanyStatusVC")) as GameObject;
			g.game_mgr.AddSubviewId(company_status_vc.GetInstanceID());
			g.game_timer.StopTimer(0);

			if (g.gl.TutorialOn && g.gl.TutorialIdx == 66)
			{
				g.tutorial_mgr.updateNextTutorial();
			}
		}
	}

	public void OnLoadUserCreditVC()
	{
		// Blocked for the whole tutorial.
		if (g.gl.TutorialOn)
		{
			return;
		}

		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		if (user_credit_vc == null)
		{
			user_credit_vc = Instantiate(Resources.Load("Subview/GameMain/UserCreditVC")) as GameObject;
			g.game_mgr.AddSubviewId(user_credit_vc.GetInstanceID());
			g.game_timer.StopTimer(0);
		}
	}
}
