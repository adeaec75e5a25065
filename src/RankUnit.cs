/*
 * Draws one leaderboard row from the shared RankVC. UpdateUnit reads the row at main_idx in the
 * tab chosen by g.rank_vc.sort_by and fills the texts. The mail button passes that same index to
 * the controller, which must be a RankVC or the cast throws.
 */
using UnityEngine;
using UnityEngine.UI;
public class RankUnit : ScrollViewUnit
{
    // 멤버 변수
    public Image imageFrame;
    public Image imageRank;
    public Text textRank;
    public Text textName;
    public Text textValue;
    public Text textShips;
    public Text textTraffic;
    public Text textFinish;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        // The player's own row gets the frame and an orange-gold rank badge (red 1, green 200/255,
        // blue 0); every other row has both reset.
        if (g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx].user_idx == g.gl.User.user_idx)
        {
            imageFrame.enabled = true;
            imageRank.color = new Color(1, 200f / 255f, 0, 1);
        }
        else
        {
            imageFrame.enabled = false;
            imageRank.color = Color.white;
        }
        // The shown rank is the zero-based position that RankVC.GetOrder stored in data_order,
        // plus one.
        textRank.text = (g.rank_vc.data_order[main_idx] + 1).ToString();
        textName.text = g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx].company_name;
        textValue.text = Currency.currencyLK(g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx].company_value);
        textShips.text = $"{g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx].total_ships} / {Currency.currency(g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx].total_tons)} ton";
        textTraffic.text = $"{Currency.currencyLK(g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx].container_traffic)} ton";
        textFinish.text = $"{g.rank_vc.rankInfo[g.rank_vc.sort_by, main_idx].finish}";
    }

    // 메일 보내기
    public void OnResendMail()
    {
        ((RankVC)unit_controller).OnResendMail(main_idx);
    }

    public void OnDeleteUnit()
    {

    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);
    }
}
