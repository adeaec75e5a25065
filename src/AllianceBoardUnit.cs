/*
 * Renders one alliance board row from the memo list held by the board view, and sends row actions
 * back to that view. UpdateUnit fills the texts from AllianceMemo at main_idx. It shows the check
 * toggle and delete button for position 3, or for position 2 when permission slot 5 is positive;
 * the board's header controls follow the same rule. Opening, checking and deleting all go through
 * the board view, which owns the list and the selection index.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceBoardUnit : ScrollViewUnit
{
    public Toggle toggleCheck;  
    public Text textMemo;
    public Text textCompanyName;
    public Text textDate;
    public Button buttonDelete;

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        // The toggle is loaded from the memo's check flag only when it is shown; the else branch
        // hides both controls without touching isOn.
        if (g.alliance_vc.user_position == 3)
        {
            this.toggleCheck.gameObject.SetActive(true);           
            this.buttonDelete.gameObject.SetActive(true);
            this.toggleCheck.isOn = g.alliance_board_vc.AllianceMemo[this.main_idx].check;
        }
        else if((g.alliance_vc.user_position == 2) && (g.alliance_vc.sub_master_permission[5] > 0))
        {
            this.toggleCheck.gameObject.SetActive(true);
            this.buttonDelete.gameObject.SetActive(true);
            this.toggleCheck.isOn = g.alliance_board_vc.AllianceMemo[this.main_idx].check;
        }
        else
        {
            this.toggleCheck.gameObject.SetActive(false);
            this.buttonDelete.gameObject.SetActive(false);
        }

        this.textMemo.text = g.alliance_board_vc.AllianceMemo[this.main_idx].memo;
        this.textCompanyName.text = g.alliance_board_vc.AllianceMemo[this.main_idx].company_name;
        // The date is shown relative to the current server time, with both longs converted by
        // LongToDateTime before TimeToMessage compares them.
        this.textDate.text = DateFunc.TimeToMessage(DateFunc.LongToDateTime(g.gl.CurrentServerTime), DateFunc.LongToDateTime(g.alliance_board_vc.AllianceMemo[this.main_idx].date));
    }

    public void OnShowMemo()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        // Stored on the board view before the memo window is created; OnWrite stores -1 before
        // opening the same window.
        g.alliance_board_vc.selected_memo_idx = this.main_idx;
        GameObject.Instantiate(Resources.Load<GameObject>("Subview/Alliance/AllianceMemoVC"));
    }

    public void OnCheckMemo()
    {
        // Only the model flag is flipped here; updateView then checks again whether any memo is
        // checked, to enable or disable the delete-checked button.
        g.alliance_board_vc.AllianceMemo[this.main_idx].check = !g.alliance_board_vc.AllianceMemo[this.main_idx].check;
        g.alliance_board_vc.updateView();
    }

    public void OnDeleteMemo()
    {
        // OnDeleteSelectedMemo only opens a confirmation; the index set here is what the confirmed
        // request and the later RemoveAt use.
        g.alliance_board_vc.selected_memo_idx = this.main_idx;
        g.alliance_board_vc.OnDeleteSelectedMemo();
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);
    }
}
