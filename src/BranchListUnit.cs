/*
 * One row of the branch list. It shows a port's name, national flag and four facility icons. When
 * the list is in highlight mode, it also works out whether the port exports goods of the selected
 * contract type and has a pier for them. UpdateUnit stores that result, and Selected reads it to
 * pick one of three background sprites.
 */
using UnityEngine;
using UnityEngine.UI;

 /* << 스크롤 뷰에있는 분항 목록 한 줄 >> */
public class BranchListUnit : ScrollViewUnit
{
    public Text textPortName;
    public Image imageNationalFlag;
    public Image imageBackground;
    public Image imageWorkshop;
    public Image imageFuelTank;
    public Image imageTrailer;
    public Image imageWarehouse;
    public Button buttonUnit;
    public Sprite[] spriteBackground;

    /// <summary>
    /// Found lazily on the first UpdateUnit by casting the scroll controller.
    /// </summary>
    BranchList branch_list;
    bool same_export_item_type;


    protected override void Awake()
    {
        base.Awake();
    }


    public override void UpdateUnit(int _main_idx)
    {
        if (branch_list == null) {
            branch_list = unit_controller as BranchList;
        }

        main_idx = _main_idx;
        // main_idx is a row position. branch_ary_idx_list turns it into the port index used for
        // all lookups below.
        int port = branch_list.branch_ary_idx_list[main_idx];

        textPortName.text = g.gl.PortInfo[port].name;

        imageNationalFlag.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[port].country_idx);
        imageWorkshop.enabled = g.gl.UserPort[port].workshop > 0;
        imageFuelTank.enabled = g.gl.UserPort[port].fuel_tank > 0;
        imageTrailer.enabled = g.gl.UserPort[port].trailer > 0;
        imageWarehouse.enabled = g.gl.UserPort[port].warehouse > 0;

        // Reset on every update so that a reused row does not keep the highlight of the port it
        // showed before.
        same_export_item_type = false;
        if (branch_list.IsHighlightingSameExportBranch) {
            int item_weight_rate;
            int shipping_item_type;

            // Scans ten export slots. Values of 30 or less are skipped. The type uses the same
            // formula as the contract parser, and the value / 30 is used as the pier_level index.
            // For example, export 75 gives pier index 2 and type 2, and it matches when the
            // selected ship type is 2 and pier_level[2] > 0.
            for (int j = 0; j < 10; j++) {
                if (g.gl.PortInfo[port].export_items[j] > 30) {
                    item_weight_rate = g.gl.PortInfo[port].export_items[j] / 30;
                    shipping_item_type = g.gl.PortInfo[port].export_items[j] / 30 - 1;
                    if (g.gl.PortInfo[port].export_items[j] >= 70) { shipping_item_type++; }
                    if (shipping_item_type == g.gl.SelectedLongContractShipType && g.gl.PortInfo[port].pier_level[item_weight_rate] > 0) {
                        same_export_item_type = true;
                        break;
                    }
                }
            }
        }
    }


    public void OnSelectUnit()
    {
        branch_list.SelectBranchUnit(main_idx);
    }


    public override void Selected(bool selected)
    {
        base.Selected(selected);

        if (selected) {
            // Background priority: selected (index 1), then matching export (index 2), then normal
            // (index 0).
            imageBackground.sprite = spriteBackground[1];   // 스크롤뷰 선택한 항목 강조표시
        } else {
            if (same_export_item_type) {
                imageBackground.sprite = spriteBackground[2];   // 스크롤 뷰의 한 항목을 강조하면 동일한 수출 품목을 다른 분항이 처리함을 나타냅니다.
            } else {
                imageBackground.sprite = spriteBackground[0];   // 스크롤 뷰 항목 일반 선택 해제
            }
        }
    }
}
