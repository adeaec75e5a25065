/*
 * Shows the tip text for g.gl.GameTipIdx and registers itself as g.game_tip while it is open. For
 * tips 124 and 125 it points an arrow at a button on the port screen and positions the message
 * frame relative to that arrow. The toggle saves a per-tip PlayerPrefs flag.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameTipVC : MonoBehaviour {

	public Text textMessage;
	public Toggle toggleGameTipShow;
	public Text textGameTipShow;
	public RectTransform rectUIFrame;
	public GameObject objectArrow;

	/// <summary>
	/// Start registers this instance before building the view, and OnClose clears the reference
	/// again.
	/// </summary>
	void Start() {
		g.game_tip = this;
		updateView ();
	}

	void updateView() {
		textGameTipShow.text = g.sub_lang.getString ("bidding_notice_check");
		textMessage.text = g.sub_lang.getString(string.Format("game_tip_{0}", g.gl.GameTipIdx));

		if (g.gl.GameTipIdx == 124) { // 항해 완료 보기 버튼.
			objectArrow.SetActive (true);
			// Copies the world position of the target button, then nudges the arrow 60 units up.
			// The frame is re-anchored at its centre and placed 100 units up and 60 units right of
			// the arrow.
			objectArrow.GetComponent<RectTransform>().position = g.port_vc._ShipInfo.buttonShipSetting.GetComponent<RectTransform>().position;
			objectArrow.GetComponent<RectTransform>().anchoredPosition = objectArrow.GetComponent<RectTransform>().anchoredPosition + Vector2.up * 60;
			rectUIFrame.anchorMin = new Vector2 (0.5f, 0.5f); 
			rectUIFrame.anchorMax = new Vector2 (0.5f, 0.5f); 
			rectUIFrame.pivot = new Vector2 (0.5f, 0.5f); 
			rectUIFrame.anchoredPosition = objectArrow.GetComponent<RectTransform>().anchoredPosition + Vector2.up * 100 + Vector2.right * 60; 
		}
		else if (g.gl.GameTipIdx == 125) { // 출항 버튼.
			objectArrow.SetActive (true);
			objectArrow.GetComponent<RectTransform>().position = g.port_vc._CastOff.buttonMap.GetComponent<RectTransform>().position;
			objectArrow.GetComponent<RectTransform>().anchoredPosition = objectArrow.GetComponent<RectTransform>().anchoredPosition + Vector2.up * 60 + Vector2.left * 25;
			rectUIFrame.anchorMin = new Vector2 (0.5f, 0.5f); 
			rectUIFrame.anchorMax = new Vector2 (0.5f, 0.5f); 
			rectUIFrame.pivot = new Vector2 (0.5f, 0.5f); 
			rectUIFrame.anchoredPosition = objectArrow.GetComponent<RectTransform>().anchoredPosition + Vector2.up * 130+ Vector2.left * 345; 
		}
		else {
			objectArrow.SetActive (false);
		}
	}

	public void OnToggle() {
		// Stores 1 when checked and 0 otherwise under a per-tip key, for example "GAME_TIP_124".
		// The label text comes from "bidding_notice_check".
		int call_bid_ship_notice_tmp = toggleGameTipShow.isOn ? 1: 0;
		PlayerPrefs.SetInt(string.Format("GAME_TIP_{0}",g.gl.GameTipIdx), call_bid_ship_notice_tmp);
	}

	public void OnClose() {
		g.game_tip = null;
		Destroy (gameObject);
	}

}
