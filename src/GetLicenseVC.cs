/*
 * Shows a license-award popup: it plays the license sound, fills the localized congratulation
 * text, license name and issue date, and picks the badge sprite for the given type.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetLicenseVC : MonoBehaviour
{
	public Text textTitle, textCongratulations, textLicenseType, textGotLicense, textDate;
	public Image imageLicenseType;
	public Sprite[] spriteLicenseType;

	public void InitView(int type)
	{
		g.gl.PlayEffect(SFX.LICENSE);

		textCongratulations.text = g.sub_lang.getString("congratulations");

		string license_type_name;
		// Types 1 to 5 each map to a localized license name; any other value leaves the name
		// empty.
		switch (type)
		{
			case 1:
				license_type_name = g.sub_lang.getString("container_license");
				break;
			case 2:
				license_type_name = g.sub_lang.getString("regular_license");
				break;
			case 3:
				license_type_name = g.sub_lang.getString("tanker_license");
				break;
			case 4:
				license_type_name = g.sub_lang.getString("gas_carrier_license");
				break;
			case 5:
				license_type_name = g.sub_lang.getString("car_carrier_license");
				break;
			default:
				license_type_name = string.Empty;
				break;
		}

		textLicenseType.text = license_type_name;
		textGotLicense.text = g.sub_lang.getString("got_license");
		// CurrentTime is read as YYYYMMDDHH, so 2031071514 gives "Issued : 7 / 2031".
		textDate.text = string.Format("Issued : {0} / {1}", g.gl.CurrentTime / 10000 % 100, g.gl.CurrentTime / 1000000);
		// The sprite index is type minus one, so type 1 uses element 0 and the array needs one
		// sprite per valid type.
		imageLicenseType.sprite = spriteLicenseType[type - 1];
	}

	public void OnClose()
	{
		// Destroys the parent so the whole popup container closes.
		Destroy(transform.parent.gameObject);
	}
}
