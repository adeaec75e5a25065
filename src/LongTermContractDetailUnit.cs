/*
 * Fills one scrollable row describing a ship on a contract route. UpdateUnit maps the row position
 * to a UserShip index through shipListByRoute of the alliance contract state view when
 * g.alliance_contract_state_vc is set, and otherwise of the long-term contract detail view. It
 * then shows status icon, name, load, capacity, lifetime and speed. OnSelectUnit hands that ship
 * index to the same kind of controller, and Selected swaps the background sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongTermContractDetailUnit : ScrollViewUnit
{
    public Image imageBackground;
    public Image imageStatus;
    
    public Text textShipName;
    public Text textCurrentWeight;
    public Text textDWT;
    public Text textLife;
    public Text textSpeed;

    public Button buttonUnit;
    
    public Sprite[] spriteStatus;
    public Sprite[] spriteBackground;

    private int ship_array_idx;
    
    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        if (g.alliance_contract_state_vc != null)
        {
            ship_array_idx = g.alliance_contract_state_vc.shipListByRoute[main_idx];
        }
        else
        {
            ship_array_idx = g.long_term_contract_detail_vc.shipListByRoute[main_idx];
        }

        // The raw status value is the sprite index unless a branch below remaps it, so
        // spriteStatus needs an entry for any unmapped status value. EVENT picks 2 for event_type
        // 1 and 4 for other event types.
        int status_idx = g.gl.UserShip[ship_array_idx].status;

        if(g.gl.UserShip[ship_array_idx].status == (int)Global.SHIP_STATUS.ORDERING)
        {
            status_idx = 3;
        }
        else if(g.gl.UserShip[ship_array_idx].status == (int)Global.SHIP_STATUS.ORDER_DONE)
        {
            status_idx = 0;
        }
        else if(g.gl.UserShip[ship_array_idx].status == (int)Global.SHIP_STATUS.DONE_NAVIGATE)
        {
            status_idx = 0;
        }
        else if(g.gl.UserShip[ship_array_idx].status == (int)Global.SHIP_STATUS.PROCEEDING)
        {
            status_idx = 4;
        }
        else if(g.gl.UserShip[ship_array_idx].status == (int)Global.SHIP_STATUS.EVENT)
        {
            if(g.gl.UserShip[ship_array_idx].event_type == 1)
            {
                status_idx = 2;
            }
            else
            {
                status_idx = 4;
            }
        }

        imageStatus.sprite = spriteStatus[status_idx];
        textShipName.text = string.Format("{0}", g.gl.UserShip[ship_array_idx].name);
        textCurrentWeight.text = string.Format("{0}", Currency.currency(g.gl.UserShip[ship_array_idx].loads));
        // The capacity label is placed 4 units past the load text's preferred width, so "/ dwt t"
        // follows the number.
        textDWT.rectTransform.anchoredPosition = new Vector2(textCurrentWeight.preferredWidth + 4.0f, 0.0f);
        textDWT.text = string.Format("/ {0}t", Currency.currency(g.gl.UserShip[ship_array_idx].dwt));
        textLife.text = string.Format("{0:f1}", g.gl.UserShip[ship_array_idx].lifetime);
        // Speed is regular_speed times the ShipSpeedLevel multiplier for the ship's speed level;
        // 20 × 1.5 shows "30.0 kn".
        textSpeed.text = string.Format("{0:f1} kn", g.gl.UserShip[ship_array_idx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[ship_array_idx].speed]);
    }

    public void OnSelectUnit()
    {
        // Uses the same controller choice as UpdateUnit and casts unit_controller to the matching
        // view type.
        if(g.alliance_contract_state_vc != null)
        {
            ((AllianceContractStateVC)unit_controller).SelectShipUnit(ship_array_idx);
        }
        else
        {
            ((LongTermContractDetailVC)unit_controller).SelectShipUnit(ship_array_idx);
        }
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);

        // spriteBackground[1] marks the selected row and spriteBackground[0] every other row.
        if (selected)
        {
            imageBackground.sprite = spriteBackground[1];
        }
        else
        {
            imageBackground.sprite = spriteBackground[0];
        }
    }
}
