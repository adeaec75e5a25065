/*
 * Shows the outcome of a contract bid: the item, the two ports, the contract terms, and up to five
 * winning companies with their prices. UpdateView fills the static fields, hides every winner row,
 * and turns the particle effects on only if the player's company is among the winners. It then
 * starts AnimateWinnersText, which reveals the rows one at a time. Either button destroys the
 * parent object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class ContractBiddingResultVC : MonoBehaviour {
	
	public RectTransform rectTrSubtitleUnderLine;
	public RectTransform[] rectTrWinnerBg;
	
	public Text textTitle;
	public Text textSubtitle;
	public Text textItemName;
	public Text textPeriodText;
	public Text textPeriod;
	public Text textWeightYearText;
	public Text textWeightYear;
	public Text textBiddersText;
	public Text textBidders;
	public Text textWinCompanyText;
	public Text[] textPortName;
	public Text[] textWinnerName;
	public Text[] textWinPrice;
	public Image imageItemIcon;
	public Image[] imageNationalFlag;
	public Image[] imageCashIcon;
	public Button buttonOK;
	public Sprite spriteWinnnerCashIcon;
	public Sprite spriteWinnerHighlight;
	
	public GameObject[] objParticles;

	/// <summary>
	/// Result data handed to UpdateView. port holds two port indices. winner_name and win_price
	/// need at least winner_num entries, and winner_num must be no larger than the number of rows.
	/// </summary>
	public struct contract_bidding_result {
		public int[] port;
		public int item;
		public int period;
		public int weight_year;
		public int bidders_num;
		public int winner_num;
		public string[] winner_name;
		public long[] win_price;
	}



	public void UpdateView(contract_bidding_result bid_result) {

		textTitle.text = g.sub_lang.getString("contract_bidding_result");
		textSubtitle.text = g.sub_lang.getString("bidding_announcement");
		textPeriodText.text = g.sub_lang.getString("contract_period");
		textWeightYearText.text = g.sub_lang.getString("contract_weight_year");
		textBiddersText.text = g.sub_lang.getString("bidders_num");
		textWinCompanyText.text = g.sub_lang.getString("win_company");
		buttonOK.GetComponentInChildren<Text>().text = g.sub_lang.getString("ok");
		rectTrSubtitleUnderLine.sizeDelta = new Vector2(textSubtitle.preferredWidth + 20, 
		                                                rectTrSubtitleUnderLine.sizeDelta.y);

		textItemName.text = g.sub_lang.getString(string.Format("item_{0}", bid_result.item));
		imageItemIcon.sprite = g.gl.ContractItem[bid_result.item];

		for (int i = 0; i < 2; i++) {
			imageNationalFlag[i].sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[bid_result.port[i]].country_idx);
			textPortName[i].text = g.gl.PortInfo[bid_result.port[i]].name;
		}
		textPeriod.text = string.Format("{0} {1}", bid_result.period, g.sub_lang.getString("year"));
		textWeightYear.text = string.Format("{0} ton/{1}", Currency.currency(bid_result.weight_year), g.sub_lang.getString("year"));
		textBidders.text = bid_result.bidders_num.ToString();
		textWinCompanyText.text = g.sub_lang.getString("win_company");

		// All five rows are hidden so that only the rows the coroutine reveals are shown.
		for (int i = 0; i < 5; i++) {
			rectTrWinnerBg[i].gameObject.SetActive(false);
		}

		bool have_won = false;
		for (int i = 0; i < bid_result.winner_num; i++) {
			if (bid_result.winner_name[i].Equals(g.gl.User.company_name)) {
				have_won = true;
				break;
			}
		}

		for (int i = 0; i < objParticles.Length; i++) {
			objParticles[i].SetActive(have_won);
		}

		StartCoroutine("AnimateWinnersText", bid_result);
	}


	/// <summary>
	/// Every 0.2 seconds, one row slides up from just below the last row's layout position while
	/// fading in. Rows stack downward 44 units apart, and the player's own row is scaled by 1.05,
	/// which pushes the next row 46.2 units down. For example, if the player is the second of three
	/// winners, the targets are y 0, -44 and -90.2.
	/// </summary>
	IEnumerator AnimateWinnersText (contract_bidding_result bid_result) {
		Vector2 anchor_pos = new Vector2(0, 0);
		// Read before any row is moved, so every row starts from the same point.
		Vector2 start_pos = rectTrWinnerBg[rectTrWinnerBg.Length - 1].anchoredPosition;
		start_pos.y -= 5;

		for(int i = 0; i < bid_result.winner_num; i++ ) {
			rectTrWinnerBg[i].gameObject.SetActive(true);
			textWinnerName[i].text = bid_result.winner_name[i];
			textWinPrice[i].text = Currency.currencyL(bid_result.win_price[i]);
			
			Vector2 target_pos = anchor_pos;

			if (bid_result.winner_name[i].Equals(g.gl.User.company_name)) {
				textWinPrice[i].color = Color.white;

				Image image_bg = rectTrWinnerBg[i].GetComponent<Image>();
				image_bg.sprite = spriteWinnerHighlight;
				image_bg.color = Color.white;
				imageCashIcon[i].sprite = spriteWinnnerCashIcon;
				rectTrWinnerBg[i].localScale = Vector3.one * 1.05f;

				anchor_pos.y -= 44 * 1.05f;
			}
			else {
				anchor_pos.y -= 44;
			}

			rectTrWinnerBg[i].anchoredPosition = start_pos;
			rectTrWinnerBg[i].DOAnchorPos(target_pos, 0.2f);

			CanvasGroup cg = rectTrWinnerBg[i].GetComponent<CanvasGroup>();
			cg.alpha = 0;
			cg.DOFade(1, 0.2f).SetEase(Ease.Linear);

			yield return new WaitForSeconds(0.2f);
		}
	}


	public void OnConfirm() {
		Destroy(this.transform.parent.gameObject);
	}


	public void OnClose() {
		Destroy(this.transform.parent.gameObject);
	}
}
