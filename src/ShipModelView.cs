/*
 * Keeps one persistent camera rig that renders a 3D ship model into the render texture of
 * whichever UI screen asks for it. Awake makes the first instance survive scene loads, publishes
 * it through g.ship_model_view, and destroys any later copy. Loading the Title scene resets the
 * static counter and destroys the rig, so the next gameplay scene can create a fresh one. Screens
 * call changeShipModel with a ship model index and a view code. That call swaps the prefab, poses
 * it and its animations, picks the target texture and frames the camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShipModelView : MonoBehaviour {
	public Transform _ShipModel;
	private GameObject ship_model;

	public Camera _Camera;
	public RenderTexture _ShipUpgrade;
	public RenderTexture _ShippingComplete;
	public RenderTexture _BuyShip;
	public RenderTexture _RegularOperation;
	public RenderTexture _ShipActionListUnit;
	public RenderTexture _UsedShipBiddingDetail;
	public RenderTexture _UsedShipBiddingResult;
	/// <summary>
	/// Static so it is shared by every copy; it is 0 until the first Awake and is set back to 0
	/// when the Title scene loads.
	/// </summary>
	public static int awake_count = 0;

	private void Awake() {
		if (awake_count > 0) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		awake_count++;

		g.ship_model_view = this;

		// OnDestroy removes this handler. A duplicate destroyed above also runs OnDestroy, which
		// is harmless because removing an unsubscribed delegate does nothing.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDestroy() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (scene.name.Equals("Title")) {
			awake_count = 0;
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// The view code selects the render texture: 0 upgrade, 1 shipping complete, 2 buy ship, 3
	/// regular operation, 4 action list, 5 used-ship bidding detail, 6 bidding result. Any other
	/// value keeps the previous texture.
	/// </summary>
	public void changeShipModel(int model, int view) {
		// Only one model exists at a time, so the previous instance is destroyed before the new
		// prefab is loaded.
		if (ship_model != null)
			Destroy(ship_model);

		int ship_type;
		// Types below 3 map unchanged and higher types shift down by one. For example, type 2
		// gives 2, type 3 gives 2 and type 4 gives 3, so the ship_type == 3 branch below handles
		// ShipInfo type 4.
		if (g.gl.ShipInfo[model].type < 3)
			ship_type = g.gl.ShipInfo[model].type;
		else
			ship_type = g.gl.ShipInfo[model].type - 1;

		ship_model = Instantiate(Resources.Load<GameObject>(string.Format("Ships/Ship_{0}", model)));
		ship_model.transform.SetParent(_ShipModel);
		ship_model.transform.localPosition = Vector3.zero;
		ship_model.transform.localScale = Vector3.one;
		// Sets the world rotation rather than the local one, so the ship faces the same way
		// whatever the parent's rotation.
		ship_model.transform.eulerAngles = new Vector3(0f, 270f, 0f);
		ship_model.name = string.Format("ship_model_{0}", model);

		if (model != (int)Global.SHIP_KIND.DRILL) {
			ShipSurface ship_surface = ship_model.GetComponent<ShipSurface>();
			if (ship_surface != null) {
				ship_surface.updateShipModel(model);

				// The company name is cleared, the ship name is left blank, and the colours come
				// from the open buy screen if there is one, otherwise from the bidding list.
				if (view == 5) {
					//취소 혹은 삭제하면 텍스트가 날라가서 중복표시되기 때문에 초기화 해줍니다.
					ship_surface.ClearCompanyNameTexture();
					//선박중고매입목록에서는 선박이름 없이 출력
					ship_surface.UpdateShipNameTexture(-1);

					//선박중고매입에서 변경된 색상으로 업데이트
					if (g.buy_ship_vc != null) {
						ship_surface.UpdateColor(0, g.buy_ship_vc.usedShipsList[g.buy_ship_vc.selected_used_ship_type][g.buy_ship_vc.selected_used_ship_idx].color0);
						ship_surface.UpdateColor(1, g.buy_ship_vc.usedShipsList[g.buy_ship_vc.selected_used_ship_type][g.buy_ship_vc.selected_used_ship_idx].color1);
					} else if (g.used_ship_bidding_list_vc != null) {
						//역경매에서는 자기가 해당 선박을 소유로 가정
						ship_surface.UpdateColor(0, g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][g.used_ship_bidding_list_vc.selected_used_ship_idx].color0);
						ship_surface.UpdateColor(1, g.used_ship_bidding_list_vc.UserUsedShipsList[g.used_ship_bidding_list_vc.selected_tab_idx][g.used_ship_bidding_list_vc.selected_used_ship_idx].color1);
					}
				}
			}
		
			// The Animator is switched off so the SetAnimation calls below leave the model in a
			// fixed pose.
			Animator ani = ship_model.GetComponent<Animator>();
			if (ani != null)
				ani.enabled = false;

			if (ship_type == 0) //ShipType.BULK
			{
				ShipAnimationByBulk ship_animation = ship_model.GetComponent<ShipAnimationByBulk>();
				if (ship_animation != null)
					ship_animation.SetAnimation(2);  //0: 탑승교 상단열기, 1: 탑승교 하단열기, 2: 완전열기, 3: 탑승교 상단닫기, 4: 탑승교 하단닫기, 5: 완전닫기
			} else if (ship_type == 1) //ShipType.CONTAINER
			  {
				ShipAnimationByContainer ship_animation = ship_model.GetComponent<ShipAnimationByContainer>();
				if (ship_animation != null)
					ship_animation.SetAnimation(g.gl.SelectedShipIdx, 2);  //0: 탑승교 상단열기, 1: 탑승교 하단열기, 2: 완전열기, 3: 탑승교 상단닫기, 4: 탑승교 하단닫기, 5: 완전닫기
			} else if (ship_type == 3)
			  {
				Transform trans = ship_model.transform.Find(string.Format("Model/ship{0}_hatch", model));
				if (trans != null) {
					Animation ani_tanker = trans.GetComponent<Animation>();
					ani_tanker.enabled = false;
				}
			}
		}

		if (view == 0) {
			_Camera.targetTexture = _ShipUpgrade;
		} else if (view == 1) {
			_Camera.targetTexture = _ShippingComplete;
		} else if (view == 2) {
			_Camera.targetTexture = _BuyShip;
		} else if (view == 3) {
			_Camera.targetTexture = _RegularOperation;
		} else if (view == 4) {
			_Camera.targetTexture = _ShipActionListUnit;
		} else if (view == 5) {
			_Camera.targetTexture = _UsedShipBiddingDetail;
		} else if (view == 6) {
			_Camera.targetTexture = _UsedShipBiddingResult;
		}

		//Model경로의 오브젝트 Layer 변경 루트
		changeObjectLayer(ship_model.transform, "ShipModelView");

		// Views 2 and 5 skip this step because no owned ship is shown there. The index check
		// avoids reading UserShip[-1] when no ship is selected.
		if (model != (int)Global.SHIP_KIND.DRILL && view != 2 && view != 5 && g.gl.SelectedShipIdx >= 0)  //리소스 정책 변경
			ship_model.SendMessage("UpdateShipNameTexture", g.gl.UserShip[g.gl.SelectedShipIdx].idx, SendMessageOptions.DontRequireReceiver);

		_Camera.orthographicSize = g.gl.ShipInfo[model].ui_size;
		if (model != (int)Global.SHIP_KIND.DRILL)
			_Camera.transform.localPosition = new Vector3(0f, 0.7f, -20f);
		else
			_Camera.transform.localPosition = new Vector3(0f, 1.5f, -20f);

		// Shrinking the orthographic size zooms in. For example, a ui_size of 5 gives 4.7 on the
		// regular-operation view.
		if (view == 3)
			_Camera.orthographicSize -= 0.3f;
	}

	/// <summary>
	/// Works depth-first and recursively, so every object under the root gets the layer, not just
	/// the direct children.
	/// </summary>
	private static void changeObjectLayer(Transform _trans, string name) {
		_trans.gameObject.layer = LayerMask.NameToLayer(name);

		foreach (Transform child in _trans) {
			changeObjectLayer(child, name);
		}
	}
}
