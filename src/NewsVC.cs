/*
 * Runs the news window: Start registers it as g.news_vc, builds currentNewsArrayIdxList of the
 * news to show and gives the scroll view the count and a sort order. A news entry is shown if its
 * date is not after today and its year is no more than 5 before the current year. From 2030, news
 * other than types 1 and 15 is tested with its date shifted by the current or previous 30-year
 * season. GetOrder ranks the shown entries by that date. updateNews rebuilds the list and the
 * order, while updateNewsList only recomputes the order.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsVC : MonoBehaviour
{
	public Text textTitle;
	public ScrollViewController scrollView;

	int sort_order;

	public Sprite[] spriteNews;

	int on_news_num = 0;
	public int[] currentNewsArrayIdxList;
	/// <summary>
	/// Set only in initData's 2030-and-later branch and read by GetOrder, so initData must run
	/// before GetOrder.
	/// </summary>
	int newsSeason;

	void Start()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);
		g.news_vc = this;

		initData();
		scrollView.Init(this, 14, on_news_num, GetOrder());
		updateView();
	}

	public void updateNews()
	{
		initData();
		scrollView.SetItemOrder(GetOrder());
		scrollView.UpdateScrollView();
	}

	void initData()
	{
		// Sized for all news; only the first on_news_num entries are filled.
		currentNewsArrayIdxList = new int[g.gl.News.Count];
		on_news_num = 0;

		for (int i = 0; i < g.gl.News.Count; i++)
		{
			if (g.gl.CurrentTime / 1000000L < 2030L)
			{
				// With CurrentTime 2031071514, today is 20310715 and only years from 2026 qualify,
				// so 20251231 is left out.
				if (g.gl.News[i].date <= g.gl.CurrentTime / 100L && g.gl.News[i].date / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
				{
					currentNewsArrayIdxList[on_news_num] = i;
					on_news_num++;
				}
			}
			else
			{
				newsSeason = (int)((g.gl.CurrentTime / 1000000L - 2000L) / 30L);
				//이번 시즌 이전의 event 뉴스를 마지막 게임시간에서 5를 뺀 시즌을 기준으로 처리한다.
				if (newsSeason >= 1 && g.gl.News[i].msg_index != 1 && g.gl.News[i].msg_index != 15)
				{
					if ((g.gl.News[i].date + 300000 * newsSeason <= g.gl.CurrentTime / 100 &&
						(g.gl.News[i].date + 300000 * newsSeason) / 10000 >= g.gl.CurrentTime / 1000000L - 5L) ||
						(g.gl.News[i].date + 300000 * (newsSeason - 1) <= g.gl.CurrentTime / 100 &&
					(g.gl.News[i].date + 300000 * (newsSeason - 1)) / 10000 >= g.gl.CurrentTime / 1000000L - 5L))
					{
						//해당 뉴스를 이번 시즌에 넣는다
						currentNewsArrayIdxList[on_news_num] = i;
						on_news_num++;
					}
				}
				else if (g.gl.News[i].date <= g.gl.CurrentTime / 100L && g.gl.News[i].date / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
				{
					currentNewsArrayIdxList[on_news_num] = i;
					on_news_num++;
				}
			}
		}
	}

	public void updateView()
	{
		textTitle.text = g.sub_lang.getString("title_news");
	}

	int[] GetOrder()
	{
		// order[k] counts how many pairwise comparisons entry k wins, and the earlier date wins.
		// Dates A < B < C give A 2, B 1, C 0; on equal dates the later entry in the list gets the
		// point.
		int[] order = new int[on_news_num];
		int listCount = on_news_num;

		for (int i = 0; i < order.Length; i++)
		{
			order[i] = 0;
		}

		for (int i = 0; i < listCount - 1; i++)
		{
			for (int j = i + 1; j < listCount; j++)
			{
				int idx = currentNewsArrayIdxList[i];
				int jdx = currentNewsArrayIdxList[j];

				if (g.gl.CurrentTime / 1000000L < 2030L)
				{
					if (g.gl.News[idx].date < g.gl.News[jdx].date)
						order[i] += 1;
					else
						order[j] += 1;
				}
				else
				{
					long origin_date, target_date;
					// Same shift rules as initData; if neither shifted date fits, 0 is used and a
					// message is logged.
					if (newsSeason >= 1 && g.gl.News[idx].msg_index != 1 && g.gl.News[idx].msg_index != 15)
					{
						if (g.gl.News[idx].date + 300000 * newsSeason <= g.gl.CurrentTime / 100 &&
						(g.gl.News[idx].date + 300000 * newsSeason) / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
						{
							origin_date = g.gl.News[idx].date + 300000 * newsSeason;
						}
						else if (g.gl.News[idx].date + 300000 * (newsSeason - 1) <= g.gl.CurrentTime / 100 &&
						(g.gl.News[idx].date + 300000 * (newsSeason - 1)) / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
						{
							origin_date = g.gl.News[idx].date + 300000 * (newsSeason - 1);
						}
						else
						{
							origin_date = 0;
							Debug.Log("news Data init error !");
						}
					}
					else
					{
						origin_date = g.gl.News[idx].date;
					}

					if (newsSeason >= 1 && g.gl.News[jdx].msg_index != 1 && g.gl.News[jdx].msg_index != 15)
					{
						if (g.gl.News[jdx].date + 300000 * newsSeason <= g.gl.CurrentTime / 100 &&
						(g.gl.News[jdx].date + 300000 * newsSeason) / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
						{
							target_date = g.gl.News[jdx].date + 300000 * newsSeason;
						}
						else if (g.gl.News[jdx].date + 300000 * (newsSeason - 1) <= g.gl.CurrentTime / 100 &&
						(g.gl.News[jdx].date + 300000 * (newsSeason - 1)) / 10000 >= g.gl.CurrentTime / 1000000L - 5L)
						{
							target_date = g.gl.News[jdx].date + 300000 * (newsSeason - 1);
						}
						else
						{
							target_date = 0;
							Debug.Log("news Data init error !");
						}
					}
					else
					{
						target_date = g.gl.News[jdx].date;
					}

					if (origin_date < target_date)
						order[i] += 1;
					else
						order[j] += 1;
				}
			}
		}
		return order;
	}

	public void updateNewsList()
	{
		// Re-sorts the existing list without filtering it again.
		scrollView.SetItemOrder(GetOrder());
		scrollView.UpdateScrollView();
	}

	public void OnClose()
	{
		// Rows read the index list through g.news_vc, so it is cleared before the window is
		// destroyed.
		g.news_vc = null;

		Destroy(this.gameObject);
	}
}
