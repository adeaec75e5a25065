/*
 * Help popup for bidding; its toggle is the inverse of the saved BIDDING_NOTICE_SHOW flag (1, the
 * default, means show).
 */
using UnityEngine;
using UnityEngine.UI;

public class BiddingNoticeVC: MonoBehaviour {
	public Text textTitle;
	public Text textMessage;
	public Toggle toggleButton;
	public Text textButton;

	// Use this for initialization
	void Start () {
		g.gl.PlayEffect (SFX.HELP);
		updateView ();
	}

	void updateView() {
		textTitle.text = g.sub_lang.getString ("bidding_notice");
		textMessage.text = g.sub_lang.getString ("bidding_notice_message");
		textButton.text = g.sub_lang.getString("bidding_notice_check");

		// The stored value 1 leaves the toggle off, and any other value turns it on.
		int show = PlayerPrefs.GetInt ("BIDDING_NOTICE_SHOW", 1);
		if (show == 1) {
			toggleButton.isOn = false;
		} else {
			toggleButton.isOn = true;
		}
	}

	public void OnCheck() {
		if (toggleButton.isOn) {
			PlayerPrefs.SetInt ("BIDDING_NOTICE_SHOW", 0);
		} else {
			PlayerPrefs.SetInt ("BIDDING_NOTICE_SHOW", 1);
		}
	}

	public void OnClose() {
		Destroy (gameObject);
	}
}
