/*
 * Fills one row of the news list. The row index goes through g.news_vc.currentNewsArrayIdxList to
 * a news entry, whose msg_index picks the localized title, message, picture and "new" marker. From
 * year 2030, dates of news other than types 1 and 15 are shifted forward by whole 30-year seasons
 * under the same rules NewsVC uses to filter and sort, so each row's date matches the list's
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewsListUnit : ScrollViewUnit
{
	public Image imageNews, imageNew;
	public Text textNewsTitle;
	public Text textNewsMsg;
	public Text textDate;

	public override void UpdateUnit(int _main_idx)
	{
		// The row index is a position in the filtered list; main_idx becomes the index into
		// g.gl.News.
		main_idx = g.news_vc.currentNewsArrayIdxList[_main_idx];

		textNewsTitle.text = g.sub_lang.getString(string.Format("news_title_{0}", g.gl.News[main_idx].msg_index));
		// News dates are YYYYMMDD. Before 2030, and for news types 1 and 15 always, they show as
		// stored, e.g. 20310715 gives "2031.07.15".
		if (g.gl.CurrentTime / 1000000L < 2030L || g.gl.News[main_idx].msg_index == 1 || g.gl.News[main_idx].msg_index == 15)
		{
			textDate.text = string.Format("{0}.{1:00}.{2:00}",
						g.gl.News[main_idx].date / 10000,
						g.gl.News[main_idx].date % 10000 / 100,
						g.gl.News[main_idx].date % 10000 % 100);
		}
		else
		{
			// Seasons are 30 years long, counted from 2000: year 2031 gives season 1 and 2060
			// gives season 2.
			int newsSeason = (int)((g.gl.CurrentTime / 1000000L - 2000L) / 30L);
			//이번 시즌 이전의 event 뉴스를 마지막 게임시간에서 5를 뺀 시즌을 기준으로 처리한다.
			if (newsSeason >= 1 && g.gl.News[main_idx].msg_index != 1 && g.gl.News[main_idx].msg_index != 15)
			{
				// News dates and CurrentTime / 100 are both YYYYMMDD, and adding 300000 per season
				// adds 30 years, so 20050301 becomes 20350301 in season 1. That date is used if it
				// is not after today and its year is no more than 5 before the current year.
				if (g.gl.News[main_idx].date + 300000 * newsSeason <= g.gl.CurrentTime / 100 &&
					(g.gl.News[main_idx].date + 300000 * newsSeason) / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
				{
					//해당 뉴스를 이번 시즌에 넣는다
					textDate.text = string.Format("{0}.{1:00}.{2:00}",
						(g.gl.News[main_idx].date + 300000 * newsSeason) / 10000,
						(g.gl.News[main_idx].date + 300000 * newsSeason) % 10000 / 100,
						(g.gl.News[main_idx].date + 300000 * newsSeason) % 10000 % 100);
				}
				else if (g.gl.News[main_idx].date + 300000 * (newsSeason - 1) <= g.gl.CurrentTime / 100 &&
					(g.gl.News[main_idx].date + 300000 * (newsSeason - 1)) / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
				{
					// Otherwise one season less is tried; in season 1 that is the stored date
					// itself, e.g. 20310601 when the shifted 20610601 would lie in the future.
					textDate.text = string.Format("{0}.{1:00}.{2:00}",
						(g.gl.News[main_idx].date + 300000 * (newsSeason - 1)) / 10000,
						(g.gl.News[main_idx].date + 300000 * (newsSeason - 1)) % 10000 / 100,
						(g.gl.News[main_idx].date + 300000 * (newsSeason - 1)) % 10000 % 100);
				}
			}
		}

		// A date of 0 marks these entries as new; for the others below, "new" means dated today.
		if (g.gl.News[main_idx].msg_index < 10)	//초보자팁
		{
			imageNews.sprite = Instantiate(Resources.Load<Sprite>(string.Format("Image/News/news_{0}", g.gl.News[main_idx].msg_index)));
			
			if (g.gl.News[main_idx].date == 0)
				imageNew.gameObject.SetActive(true);
			else
				imageNew.gameObject.SetActive(false);

			if (g.gl.News[main_idx].msg_index == 1)	//항구추가
			{
				// Type 1 fills in the country name and the port name of the port in arg[0].
				textNewsMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[main_idx].msg_index)), g.gl.CountryName[g.gl.PortInfo[g.gl.News[main_idx].arg[0]].country_idx], g.gl.PortInfo[g.gl.News[main_idx].arg[0]].name);
			}
			else if (g.gl.News[main_idx].msg_index == 2 || g.gl.News[main_idx].msg_index == 3 || g.gl.News[main_idx].msg_index == 4)
			{
				textNewsMsg.text = g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[main_idx].msg_index));
			}
			else if (g.gl.News[main_idx].msg_index == 5 || g.gl.News[main_idx].msg_index == 6)	//load 추가(대형, 증기)
			{
				// Types 5 and 6 fill in the localized region name for arg[0].
				textNewsMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[main_idx].msg_index)), g.sub_lang.getString(string.Format("local_name_{0}", g.gl.News[main_idx].arg[0])));
			}
		}
		else
		{
			if (g.gl.News[main_idx].date == g.gl.CurrentTime / 100)
				imageNew.gameObject.SetActive(true);
			else
				imageNew.gameObject.SetActive(false);

			if (g.gl.News[main_idx].msg_index == 11 || g.gl.News[main_idx].msg_index == 12)	//신조선
			{
				imageNews.sprite = Instantiate(Resources.Load<Sprite>(string.Format("Image/News/news_{0}", g.gl.News[main_idx].msg_index)));
				textNewsMsg.text = g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[main_idx].msg_index));
			}
			else if (g.gl.News[main_idx].msg_index == 13 || g.gl.News[main_idx].msg_index == 14) //Bunkering / Scrapped
			{
				imageNews.sprite = Instantiate(Resources.Load<Sprite>(string.Format("Image/News/news_{0}", g.gl.News[main_idx].msg_index)));
				// Types 13 and 14 fill in the name of the port in arg[0].
				textNewsMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[main_idx].msg_index)), g.gl.PortInfo[g.gl.News[main_idx].arg[0]].name);
			}
			else if (g.gl.News[main_idx].msg_index == 15) //조선소 출고
			{
				// Type 15 uses a picture for the ship in arg[0] if one loads; if not, the image
				// keeps its current sprite. The message gets the ship's type, class name and
				// formatted dwt.
				Sprite spr = Resources.Load<Sprite>(string.Format("Image/News/news_{0}_{1}", g.gl.News[main_idx].msg_index, g.gl.News[main_idx].arg[0]));
				if (spr != null)
					imageNews.sprite = Instantiate(spr);
				textNewsMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[main_idx].msg_index)),
					g.sub_lang.getString(string.Format("ship_type_{0}", g.gl.ShipInfo[g.gl.News[main_idx].arg[0]].type)),
					g.sub_lang.getString(string.Format("ship_class_{0}_{1}", g.gl.ShipInfo[g.gl.News[main_idx].arg[0]].type, g.gl.ShipInfo[g.gl.News[main_idx].arg[0]]._class)),
					Currency.currency(g.gl.ShipInfo[g.gl.News[main_idx].arg[0]].dwt));
			}
		}
	}

	public override void Selected(bool selected)
	{
		// Adds nothing to the base selection handling.
		base.Selected(selected);
	}
}
