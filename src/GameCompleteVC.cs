/*
 * Shows the end-of-game results screen. Start clears the selected port index, fills every label
 * from the shared game state in g.gl and from localized strings, and then starts a DOTween
 * sequence that reveals the labels and icons in order. At the end of that sequence showNextButton
 * turns on the next button. Pressing it calls Next, which sets the ending flag and loads the Port
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameCompleteVC: MonoBehaviour
{
	public Text textComplete;
	public Text textCompanyName;
	public Image imageRank;
	public Text textRank;
	public Image imageStar;
	public Text textStar;
	public Image imageCredit;
	public Text textCredit;
	public Image imageCompanyValue;
	public Text textCompanyValueText;
	public Text textCompanyValue;
	
	public Image imageCash;
	public Text textCashText;
	public Text textCash;
	public Image imageBusiness;
	public Text textBusinessText;
	public Text textBusiness;
	public Image imageShip;
	public Text textShipText;
	public Text textShip;
	public Image imageTotalDistance;
	public Text textTotalDistanceText;
	public Text textTotalDistance;
	public Image imageTotalShipping;
	public Text textTotalShippingText;
	public Text textTotalShipping;

	public Button buttonNext;
	public Text textButtonNext;

	// Use this for initialization
	void Start ()
	{
		g.gl.SelectedPortIdx = 0;
		// Labels are filled before the sequence is built, so each one already holds its final
		// value when its fade or scale begins.
		updateView ();
		SetAnimation ();
	}
	
	void updateView ()
	{
		textCompanyName.text = g.gl.User.company_name;
		textRank.text = g.gl.User.rank.ToString ();
		textStar.text = g.gl.GameEndStarPoint.ToString ();
		textCredit.text = Currency.currency ( g.gl.GameEndRewardCredit );
		textCompanyValueText.text = g.sub_lang.getString ("total_company_value");
		textCompanyValue.text = Currency.currency (g.gl.User.company_value);
		textCashText.text = g.sub_lang.getString ("company_cash");
		textCash.text = Currency.currency (g.gl.User.company_cash);
		textBusinessText.text = g.sub_lang.getString ("business_value");
		// Only ports with a branch count. A warehouse or trailer adds its port's price once when
		// its count is above zero, whatever the count. For example, a branch port with warehouse 3
		// and trailer 0 adds that port's warehouse_price once.
		long buCost = 0;
		for (int i=0; i<Global.PortNum; i++)
		{
			if ( g.gl.UserPort [i].branch > 0 )
			{
				if ( g.gl.UserPort [i].warehouse > 0 )
				{
					buCost += g.gl.PortInfo [i].warehouse_price;
				}
				if ( g.gl.UserPort [i].trailer > 0 )
				{
					buCost += g.gl.PortInfo [i].trailer_price;
				}
			}
		}
		textBusiness.text = Currency.currency (buCost);
		textShipText.text = g.sub_lang.getString ("ships_num");
		// Sums the value of the first ship_num entries of UserShip, so that array must hold at
		// least ship_num ships.
		long shipValue = 0;
		for (int i=0; i<g.gl.User.ship_num; i++)
		{
			shipValue += g.gl.UserShip [i].value;
		}
		// Shows the ship count followed by the total ship value in parentheses, formatted by
		// currencyS rather than currency.
		textShip.text = string.Format ("{0} ( {1} )", 
			g.gl.User.ship_num.ToString (),
			Currency.currencyS (shipValue));
		textTotalDistanceText.text = g.sub_lang.getString ("total_distance");
		textTotalDistance.text = string.Format ("{0} nm", 
			Currency.currency (g.gl.User.total_distance));
		textTotalShippingText.text = g.sub_lang.getString ("total_volume");
		textTotalShipping.text = string.Format ("{0} t", 
			Currency.currency (g.gl.User.total_volume));
	}

	private void SetAnimation ()
	{
		Sequence mySeq = DOTween.Sequence ();
		// Append starts a step after the previous one ends, and Join runs a step together with the
		// preceding Append. Only multi-play shows the star and credit rows. Those rows lengthen
		// the run before the button appears from 16.6 s to 20.7 s.
		if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY)
		{
			// The credit icon scales to 1.4 while fading in, then settles back to 1.0 as a
			// separate appended step.
			mySeq
				.AppendInterval (1.0f)
				.Append (textComplete.rectTransform.DOScale (1.0f, 0.3f))

				.AppendInterval (1.0f)
				.Append (textCompanyName.DOFade (1.0f, 1f))

				.AppendInterval (2.0f)
				.Append (imageRank.rectTransform.DOScale (1.0f, 0.3f))
				.Join (imageRank.DOFade (1.0f, 0.3f))
				.Join (textRank.DOFade (1.0f, 0.3f))

				.AppendInterval (3.0f)
				.Append (imageStar.DOFade (1.0f, 0.5f))
				.Join (textStar.DOFade (1.0f, 0.5f))

				.AppendInterval (1.0f)
				.Append (imageCredit.rectTransform.DOScale (1.4f, 0.3f))
				.Join (imageCredit.DOFade (1.0f, 0.3f))
				.Join (textCredit.DOFade (1.0f, 0.3f))
				.Append (imageCredit.rectTransform.DOScale (1.0f, 0.3f))

				.AppendInterval (2.0f)

				.Append (imageCompanyValue.DOFade (1.0f, 1.0f))
				.Join (textCompanyValueText.DOFade (1.0f, 1.0f))
				.Join (textCompanyValue.DOFade (1.0f, 1.0f))

				.Append (imageCash.DOFade (1.0f, 1.0f))
				.Join (textCashText.DOFade (1.0f, 1.0f))
				.Join (textCash.DOFade (1.0f, 1.0f))

				.Append (imageBusiness.DOFade (1.0f, 1.0f))
				.Join (textBusinessText.DOFade (1.0f, 1.0f))
				.Join (textBusiness.DOFade (1.0f, 1.0f))

				.Append (imageShip.DOFade (1.0f, 1.0f))
				.Join (textShipText.DOFade (1.0f, 1.0f))
				.Join (textShip.DOFade (1.0f, 1.0f))

				.Append (imageTotalDistance.DOFade (1.0f, 1.0f))
				.Join (textTotalDistanceText.DOFade (1.0f, 1.0f))
				.Join (textTotalDistance.DOFade (1.0f, 1.0f))

				.Append (imageTotalShipping.DOFade (1.0f, 1.0f))
				.Join (textTotalShippingText.DOFade (1.0f, 1.0f))
				.Join (textTotalShipping.DOFade (1.0f, 1.0f))

				.AppendInterval (2f)
				.AppendCallback (showNextButton);
		}
		else
		{
			// Same order as the multi-play branch without the star and credit rows: 1 + 0.3 + 1 +
			// 1 + 2 + 0.3 + 3 + six 1 s rows + 2 = 16.6 s.
			mySeq
				.AppendInterval (1.0f)
				.Append (textComplete.rectTransform.DOScale (1.0f, 0.3f))

				.AppendInterval (1.0f)
				.Append (textCompanyName.DOFade (1.0f, 1f))

				.AppendInterval (2.0f)
				.Append (imageRank.rectTransform.DOScale (1.0f, 0.3f))
				.Join (imageRank.DOFade (1.0f, 0.3f))
				.Join (textRank.DOFade (1.0f, 0.3f))

				.AppendInterval (3.0f)

				.Append (imageCompanyValue.DOFade (1.0f, 1.0f))
				.Join (textCompanyValueText.DOFade (1.0f, 1.0f))
				.Join (textCompanyValue.DOFade (1.0f, 1.0f))

				.Append (imageCash.DOFade (1.0f, 1.0f))
				.Join (textCashText.DOFade (1.0f, 1.0f))
				.Join (textCash.DOFade (1.0f, 1.0f))

				.Append (imageBusiness.DOFade (1.0f, 1.0f))
				.Join (textBusinessText.DOFade (1.0f, 1.0f))
				.Join (textBusiness.DOFade (1.0f, 1.0f))

				.Append (imageShip.DOFade (1.0f, 1.0f))
				.Join (textShipText.DOFade (1.0f, 1.0f))
				.Join (textShip.DOFade (1.0f, 1.0f))

				.Append (imageTotalDistance.DOFade (1.0f, 1.0f))
				.Join (textTotalDistanceText.DOFade (1.0f, 1.0f))
				.Join (textTotalDistance.DOFade (1.0f, 1.0f))

				.Append (imageTotalShipping.DOFade (1.0f, 1.0f))
				.Join (textTotalShippingText.DOFade (1.0f, 1.0f))
				.Join (textTotalShipping.DOFade (1.0f, 1.0f))

				.AppendInterval (2f)
				.AppendCallback (showNextButton);
		}
	}

	/// <summary>
	/// Runs only as the last callback of either sequence, so Next can be pressed only once the
	/// whole reveal has played.
	/// </summary>
	private void showNextButton ()
	{
		buttonNext.gameObject.SetActive (true);
	}

	public void Next()
	{
		// The flag is set before LoadScene so it is already in place when the Port scene starts.
		g.gl.ShowEnding = true;

		SceneManager.LoadScene ("Port");
	}
}
