/*
 * Fills a notice row with its title, its message and a date converted to local time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NoticeListUnit : ScrollViewUnit
{
    public Text textMessageTitle, textDate, textMessage;

	public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;

		// The stored date is YYYYMMDDHHmm: 203107151430 gives 2031-07-15 14:30, with seconds set
		// to 0.
		DateTime date = new DateTime((int)(g.gl.Notice[_main_idx].date / 100000000L), (int)(g.gl.Notice[_main_idx].date % 100000000L / 1000000L), (int)(g.gl.Notice[_main_idx].date % 1000000L / 10000L), (int)(g.gl.Notice[_main_idx].date % 10000L / 100L), (int)(g.gl.Notice[_main_idx].date % 100L), 0);

		// Subtracting 9 hours turns a UTC+9 time into UTC. The result has unspecified Kind, which
		// ToLocalTime treats as UTC.
		DateTime minusKST = date.Subtract(new TimeSpan(9, 0, 0));
		DateTime plusTime = minusKST.ToLocalTime();
		// Language 0 shows year first, and every other language shows month first.
		if (g.gl.Language == 0)
		{
			textDate.text = string.Format("{0}/{1:00}/{2:00}", plusTime.Year, plusTime.Month, plusTime.Day);
		}
		else
		{
			textDate.text = string.Format("{0:00}/{1:00}/{2}", plusTime.Month, plusTime.Day, plusTime.Year);
		}
		
		textMessageTitle.text = g.gl.Notice[_main_idx].title;
        textMessage.text = g.gl.Notice[_main_idx].msg;

    }
}
