using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the ending credits, read from g.ending_vc.EndingCreditList: type 0 a heading (arg 1
/// the company, 2 the branches, 0 a blank row), type 1 a ship (arg is its UserShip index), type 2
/// a branch port (arg is the port).
/// </summary>
public class EndingCreditUnit : ScrollViewUnit
{
	public Text textName;
	public Image imageIcon;

	override public void UpdateUnit(int _main_idx)
	{
		EndingVC.ending_credit_unit unit = g.ending_vc.EndingCreditList[_main_idx];

		imageIcon.gameObject.SetActive(unit.type == 1);
		if (unit.type == 1)
		{
			textName.text = g.gl.UserShip[unit.arg].name;
			imageIcon.sprite = g.ending_vc.spriteShipIcon[g.gl.ShipInfo[g.gl.UserShip[unit.arg].model].type];
		}
		else if (unit.type == 2)
		{
			textName.text = g.gl.PortInfo[unit.arg].name;
		}
		else if (unit.arg == 1)
		{
			textName.text = g.gl.User.company_name;
		}
		else if (unit.arg == 2)
		{
			textName.text = g.sub_lang.getString("branch");
		}
		else
		{
			textName.text = string.Empty;
		}
	}
}
