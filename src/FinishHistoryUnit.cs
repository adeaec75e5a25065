/*
 * Fills one row of the finish-history scroll list from one record in the FinishHistoryList of the
 * open FinishHistoryVC, which it reaches through g.finish_history_vc. The scroll view passes the
 * row an index, and UpdateUnit formats that record's fields into the row's text labels.
 */
using UnityEngine;

public class FinishHistoryUnit : ScrollViewUnit
{
    public UnityEngine.UI.Text textChannel;
    public UnityEngine.UI.Text textMode;
    public UnityEngine.UI.Text textCompany;
    public UnityEngine.UI.Text textRank;
    public UnityEngine.UI.Text textValue;
    public UnityEngine.UI.Text textShips;
    public UnityEngine.UI.Text textWeight;
    public UnityEngine.UI.Text textStar;
    public UnityEngine.UI.Text textDate;

    /// <summary>
    /// Requires g.finish_history_vc to be set and the index to lie inside FinishHistoryList. The
    /// list is sorted by date before the scroll view is initialised.
    /// </summary>
    override public void UpdateUnit(int _main_idx)
    {
        int index = _main_idx;

        textChannel.text = string.Format("{0}", g.finish_history_vc.FinishHistoryList[index].channel);

        // Server numbers below 1000 are shown as the number itself. A value of 1000 or more shows
        // the localized "mode_1" string instead.
        if (g.finish_history_vc.FinishHistoryList[index].server < 1000)
        {
            textMode.text = g.finish_history_vc.FinishHistoryList[index].server.ToString();
        }
        else
        {
            textMode.text = g.sub_lang.getString("mode_1");
        }

        textCompany.text = g.finish_history_vc.FinishHistoryList[index].company_name;
        textRank.text = string.Format("{0}", g.finish_history_vc.FinishHistoryList[index].rank);
        textValue.text = Currency.currencyLK(g.finish_history_vc.FinishHistoryList[index].value);
        textShips.text = string.Format("{0}", g.finish_history_vc.FinishHistoryList[index].ships);
        textWeight.text = string.Format("{0} t", Currency.currencyLK(g.finish_history_vc.FinishHistoryList[index].weight));
        textStar.text = string.Format("{0}", g.finish_history_vc.FinishHistoryList[index].star);
        // This raw value is only a placeholder; the formatted date below overwrites it.
        textDate.text = string.Format("{0}", g.finish_history_vc.FinishHistoryList[index].date);

        // The date is packed as decimal digits: _date takes the digits above the last four, the
        // month is the next two digits and the day is the last two. A value ending in 0709 gives
        // month 7 and day 9.
        int _date = g.finish_history_vc.FinishHistoryList[index].date / 10000;
        int _month = (g.finish_history_vc.FinishHistoryList[index].date / 100) % 100;
        int _day = g.finish_history_vc.FinishHistoryList[index].date % 100;

        // Zero or negative dates show "-". Language 0 uses year/month/day order and every other
        // language uses month/day/year, with month and day padded to two digits.
        if (g.finish_history_vc.FinishHistoryList[index].date <= 0)
        {
            textDate.text = "-";
        }
        else if (g.gl.Language == 0)
        {
            textDate.text = string.Format("{0}/{1:00}/{2:00}", _date, _month, _day);
        }
        else
        {
            textDate.text = string.Format("{0:00}/{1:00}/{2}", _month, _day, _date);
        }
    }
}
