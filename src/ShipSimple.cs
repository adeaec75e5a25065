/*
 * Shows a small 3D preview panel for the selected ship that follows the ship on the main map.
 * UpdateView loads the model when its model index changes, fills the speed and port labels, and
 * rebuilds the calm or storm scene (skybox, light, rain, thunder) only when the computed weather
 * changes. Update repositions the panel each frame and sets the water material's bump direction
 * from game speed and the ship's anchorage event. OnEnable resumes the thunder loop if a storm
 * scene exists, and OnDestroy writes back the water material's specular color and bump direction.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Vectrosity;
using DG.Tweening;

public class ShipSimple : MonoBehaviour {
	public	GameMainManager			gm_mgr;
	public	CameraManager			camera_mgr;
	public	Transform				trShipModelPivot;
	public	Transform				trRainPivot;
	public	Transform				trRootObject;

	public	Text					textSpeed;
	public	Text[]					textPortName;
	public	Image[]					imageNationalFlag;

	public	Button					buttonShowShipDetail1;

	public	Camera					_camera;
	public	Material				water_material;
	public	Light					_light;
	private	RectTransform			rect_tr;
	private	Vector2					canvas_size;

	private	Transform				tr_ship_model;
	private	Transform				tr_repair_ship_model;
	private	Transform				thunder;
	private	Transform				tr_camera;

	private RainParticle			rain_particle;

	/// <summary>
	/// -1 can never equal a valid model index, so the first UpdateView call always loads a model.
	/// </summary>
	private	int						ship_model = -1;
	/// <summary>
	/// Defaults to 0 (calm), so the first UpdateView call changes the scene only if the ship is
	/// already in a storm.
	/// </summary>
	private int 					prev_weather;
	private Vector4					original_bump_direction;
		
	void Awake(){
		rect_tr = GetComponent<RectTransform> ();
		canvas_size = transform.root.GetComponent<RectTransform> ().sizeDelta;

		// Calm bump direction; it is also written back in OnDestroy so the material's changed
		// values do not outlive this panel.
		original_bump_direction = new Vector4 (0, 300f, 0, 400f);
		
		gameObject.SetActive (false);
		tr_camera = _camera.transform;
	}

	void OnDestroy(){
		if( water_material != null )
		{
			Color bscolor = new Color(1, 1, 1);
			water_material.SetColor("_SpecularColor", bscolor);
			water_material.SetVector ("_BumpDirection", original_bump_direction);
		}
	}

	void Update(){
		// A negative index means no ship is selected; the panel then neither moves nor changes the
		// water.
		if (g.gl.SelectedShipIdx >= 0) {
			UpdatePosition ();

			// At game speed 0 the waves are frozen by zeroing the bump direction.
			if (GameTimer.GetGameSpeed () == 0) {
				water_material.SetVector ("_BumpDirection", Vector4.zero);
			} else {
				if (g.gl.UserShip [g.gl.SelectedShipIdx].status == ShipStatus.IN_ANCHORAGE) {
					if (g.gl.UserShip [g.gl.SelectedShipIdx].event_type == EventType.STORM || g.gl.UserShip [g.gl.SelectedShipIdx].event_type == EventType.THUNDER_SHOCK) {
						Vector4 vec = new Vector4 (0, 75f, 0, 100f);
						water_material.SetVector ("_BumpDirection", vec);
					} else {
						water_material.SetVector ("_BumpDirection", original_bump_direction);
					}
				} else {
					water_material.SetVector ("_BumpDirection", original_bump_direction);
				}
			}

		}
	}

	void OnEnable(){
		// thunder exists only while a storm scene is built, so re-enabling the panel during a
		// storm resumes the flashes.
		if (thunder != null) {
			StartCoroutine ("PlayThunder");
		}
	}

	public void UpdateView(int ship_idx,bool animate=false){
		
		// Regular speed is scaled by the multiplier for the ship's speed level, e.g. 20 × 0.8
		// gives "16.0 kn".
		textSpeed.text = string.Format("{0:0.0} kn",g.gl.UserShip [ship_idx].regular_speed * g.gl.ShipSpeedLevel [g.gl.UserShip [ship_idx].speed]);
		for (int i = 0; i < 2; i++) {
			textPortName [i].text = g.gl.PortInfo [g.gl.UserShip [ship_idx].port [i]].name;
			imageNationalFlag [i].sprite = g.gl.GetNationalFlagSprite (g.gl.PortInfo [g.gl.UserShip [ship_idx].port [i]].country_idx);
		}
		// Reloading only on a model change keeps the same prefab instance when switching between
		// ships that share a model.
		if (ship_model != g.gl.UserShip [ship_idx].model) {
			ship_model = g.gl.UserShip [ship_idx].model;
			if (tr_ship_model != null) {
				Destroy (tr_ship_model.gameObject);
			}
			// Prefab path comes from the model number, e.g. model 3 loads Ships/Ship_3.
			tr_ship_model = Instantiate (Resources.Load<Transform> (string.Format ("Ships/Ship_{0}", ship_model)));
			tr_ship_model.name = string.Format("ship_model_{0}",ship_model);
			tr_ship_model.SetParent (trShipModelPivot, false);
			tr_ship_model.localRotation = Quaternion.Euler (0, 180f, 0);

			ShipSurface ss = tr_ship_model.GetComponent<ShipSurface> ();
			if( ss != null )
			{
				ss.updateShipModel( ship_model );
			}

			// Setting a layer on the root does not propagate, so every child is moved onto
			// ShipDetail3D too.
			ChangeLayersRecursively (tr_ship_model, LayerMask.NameToLayer("ShipDetail3D"));

			// Raw types 0–2 stay as they are, and 3 and above drop by one (3→2, 4→3). A result of
			// 0 or 3 disables the hatch animation, and 1 drives the container animation.
			int type;
			if (g.gl.ShipInfo[ship_model].type < 3) {
				type=g.gl.ShipInfo [ship_model].type;
			} else {
				type=g.gl.ShipInfo [ship_model].type - 1;
			}

			if (type == 0 || type == 3) {
				Transform tr_hatch = tr_ship_model.transform.Find (string.Format ("Model/ship{0}_hatch", ship_model));
				if (tr_hatch != null) {
					tr_hatch.GetComponent<Animation> ().enabled = false;
				}
			} else if (type == 1) {
				ShipAnimationByContainer shipAnimationByContainer = tr_ship_model.GetComponentInChildren<ShipAnimationByContainer> ();
				shipAnimationByContainer.SetAnimation (ship_idx, 1);
			}

			Vector3 shipmodelPos = Vector3.zero;
			// Lowers the pivot by the wharf height plus 45.5, e.g. wharf_pos.y 50 gives local y
			// 4.5.
			shipmodelPos.y = g.gl.ShipInfo [ship_model].wharf_pos.y - 45f - 0.5f;
			trShipModelPivot.localPosition = shipmodelPos;

			tr_camera.localPosition = g.gl.ShipInfo [ship_model].ship_simple_camera_pos;
			tr_camera.localRotation = Quaternion.Euler (g.gl.ShipInfo [ship_model].ship_simple_camera_rot);
		}
		// The name texture is refreshed on every call, since a reused model may now show a
		// different ship.
		if (tr_ship_model != null) {
			ShipSurface ss = tr_ship_model.GetComponent<ShipSurface> ();
			if (ss != null) {
				ss.UpdateShipNameTexture (g.gl.UserShip [ship_idx].idx);
			}
		}

		// A repair ship from an earlier call is removed; Animate recreates it below only for a
		// thunder-shock anchorage.
		if (tr_repair_ship_model != null) {
			Destroy (tr_repair_ship_model.gameObject);
		}

		// Weather 1 (storm) applies for STORM while sailing or anchored, or for ABYSSAL_STORM in
		// any status; otherwise it is 0.
		int weather = 0;
		if ((g.gl.UserShip [ship_idx].status == ShipStatus.SAILING || g.gl.UserShip [ship_idx].status == ShipStatus.IN_ANCHORAGE)
			&& g.gl.UserShip [ship_idx].event_type == EventType.STORM) {
			weather = 1;
		} else if (g.gl.UserShip [ship_idx].event_type == EventType.ABYSSAL_STORM) {
			weather = 1;
		}
		
		// Scene objects are rebuilt only when the weather flips, so repeated calls during one
		// storm keep the existing rain and thunder.
		if (prev_weather != weather) {
			
			// Stopped before thunder may be destroyed, because each loop of the coroutine uses it;
			// a new storm's loop starts from OnEnable, not here.
			StopCoroutine ("PlayThunder");
			
			Skybox sky = _camera.GetComponent<Skybox> ();
			if (weather == 0) {
				sky.material = Resources.Load<Material> ("Skybox/Skybox_normal/Skybox24");
				_light.intensity = 1.8f;

				Color bscolor = new Color (1, 1, 1);
				water_material.SetColor ("_SpecularColor", bscolor);

				if (rain_particle != null) {
					Destroy (rain_particle.gameObject);
					rain_particle = null;
				}

				if (thunder != null) {
					Destroy (thunder.gameObject);
					thunder = null;
				}
			} else {
				sky.material = Resources.Load<Material> ("Skybox/Skybox_cloud/Skybox44");
				_light.intensity = 0.4f;
				Color bscolor = new Color (0.2f, 0.2f, 0.2f);
				water_material.SetColor ("_SpecularColor", bscolor);

				Transform tr_rain = Instantiate (Resources.Load<Transform> ("Particles/Weather/Rain"));
				tr_rain.SetParent (trRainPivot, false);
				rain_particle = tr_rain.GetComponent<RainParticle> ();
				rain_particle.SimulateParticle (1f);

				thunder = Instantiate (Resources.Load<Transform> ("Particles/Weather/ThunderShock"));
				thunder.SetParent (trRootObject, false);
				thunder.localPosition = new Vector3 (30f, 21f, 0);
			}
		}
		prev_weather = weather;

		// Same bump rules as Update, applied here so the change shows at once.
		if (g.gl.UserShip [ship_idx].status == ShipStatus.IN_ANCHORAGE) {
			if (g.gl.UserShip [ship_idx].event_type == EventType.STORM || g.gl.UserShip [ship_idx].event_type == EventType.THUNDER_SHOCK) {
				Vector4 vec = new Vector4 (0, 75f, 0, 100f);
				water_material.SetVector ("_BumpDirection", vec);
			} else {
				water_material.SetVector ("_BumpDirection", original_bump_direction);
			}
		} else {
			water_material.SetVector ("_BumpDirection", original_bump_direction);
		}
		
		water_material.SetColor ("_BaseColor", new Color (14f/255f, 40f/255f, 49f/255f, 1f));
		water_material.SetColor ("_ReflectionColor", new Color (39f/255f, 54f/255f, 79f/255f, 1f));

		if (g.gl.UserShip [ship_idx].status == ShipStatus.IN_ANCHORAGE
			&& g.gl.UserShip [ship_idx].event_type == EventType.THUNDER_SHOCK) {
			Animate (g.gl.UserShip [ship_idx].event_type);
		}

	}

	public void UpdatePosition(){
		Vector3 pos = gm_mgr.GetSelectedShipPosition ();
		Vector3 camera_pos = camera_mgr.GetPosition ();
		// The map wraps horizontally every 267.8 units, so a ship more than half a width (133.9)
		// from the camera is shifted by one width, e.g. ship x 250, camera x 10 gives 250 − 267.8
		// = −17.8.
		if (pos.x - camera_pos.x > 133.9f) {
			pos.x -= 267.8f;
		} else if (pos.x - camera_pos.x < -133.9f) {
			pos.x += 267.8f;
		}

		pos.x += 3f;
		pos.z -= 3f;

		Vector3 view_pos = camera_mgr.MainCamera.WorldToViewportPoint (pos);
		// The viewport range 0..1 becomes an offset from the canvas center, e.g. viewport x 0.75
		// on a 1280-wide canvas gives 320.
		rect_tr.anchoredPosition = new Vector2 ((view_pos.x - 0.5f) * canvas_size.x, (view_pos.y - 0.5f) * canvas_size.y);
	}

	void ChangeLayersRecursively (Transform  tr, int layer){
		tr.gameObject.layer = layer;
		foreach(Transform item in tr){
			ChangeLayersRecursively(item, layer);
		}
	}

	/// <summary>
	/// Ship lengths 0 and 11 bound the ratio (InverseLerp clamps it to 0..1), which places the
	/// repair ship at x 17–40 and final z 0–50; a length halfway gives x 28.5, z 25. With
	/// IsConfirmEvent the ship slides in from z 200 over 8 seconds; otherwise it is placed at once.
	/// </summary>
	void Animate(int animate_type){
		if (animate_type == EventType.THUNDER_SHOCK) {
			tr_repair_ship_model = Instantiate (Resources.Load<Transform> ("Ships/repairship"));
			tr_repair_ship_model.SetParent (trRootObject, false);
			tr_repair_ship_model.localRotation = Quaternion.identity;
			ChangeLayersRecursively (tr_repair_ship_model, LayerMask.NameToLayer("ShipDetail3D"));

			int k = g.gl.ShipInfo [0].length;
			int l = g.gl.ShipInfo [11].length;
			float ratio = Mathf.InverseLerp (k, l, g.gl.ShipInfo [ship_model].length);
			Vector3 vec = new Vector3 (0, -1.6f, 200f);
			vec.x = Mathf.Lerp (17f, 40f, ratio);
			float tow_mark_z = Mathf.Lerp (0, 50f, ratio);
			if (g.gl.IsConfirmEvent) {
				tr_repair_ship_model.localPosition = vec;
				tr_repair_ship_model.DOLocalMoveZ (tow_mark_z, 8f);

			} else {
				vec.z = tow_mark_z;
				tr_repair_ship_model.localPosition = vec;
			}
		}
	}

	/// <summary>
	/// Runs until stopped. Each cycle waits 5–14 seconds (the int Random.Range excludes its max),
	/// moves thunder to x −30..29, plays the particles, and flashes the light to 5 and back over
	/// 0.4 seconds.
	/// </summary>
	IEnumerator PlayThunder(){
		while (true) {
			float interval = Random.Range (5, 15);
			yield return new WaitForSeconds (interval);

			float pos_x = Random.Range (-30, 30);
			thunder.localPosition = new Vector3 (pos_x, 26, 0);

			thunder.GetComponentInChildren<ParticleSystem> ().Play ();
			_light.DOIntensity (5f, 0.2f).SetLoops (2, LoopType.Yoyo);
		}
	}

}
