/*
 * Shows the first marker as soon as the object is enabled and reveals the second one 0.55 seconds
 * later.
 */
using UnityEngine;

public class PortMiniMapCurrentPortPoint : MonoBehaviour {
	public RectTransform _tr_0;
	public RectTransform _tr_1;

	const int baseMaxScale = 20;
	int max_size;

	void OnEnable(){
		_tr_0.gameObject.SetActive (true);
		_tr_1.gameObject.SetActive (false);

		Invoke("ShowPoint", 0.55f);
	}

	void ShowPoint(){
		_tr_1.gameObject.SetActive (true);
	}
}
