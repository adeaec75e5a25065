/*
 * Fills one row of the alliance search list from g.alliance_list_vc.SearchAlliance at main_idx;
 * tapping the row hides the list and opens that alliance's view.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceListUnit : ScrollViewUnit
{
    public Text textAllianceLevel;
    public Text textAlliance;
    public Text textMaster;
    public Text textMember;
    public Text textLoginMember;
    public Text textLanguage;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        textAllianceLevel.text = string.Format("{0}", g.alliance_list_vc.SearchAlliance[main_idx].level);
        textAlliance.text = string.Format("{0}", g.alliance_list_vc.SearchAlliance[main_idx].name);
        textMaster.text = string.Format("{0}", g.alliance_list_vc.SearchAlliance[main_idx].master);
        textMember.text = string.Format("{0}", g.alliance_list_vc.SearchAlliance[main_idx].member);
        textLoginMember.text = string.Format("{0}", g.alliance_list_vc.SearchAlliance[main_idx].login_member);
        // The language value is an index into the list view's stringLang table.
        textLanguage.text = g.alliance_list_vc.stringLang[g.alliance_list_vc.SearchAlliance[main_idx].language];
    }

    public void OnShowAlliance()
    {
        // The list is hidden rather than destroyed, and SelectedAllianceIdx is set before
        // AllianceVC is created from Resources.
        g.alliance_list_vc.gameObject.SetActive(false);
        g.gl.PlayEffect(SFX.OPEN_WINDOW);
        g.gl.SelectedAllianceIdx = g.alliance_list_vc.SearchAlliance[main_idx].idx;
        GameObject newsub = Instantiate(Resources.Load("Subview/Alliance/AllianceVC")) as GameObject;
        // The new view's instance id is registered with the game manager.
        g.game_mgr.AddSubviewId(newsub.GetInstanceID());
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);
    }
}
