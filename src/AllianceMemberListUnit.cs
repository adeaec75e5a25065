using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row in the alliance member list; main_idx indexes alliance_vc.AllianceMembers, which is sorted
/// by position.
/// </summary>
public class AllianceMemberListUnit : ScrollViewUnit
{
    public Image imagePosition;
    public Text textCompanyName;
    public Text textOnline;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        imagePosition.sprite = g.alliance_vc.spritePosition[g.alliance_vc.AllianceMembers[main_idx].position];
        textCompanyName.text = g.alliance_vc.AllianceMembers[main_idx].company_name;
        if (g.alliance_vc.AllianceMembers[main_idx].is_online == true)
            textOnline.text = g.sub_lang.getString("online");
        else
            textOnline.text = DateFunc.TimeToMessage(DateFunc.LongToDateTime(g.gl.CurrentServerTime), DateFunc.LongToDateTime(g.alliance_vc.AllianceMembers[main_idx].login_time));
    }

    public void OnShowMember()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        // The master and the sub-master manage accepted members; applicants and everyone else's
        // views open the detail window, which also accepts or rejects applicants.
        g.alliance_vc.selected_member_list_idx = main_idx;
        if (g.alliance_vc.user_position >= 2 && g.alliance_vc.AllianceMembers[main_idx].position > 0)
            Instantiate(Resources.Load("Subview/Alliance/AllianceMemberManagementVC"));
        else
            Instantiate(Resources.Load("Subview/Alliance/AllianceMemberDetailVC"));
    }
}
