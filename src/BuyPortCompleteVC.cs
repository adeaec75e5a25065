/*
 * Completion popup whose message depends on g.gl.CompleteWindowsType. A negative value means a
 * port purchase; BUILD_BRANCH and NEW_SHIP have their own messages; any other value is used as the
 * wharf type in the message key. A coroutine spawns particle bursts on the background and then
 * destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BuyPortCompleteVC : MonoBehaviour {
	public GameObject prefabParticleBoom;
	public Transform _Background;
	public Text textMessage;

	float boom_time = 6;
	
	// Use this for initialization
	void Start () {
		updateView();
	}
	
	void updateView() {
		if (g.gl.CompleteWindowsType < 0) {
			textMessage.text = string.Format (g.sub_lang.getString ("buy_port_complete"), g.gl.PortInfo[g.gl.SelectedPortIdx].name, g.gl.User.company_name);
		} else if (g.gl.CompleteWindowsType == (int)CompleteWindowsSubType.BUILD_BRANCH) {
			textMessage.text = string.Format (g.sub_lang.getString ("build_branch_complete"), g.gl.PortInfo[g.gl.SelectedPortIdx].name);
		} else if (g.gl.CompleteWindowsType == (int)CompleteWindowsSubType.NEW_SHIP) {
			textMessage.text = string.Format (g.sub_lang.getString ("new_ship_complete"), Currency.currency (g.gl.UserShip [g.gl.SelectedShipIdx].dwt), g.sub_lang.getString (string.Format ("ship_type_{0}", g.gl.ShipInfo [g.gl.UserShip [g.gl.SelectedShipIdx].model].type)), g.gl.UserShip [g.gl.SelectedShipIdx].name);
		} else {
			textMessage.text = string.Format (g.sub_lang.getString ("upgrade_wharf_complete"), g.sub_lang.getString (string.Format ("wharf_type_{0}", g.gl.CompleteWindowsType)));
		}
		StartCoroutine ("SetParticleBoom");
	}

	IEnumerator SetParticleBoom() {
		// Each 0.2-second step lowers boom_time by 0.2 from 6. Bursts spawn while it is above 2.4,
		// about 18 of them. The window is destroyed once it drops below 0.2.
		while (boom_time > 0) {
			if (boom_time > 2.4f) {
				GameObject particle_boom = Instantiate (prefabParticleBoom);
				particle_boom.transform.SetParent (_Background);
				// Integer Random.Range excludes its maximum, so x is in -14..14 and y is in -8..8.
				particle_boom.transform.localPosition = new Vector3 (Random.Range (-14, 15), Random.Range (-8, 9), 0);
			} else if (boom_time < 0.2f) {
				StopParticleBoom();
			}
			boom_time -= 0.2f;
			yield return new WaitForSeconds (0.2f);
		}
	}

	void StopParticleBoom() {
		StopCoroutine ("SetParticleBoom");
		Destroy (this.gameObject);
	}
}
