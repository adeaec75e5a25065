/*
 * Builds the 3D view of the currently selected port from the global game state in g.gl, and
 * updates it as ships are chosen, loaded or cast off. updatePortScene is the full refresh. It
 * tints the port materials and water for the port, resets pointers and effects, then lets
 * updateView show wharf segments by pier level, swap building placeholders, spawn ship models and
 * the contract items, and finally staggers the car animations. Spawned ships live in the four-slot
 * _Ships array, indexed by a wharf slot that every method derives the same way: ship type below 3
 * is used as is, otherwise type minus one. Ships are also found again by the child name
 * "ship_model_{model}" under an object named PortManager, so that naming and the slot array must
 * stay in step. SetEndingMode rebuilds the scene from the user's largest ships with every facility
 * shown, and checkShippingWeightByLongTermContract simulates long-term contract loading to predict
 * a ship's draught.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PortManager : MonoBehaviour {


	/// <summary>
	/// Scene objects toggled by updateWharf and SetEndingMode; _WharfCar is on whenever the car
	/// pier level is above zero, and _WharfTankerEnd only when the tanker pier level is exactly 1.
	/// </summary>
	public GameObject _PortGround;
	public GameObject _WharfCar;
	public GameObject _WharfTankerEnd;
	public GameObject _ShippingArrow;

	/// <summary>
	/// Parent of the six contract slots; updateView and updateContractObject move it next to the
	/// selected ship using the model's contract_offset.
	/// </summary>
	public GameObject _ContractObject;
	public GameObject _CarObject;

	public GameObject _TruckObject;
	public GameObject _OtherShipObject;
	/// <summary>
	/// Wharf segments per pier level. Index 0 of the bulk and container arrays is never toggled
	/// here, so it stays as placed in the scene; indices 1 to level-1 are shown. The End arrays
	/// hold the cap shown at index level-1 when the level is below 4.
	/// </summary>
	public GameObject[] _WharfBulk = new GameObject[4];
	public GameObject[] _WharfContainer = new GameObject[4];
	public GameObject[] _WharfTanker = new GameObject[2];
	public GameObject[] _WharfBulkEnd = new GameObject[3];
	public GameObject[] _WharfContainerEnd = new GameObject[3];

	/// <summary>
	/// One ship model per wharf slot (0 to 3), filled by updateView, updateSelectedShipModel and
	/// SetEndingMode and cleared by CastOffSelectedShip. A slot that is already filled blocks
	/// updateView from spawning another ship there.
	/// </summary>
	[HideInInspector]
	public GameObject[] _Ships = new GameObject[4];
	/// <summary>
	/// Ships of other players, one per slot, spawned only in slots where the port view lists none
	/// of the user's ships; they are placed 100 units to the right of the model's wharf position.
	/// </summary>
	[HideInInspector]
	public GameObject[] _Other_Company_Ships = new GameObject[4];

	public Animator[] _Crane_Anis;
	public Animator[] _Bulk_Crane_Anis;
	/// <summary>
	/// Markers moved onto each spawned ship's wharf position; setShipPositionByWeight and the
	/// contract object placement read their positions as the reference, so they must be moved
	/// before either is used.
	/// </summary>
	public GameObject[] _WharfPosition = new GameObject[4];

    public GameObject _ParticleBranchOpen;

	/// <summary>
	/// Six contract slots; updateContractObject renames each to its index so that the path
	/// "PortManager/ContractObjects/{i}/Item" can find the item model inside it.
	/// </summary>
	public GameObject[] _Contracts = new GameObject[6];

	/// <summary>
	/// Markers over the contract slots, shown by ShowSelectedContractPointer for contracts bound to
	/// the chosen destination port.
	/// </summary>
	public GameObject[] _ContractsPointer = new GameObject[6];

	/// <summary>
	/// The ship last sent off by CastOffSelectedShip; it keeps pointing at the departing model
	/// after its _Ships slot has been cleared.
	/// </summary>
	[HideInInspector]
	public GameObject _CastOffShipObject;

	/// <summary>
	/// Paired arrays of five: for each facility either the built model or its placeholder is shown,
	/// never both. Index 0 is the branch, then workshop, fuel tank, warehouse and trailer, as
	/// updatePortBuildings maps them.
	/// </summary>
	public GameObject[] _PortBuidings = new GameObject[5];

	public GameObject[] _PortNoneBuidings = new GameObject[5];

	/// <summary>
	/// Filled by initData: rows 0 and 1 hold four points spaced 100 units apart on x, row 2 holds
	/// two points, and entries [2,2] and [2,3] keep their default zero vector.
	/// </summary>
	Vector3[,] wharfEndPosition = new Vector3[3,4];
    
    /// <summary>
    /// Looping vehicle animators started at staggered offsets by SetCarAnimation, which reads up to
    /// 6 port cars, 2 per bulk, container and tanker wharf, and 4 on the car wharf, skipping null
    /// entries.
    /// </summary>
    public Animator[] _CarsOnPort;

    public Animator[] _CarsOnBulkWharf;

    public Animator[] _CarsOnContainerWharf;

    public Animator[] _CarsOnTankerWharf;

    public Animator[] _CarsOnCarWharf;

    /// <summary>
    /// Shared materials whose textures and colours setPortTextures replaces for each port; because
    /// they are assets, the change reaches every renderer that uses them.
    /// </summary>
    public Material _MaterialAsphalt;
    public Material _MaterialBuildings;
    public Material _MaterialCranes;
    public Material _MaterialEtcGround;
    public Material _MaterialGrass;
    public Material _MaterialGrassed;
    public Material _MaterialGround;
    public Material _MaterialSoil;
    public Material _MaterialTanks;
    public Material _MaterialTile;
    public Material _MaterialWall;
    public Material _WaterMaterial;

	/// <summary>
	/// Full refresh of the port view. Textures come first, contract pointers, arrow and branch
	/// particle are reset to hidden, then updateView rebuilds wharves, buildings and ships before
	/// the vehicle animations are restarted.
	/// </summary>
	public void updatePortScene()
	{
		setPortTextures ();
		initData ();
		ShowSelectedContractPointer (false);
		_ShippingArrow.SetActive (false);
        _ParticleBranchOpen.SetActive(false);
        updateView ();
        SetCarAnimation ();
	}

    /// <summary>
    /// Writes the fixed wharf end coordinates into wharfEndPosition; each call overwrites the same
    /// ten entries, so repeated calls leave the same values.
    /// </summary>
    private void initData()
    {
		wharfEndPosition [0, 0] = new Vector3 (165.753f, 31.01279f, 787.3267f);
		wharfEndPosition [0, 1] = new Vector3 (265.753f, 31.01279f, 787.3267f);
		wharfEndPosition [0, 2] = new Vector3 (365.753f, 31.01279f, 787.3267f);
		wharfEndPosition [0, 3] = new Vector3 (465.753f, 31.01279f, 787.3267f);
		wharfEndPosition [1, 0] = new Vector3 (165.754f, 27.72686f, 285.8087f);
		wharfEndPosition [1, 1] = new Vector3 (265.754f, 27.72686f, 285.8087f);
		wharfEndPosition [1, 2] = new Vector3 (365.754f, 27.72686f, 285.8087f);
		wharfEndPosition [1, 3] = new Vector3 (465.754f, 27.72686f, 285.8087f);
		wharfEndPosition [2, 0] = new Vector3 (265.754f, 30.50808f, -203.3578f);
		wharfEndPosition [2, 1] = new Vector3 (465.754f, 30.50808f, -203.3578f);
    }

    /// <summary>
    /// Loads eleven port textures named "{base}_{texture_code}" from Resources/PortTextures using
    /// the selected port's texture_type, then derives the water colours from the port's z position.
    /// </summary>
    public void setPortTextures()
    {
        int texture_code = g.gl.PortInfo[g.gl.SelectedPortIdx].texture_type;
        _MaterialAsphalt.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/asphalt-2048_{0}", texture_code));
        _MaterialBuildings.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/buildings_{0}", texture_code));
        _MaterialCranes.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/cranes_{0}", texture_code));
        _MaterialEtcGround.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/etcground_{0}", texture_code));
        _MaterialGrass.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/grass_{0}", texture_code));
        _MaterialGrassed.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/Grassend_{0}", texture_code));
        _MaterialGround.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/ground_{0}", texture_code));
        _MaterialSoil.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/soil-2048_{0}", texture_code));
        _MaterialTanks.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/tanksDiffuseMap_{0}", texture_code));
        _MaterialTile.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/tile4_{0}", texture_code));
        _MaterialWall.mainTexture = Resources.Load<Texture>(string.Format("PortTextures/WALL_{0}", texture_code));

        // Each channel falls linearly with the distance d = |z + 21|, from its value at z = -21
        // down to a floor. For example, z = -21 gives top (36,114,108) and bottom (72,141,131); at
        // d = 30, such as z = 9 or z = -51, every channel reaches its floor exactly (t1 = 36 - 22
        // = 14, b2 = 141 - 87 = 54), so beyond that distance the colours stay constant.
        float z = g.gl.PortInfo[g.gl.SelectedPortIdx].position.z;
        float t1 = 36f - Mathf.Abs(z + 21f) * 0.73333335f;
        float t2 = 114f - Mathf.Abs(z + 21f) * 2.4666667f;
        float t3 = 108f - Mathf.Abs(z + 21f) * 1.9666667f;
        float b1 = 72f - Mathf.Abs(z + 21f) * 1.1f;
        float b2 = 141f - Mathf.Abs(z + 21f) * 2.9f;
        float b3 = 131f - Mathf.Abs(z + 21f) * 1.7333333f;


        // The floors below match the values each channel reaches at d = 30, so these checks only
        // take effect once the distance exceeds 30.
        if (t1 < 14f)
        {
            t1 = 14f;
        }

        if (t2 < 40f)
        {
            t2 = 40f;
        }

        if (t3 < 49f)
        {
            t3 = 49f;
        }

        if (b1 < 39f)
        {
            b1 = 39f;
        }

        if (b2 < 54f)
        {
            b2 = 54f;
        }

        if (b3 < 79f)
        {
            b3 = 79f;
        }

        // Channels are kept in 0 to 255 above and scaled to Unity's 0 to 1 colour range here.
        Color _TopColor = new Color(t1 / 255f, t2 / 255f, t3 / 255f);
        Color _BottomColor = new Color(b1 / 255f, b2 / 255f, b3 / 255f);

        _WaterMaterial.SetColor("_BaseColor", _TopColor);
        _WaterMaterial.SetColor("_ReflectionColor", _BottomColor);
    }

	/// <summary>
	/// Rebuilds what is shown at the port. Extra wharf segments are hidden first and updateWharf
	/// re-enables them by pier level, so the order matters. It then spawns or reuses the selected
	/// ship, spawns the user's other ships docked here, and fills empty slots with other players'
	/// ships.
	/// </summary>
	public void updateView()
	{
		// Segment 0 is skipped, so the first bulk and container segment is never hidden by this
		// reset.
		for (int i = 1; i < 4; i++) {
			_WharfBulk[i].SetActive(false);
			_WharfContainer[i].SetActive(false);
		}
		_WharfTanker [0].SetActive (false);
		_WharfTanker [1].SetActive (false);

        _WharfTankerEnd.gameObject.SetActive (false);

		// Each crane starts at a random point in its animation so the cranes do not move in step;
		// crane 2 is started by updateWharf only when that wharf has a level.
		_Crane_Anis [0].Play ("Ani_Crane_0", -1, Random.Range (0, 120f));
		_Crane_Anis [1].Play ("Ani_Crane_1", -1, Random.Range (0, 120f));

		_Bulk_Crane_Anis [0].Play ("Ani_Bulk_Crane_0", -1, Random.Range (0, 170f));
		_Bulk_Crane_Anis [1].Play ("Ani_Bulk_Crane_1", -1, Random.Range (0, 170f));
        updateWharf ();
		updatePortBuildings ();

		// A negative SelectedShipIdx means no ship is selected, in which case only the contract
		// slots are hidden.
		if (g.gl.SelectedShipIdx >= 0) {
            int selectedShipModel = g.gl.UserShip[g.gl.SelectedShipIdx].model;
            // Reuses a model that is already in the scene under its name; a new one is created
            // only when none exists and the target slot is empty. When the slot holds a different
            // ship, nothing is spawned here; updateSelectedShipModel is the path that replaces a
            // slot's occupant.
            GameObject _SelectedShipObject = GameObject.Find (string.Format ("PortManager/ship_model_{0}", selectedShipModel));
            int ship_type;
            // Types 0, 1 and 2 map to slots 0, 1 and 2, type 3 also maps to slot 2, and type 4
            // maps to slot 3.
            if (g.gl.ShipInfo [g.gl.UserShip [g.gl.SelectedShipIdx].model].type < 3) {
                ship_type = g.gl.ShipInfo[selectedShipModel].type;
            } else {
                ship_type = g.gl.ShipInfo[selectedShipModel].type - 1;
            }
            if(_SelectedShipObject == null)
            {
                if (_Ships [ship_type] == null) {
                    _SelectedShipObject = GameObject.Instantiate (Resources.Load<GameObject> (string.Format ("Ships/Ship_{0}", selectedShipModel)));

                    _SelectedShipObject.transform.SetParent (this.transform);
                    _SelectedShipObject.name = string.Format ("ship_model_{0}", selectedShipModel);

                    _SelectedShipObject.transform.position = g.gl.ShipInfo [selectedShipModel].wharf_pos;

                    // The wharf marker follows the ship so that the draught offset and the
                    // contract object use this ship's wharf position.
                    _WharfPosition [ship_type].transform.position = _SelectedShipObject.transform.position;
                    _SelectedShipObject.transform.eulerAngles = new Vector3 (0, 270f, 0);

                    ShipSurface _ShipSurface = _SelectedShipObject.GetComponent<ShipSurface> ();
                    if (_ShipSurface != null) {
                        _ShipSurface.updateShipModel (selectedShipModel);
                    }
                    // 선박명 설정
                    _SelectedShipObject.SendMessage ("UpdateShipNameTexture", g.gl.UserShip [g.gl.SelectedShipIdx].idx, SendMessageOptions.DontRequireReceiver);

                    // The slot is filled before the animation calls below, which may look the ship
                    // up through the slot.
                    _Ships[ship_type] = _SelectedShipObject;

                    // Slot 0 sinks by its load ratio only when it carries cargo. For example,
                    // loads 600 with dwt 1000 gives 0.6 and a drop of 1.5 units; an empty ship
                    // stays at the wharf height.
                    if (ship_type == 0) {
                        Function.BulkShipHatchAnimation (g.gl.SelectedShipIdx, 2);
                        if (g.gl.UserShip [g.gl.SelectedShipIdx].loads > 0) {
                            float w = (float)g.gl.UserShip [g.gl.SelectedShipIdx].loads / (float)g.gl.UserShip [g.gl.SelectedShipIdx].dwt;
                            setShipPositionByWeight (ship_type, w);
                        }
                    } else if (ship_type == 1) {
                        // Outside regular operation the current loads decide the draught. Under
                        // regular operation the predicted load after long-term contract loading is
                        // used instead, and the position is set even when that prediction is zero,
                        // which gives the lightest 0.5-unit drop.
                        if (g.gl.UserShip [g.gl.SelectedShipIdx].regular_operation == 0) {
                            if (g.gl.UserShip [g.gl.SelectedShipIdx].loads != 0) {
                                float w = (float)g.gl.UserShip [g.gl.SelectedShipIdx].loads / (float)g.gl.UserShip [g.gl.SelectedShipIdx].dwt;
                                setShipPositionByWeight (ship_type, w);
                            }
                            Function.ContainerShipShippingAnimation (g.gl.SelectedShipIdx, 1);
                        } else {
                            int before_loads = checkShippingWeightByLongTermContract ();
                            float w = (float)before_loads / (float)g.gl.UserShip [g.gl.SelectedShipIdx].dwt;
                            setShipPositionByWeight (ship_type, w);
                            Function.ContainerShipShippingAnimation (g.gl.SelectedShipIdx, 1, before_loads);
                        }
                    } else if (ship_type == 3) {
                        // For slot 3 models the hatch animation is switched off if the model has a
                        // hatch child, leaving the hatch in its current pose.
                        Transform _Hatch = _SelectedShipObject.transform.Find(string.Format("Model/ship{0}_hatch", selectedShipModel));
                        if(_Hatch != null)
                        {
                            _Hatch.GetComponent<Animation>().enabled = false;
                        }
                    }
                }
            }
			// Placed beside the selected ship's wharf marker even when an existing model was
			// reused, so the contract items follow the current slot.
			_ContractObject.transform.position = _WharfPosition [ship_type].transform.position + Vector3.left * g.gl.ShipInfo [g.gl.UserShip [g.gl.SelectedShipIdx].model].contract_offset.x + Vector3.up * g.gl.ShipInfo [g.gl.UserShip [g.gl.SelectedShipIdx].model].contract_offset.y;

			updateContractObject (g.gl.SelectedShipIdx, g.gl.UserShip [g.gl.SelectedShipIdx].contract_item);
		} else {
			// No ship selected: all six contract items are hidden but their item models are left
			// in place.
			for (int i = 0; i < 6; i++) {
				_Contracts[i].SetActive (false);
			}
		}
		// 동일 항구에 정박중이거나 출항한 배들은 표시
		for (int i = 0; i < g.gl.User.ship_num; i++) {
			// Ships docked here (port[1] is the selected port) in one of four resting statuses are
			// shown, skipping the selected ship, which was handled above.
			if (g.gl.SelectedShipIdx != i && g.gl.UserShip [i].port [1] == g.gl.SelectedPortIdx) {
				if (g.gl.UserShip [i].status == (int)Global.SHIP_STATUS.ANCHOR || g.gl.UserShip [i].status == (int)Global.SHIP_STATUS.ORDER_DONE || g.gl.UserShip [i].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE || g.gl.UserShip [i].status == (int)Global.SHIP_STATUS.DONE_NAVIGATE) {
                    GameObject _ShipObject = GameObject.Find (string.Format ("PortManager/ship_model_{0}", g.gl.UserShip [i].model));
                    if(_ShipObject == null)
                    {
                        int ship_type;
                        if (g.gl.ShipInfo [g.gl.UserShip [i].model].type < 3) {
                            ship_type = g.gl.ShipInfo[g.gl.UserShip [i].model].type;
                        } else {
                            ship_type = g.gl.ShipInfo[g.gl.UserShip [i].model].type - 1;
                        }
                        // Only the first ship to reach an empty slot is shown; these ships get
                        // their idle animation state but no draught adjustment.
                        if (_Ships [ship_type] == null) {
                            _ShipObject = GameObject.Instantiate (Resources.Load<GameObject> (string.Format ("Ships/Ship_{0}", g.gl.UserShip [i].model)));

                            _ShipObject.transform.SetParent (this.transform);
                            _ShipObject.name = string.Format ("ship_model_{0}", g.gl.UserShip [i].model);
                            _ShipObject.transform.position = g.gl.ShipInfo [g.gl.UserShip [i].model].wharf_pos;

                            _WharfPosition [ship_type].transform.position = _ShipObject.transform.position;
                            _ShipObject.transform.eulerAngles = new Vector3 (0, 270f, 0);

                            ShipSurface _ShipSurface = _ShipObject.GetComponent<ShipSurface> ();
                            if (_ShipSurface != null) {
                                _ShipSurface.updateShipModel (g.gl.UserShip [i].model);
                            }
                            // 선박명 설정
                            _ShipObject.SendMessage ("UpdateShipNameTexture", g.gl.UserShip [i].idx, SendMessageOptions.DontRequireReceiver);

                            if (ship_type == 0) {
                                Function.BulkShipHatchAnimation (i, 2);
                            } else if (ship_type == 1) {
                                Function.ContainerShipShippingAnimation (i, 1);
                            } else if (ship_type == 3) {
                                Transform _Hatch = _ShipObject.transform.Find(string.Format("Model/ship{0}_hatch", g.gl.UserShip[i].model));
                                if(_Hatch != null)
                                {
                                    _Hatch.GetComponent<Animation>().enabled = false;
                                }
                            }
                            _Ships [ship_type] = _ShipObject;
                        }
                    }
				}
			}
		}
        // Other players' ships appear only in slots where the port view lists none of the user's
        // ships and no such ship was spawned before, so repeated refreshes do not duplicate them.
        for (int i = 0; i < 4; i++)
        {
            if (g.port_vc.currentPortShipsIdxList[i].Count == 0 && _Other_Company_Ships[i] == null)
            {
                int ship_model = g.gl.OtherUserShipInPort[i].model;

                // A negative model marks a slot with no other player's ship.
                if (ship_model >= 0)
                {
                    GameObject _ShipObject = GameObject.Instantiate(Resources.Load<GameObject>(string.Format("Ships/Ship_{0}", ship_model)));

                    _ShipObject.transform.SetParent(this.transform);
                    _ShipObject.name = string.Format("other_company_ship_model_{0}", ship_model);
                    // The 100-unit shift to the right keeps these ships apart from the spot a
                    // user's ship of the same model would take.
                    _ShipObject.transform.position = g.gl.ShipInfo[ship_model].wharf_pos + Vector3.right * 100f;
                    _ShipObject.transform.eulerAngles = new Vector3(0, 270f, 0);

                    ShipSurface _ShipSurface = _ShipObject.GetComponent<ShipSurface>();
                    _ShipSurface.updatePierShipModel(i);

                    // The animation set-up here is chosen by slot index i, not by the ship model's
                    // type.
                    if (i == 0)
                    {
                        ShipAnimationByBulk _ShipAnimation = GameObject.Find(string.Format("PortManager/{0}", _ShipObject.name)).GetComponent<ShipAnimationByBulk>();
                        _ShipAnimation.SetAnimation(2);
                    }
                    else if (i == 1)
                    {
                        ShipAnimationByContainer _ShipAnimation = GameObject.Find(string.Format("PortManager/{0}", _ShipObject.name)).GetComponent<ShipAnimationByContainer>();
                        // Each container animation is jumped to its end (normalizedTime 1) and
                        // played once, so the containers appear in their finished pose instead of
                        // animating.
                        for (int j = 0; j < 4; j++)
                        {
                            _ShipAnimation._AnimationStateContainers[j] = _ShipAnimation._AnimationContainers[j][_ShipAnimation._AnimationContainers[j].name];
                            _ShipAnimation._AnimationStateContainers[j].normalizedTime = 1f;
                            _ShipAnimation._AnimationStateContainers[j].speed = 1f;
                            _ShipAnimation._AnimationStateContainers[j].wrapMode = WrapMode.Once;
                            _ShipAnimation._AnimationContainers[j].Play();
                        }
                        // Random.Range with integers excludes the maximum, so 0 to 3 containers
                        // are shown and never all four; for example, 2 shows containers 0 and 1
                        // and hides 2 and 3.
                        int rand_loads = Random.Range(0, 4);
                        for (int j = 0; j < 4; j++)
                        {
                            if (j < rand_loads)
                            {
                                if (!_ShipAnimation._AnimationContainers[j].gameObject.activeSelf)
                                {
                                    _ShipAnimation._AnimationContainers[j].gameObject.SetActive(true);
                                }
                            }
                            else
                            {
                                _ShipAnimation._AnimationContainers[j].gameObject.SetActive(false);
                            }
                        }
                    }
                    else if (i == 3)
                    {
                        Transform _Hatch = _ShipObject.transform.Find(string.Format("Model/ship{0}_hatch", ship_model));
                        if(_Hatch != null)
                        {
                            _Hatch.GetComponent<Animation>().enabled = false;
                        }
                    }

                    // Recording the ship marks the slot as filled for later refreshes.
                    _Other_Company_Ships[i] = _ShipObject;
                }
            }
        }
    }
    
	/// <summary>
	/// Sets the slot's ship below its wharf marker by load ratio in four bands: above 0.75 sinks 2
	/// units, above 0.5 sinks 1.5, above 0.25 sinks 1, and anything else, including zero, sinks
	/// 0.5. The position is computed from the marker, not from the current position, so repeated
	/// calls do not accumulate. The slot must hold a ship.
	/// </summary>
	public void setShipPositionByWeight(int wharf_type, float weight_per)
	{
        if (weight_per > 0.75f)
        {
            _Ships[wharf_type].transform.position = _WharfPosition[wharf_type].transform.position + Vector3.up * -2f;
        }
        else if (weight_per > 0.5f && weight_per <= 0.75f)
        {
            _Ships[wharf_type].transform.position = _WharfPosition[wharf_type].transform.position + Vector3.up * -1.5f;
        }
        else if (weight_per > 0.25f && weight_per <= 0.5f)
        {
            _Ships[wharf_type].transform.position = _WharfPosition[wharf_type].transform.position + Vector3.up * -1f;
        }
        else
        {
            _Ships[wharf_type].transform.position = _WharfPosition[wharf_type].transform.position + Vector3.up * -0.5f;
        }
	}

    /// <summary>
    /// Shows wharf segments and end caps for the selected port's pier levels; it only turns
    /// segments on, relying on updateView to hide the extra ones first.
    /// </summary>
    public void updateWharf()
    {
        int max_level_bulk = g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[0];
        if (max_level_bulk > 0)
        {
            // Level n shows segments 1 to n-1 and the cap at index n-1 when n is below 4. For
            // example, level 2 shows segment 1 and end cap 1, and level 4 shows segments 1 to 3
            // with no cap. At level 0 nothing is touched and crane 2 is not started.
            for (int i = 1; i < max_level_bulk; i++)
            {
                _WharfBulk[i].SetActive(true);
            }

            _Bulk_Crane_Anis[2].Play("Ani_Bulk_Crane_2", -1, Random.Range(0, 170f));
            for(int i = 0; i < 3; i++)
            {
                if(_WharfBulkEnd[i] != null)
                {
                    _WharfBulkEnd[i].SetActive(false);
                }
            }
            // All caps are hidden first so that only the cap matching the current level remains
            // visible.
            if (max_level_bulk < 4)
            {
                if(_WharfBulkEnd[max_level_bulk - 1] != null)
                {
                    _WharfBulkEnd[max_level_bulk - 1].SetActive(true);
                }
            }
        }

        int max_level_container = g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[1];
        if (max_level_container > 0)
        {
            for (int i = 1; i < max_level_container; i++)
            {
                _WharfContainer[i].SetActive(true);
            }

            _Crane_Anis[2].Play("Ani_Crane_2", -1, Random.Range(0, 120f));
            for (int i = 0; i < 3; i++)
            {
                if(_WharfContainerEnd[i] != null)
                {
                    _WharfContainerEnd[i].SetActive(false);
                }
            }
            if (max_level_container < 4)
            {
                if(_WharfContainerEnd[max_level_container - 1] != null)
                {
                    _WharfContainerEnd[max_level_container - 1].SetActive(true);
                }
            }
        }

        // Tanker segments start from index 0, unlike bulk and container, so level n shows segments
        // 0 to n-1 and the single end cap only at level 1.
        int max_level_tanker = g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[2];
        if (max_level_tanker > 0)
        {
            for (int i = 0; i < max_level_tanker; i++)
            {
                _WharfTanker[i].SetActive(true);
            }
            if (max_level_tanker == 1)
            {
                if(_WharfTankerEnd != null)
                {
                    _WharfTankerEnd.SetActive(true);
                }
            }
            else
            {
                if(_WharfTankerEnd != null)
                {
                    _WharfTankerEnd.SetActive(false);
                }
            }
        }

        // The car wharf is a single object that is either shown or hidden by whether its level is
        // above zero.
        int max_level_car = g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[3];
        if (max_level_car > 0)
        {
            _WharfCar.SetActive(true);
        }
        else
        {
            _WharfCar.SetActive(false);
        }
    }

	/// <summary>
	/// Swaps each facility between its built model and its placeholder from the selected port's
	/// UserPort flags; without a branch (branch 0) all five show placeholders whatever the other
	/// flags hold.
	/// </summary>
	public void updatePortBuildings()
	{
		if (g.gl.UserPort [g.gl.SelectedPortIdx].branch == 0) {
			for (int i = 0; i < 5; i++) {
				_PortBuidings [i].SetActive (false);
				_PortNoneBuidings [i].SetActive (true);
			}
		} else {
			_PortBuidings [0].SetActive (true);
			_PortNoneBuidings [0].SetActive (false);
			if (g.gl.UserPort [g.gl.SelectedPortIdx].workshop == 0) {
				_PortBuidings [1].SetActive (false);
				_PortNoneBuidings [1].SetActive (true);
			} else {
				_PortBuidings [1].SetActive (true);
				_PortNoneBuidings [1].SetActive (false);
			}
			if (g.gl.UserPort [g.gl.SelectedPortIdx].fuel_tank == 0) {
				_PortBuidings [2].SetActive (false);
				_PortNoneBuidings [2].SetActive (true);
			} else {
				_PortBuidings [2].SetActive (true);
				_PortNoneBuidings [2].SetActive (false);
			}
			if (g.gl.UserPort [g.gl.SelectedPortIdx].warehouse == 0) {
				_PortBuidings [3].SetActive (false);
				_PortNoneBuidings [3].SetActive (true);
			} else {
				_PortBuidings [3].SetActive (true);
				_PortNoneBuidings [3].SetActive (false);
			}
			if (g.gl.UserPort [g.gl.SelectedPortIdx].trailer == 0) {
				_PortBuidings [4].SetActive (false);
				_PortNoneBuidings [4].SetActive (true);
			} else {
				_PortBuidings [4].SetActive (true);
				_PortNoneBuidings [4].SetActive (false);
			}
		}
	}
    
	/// <summary>
	/// Puts the given model in its wharf slot after the selected ship changes model. A model
	/// already present under its name is reused; otherwise the slot's current occupant is destroyed
	/// and replaced. The draught, cargo animation and name texture are then applied from the
	/// selected ship's data in either case.
	/// </summary>
	public void updateSelectedShipModel(int model)
	{
        int ship_type;
        if (g.gl.ShipInfo[model].type < 3) {
            ship_type = g.gl.ShipInfo[model].type;
        } else {
            ship_type = g.gl.ShipInfo[model].type - 1;
        }

        GameObject _SelectedShipObject = GameObject.Find (string.Format ("PortManager/ship_model_{0}", model));
        if (_SelectedShipObject == null) {
            if(_Ships[ship_type] != null)
            {
                // Destroy takes effect at the end of the frame, but the slot is reassigned right
                // away below, so later code sees only the new model.
                Destroy(_Ships[ship_type]);
            }

            _SelectedShipObject = GameObject.Instantiate (Resources.Load<GameObject> (string.Format ("Ships/Ship_{0}", model)));
            _SelectedShipObject.transform.SetParent (this.transform);
            _SelectedShipObject.name = string.Format ("ship_model_{0}", model);

            _SelectedShipObject.transform.position = g.gl.ShipInfo [model].wharf_pos;

            _WharfPosition [ship_type].transform.position = _SelectedShipObject.transform.position;

            _SelectedShipObject.transform.eulerAngles = new Vector3 (0, 270f, 0);

            ShipSurface _ShipSurface = _SelectedShipObject.GetComponent<ShipSurface> ();
            if (_ShipSurface != null) {
                _ShipSurface.updateShipModel (model);
            }
                
            _Ships[ship_type] = _SelectedShipObject;
            Debug.Log ("change model");
        } else {
            Debug.Log ("Non change model");
        }

        // Same per-slot state as in updateView; it runs even when the model was reused, so a model
        // change and a plain refresh leave the ship in the same state.
        if (ship_type == 0) {
            Function.BulkShipHatchAnimation (g.gl.SelectedShipIdx, 2);
            if (g.gl.UserShip [g.gl.SelectedShipIdx].loads > 0) {
                float w = (float)g.gl.UserShip [g.gl.SelectedShipIdx].loads / (float)g.gl.UserShip [g.gl.SelectedShipIdx].dwt;
                setShipPositionByWeight (ship_type, w);
            }
        } else if (ship_type == 1) {
            if (g.gl.UserShip [g.gl.SelectedShipIdx].regular_operation == 0) {
                if (g.gl.UserShip [g.gl.SelectedShipIdx].loads != 0) {
                    float w = (float)g.gl.UserShip [g.gl.SelectedShipIdx].loads / (float)g.gl.UserShip [g.gl.SelectedShipIdx].dwt;
                    setShipPositionByWeight (ship_type, w);
                }
                Function.ContainerShipShippingAnimation (g.gl.SelectedShipIdx, 1);
            } else {
                int before_loads = checkShippingWeightByLongTermContract ();
                float w = (float)before_loads / (float)g.gl.UserShip [g.gl.SelectedShipIdx].dwt;
                setShipPositionByWeight (ship_type, w);
                Function.ContainerShipShippingAnimation (g.gl.SelectedShipIdx, 1, before_loads);
            }
        } else if (ship_type == 3) {
            Transform _Hatch = _SelectedShipObject.transform.Find(string.Format("Model/ship{0}_hatch", model));
            if(_Hatch != null)
            {
                _Hatch.GetComponent<Animation>().enabled = false;
            }
        }
        // 선박명 설정
        if (g.gl.SelectedShipIdx >= 0) {
            // The name texture is applied through SendMessage, which does nothing if the model has
            // no receiver for it.
            _SelectedShipObject.SendMessage("UpdateShipNameTexture", g.gl.UserShip[g.gl.SelectedShipIdx].idx, SendMessageOptions.DontRequireReceiver);
        }
	}

	/// <summary>
	/// Plays the loading sound and animates the ship in the port view's selected slot from
	/// before_loads to current_loads, then sets the container cargo display to current_loads.
	/// </summary>
	public void longTermContractLoadingAnimation(int before_loads, int current_loads)
	{
		g.gl.PlayEffect (SFX.LOADING);
        // The ship is taken through g.port_vc._PortManager and port_vc.selected_ship_type rather
        // than this instance's own slot calculation.
        Function.ShippingAnimation(g.port_vc._PortManager._Ships[g.port_vc.selected_ship_type].transform, before_loads, current_loads);
		Function.ContainerShipShippingAnimation (g.gl.SelectedShipIdx, 0, current_loads);
	}

	/// <summary>
	/// Repositions the contract holder and rebuilds the six contract items from ship_contracts,
	/// which must have at least six entries; an entry above zero names the item model Item_{value}
	/// and zero or less leaves the slot empty.
	/// </summary>
	public void updateContractObject(int ship_idx, int[] ship_contracts)
	{
        int ship_type;
        if (g.gl.ShipInfo[g.gl.UserShip[ship_idx].model].type < 3)
        {
            ship_type = g.gl.ShipInfo[g.gl.UserShip[ship_idx].model].type;
        }
        else
        {
            ship_type = g.gl.ShipInfo[g.gl.UserShip[ship_idx].model].type - 1;
        }

        // The wharf slot comes from ship_idx, while the offset is read from the currently selected
        // ship's model.
        _ContractObject.transform.position = _WharfPosition[ship_type].transform.position + Vector3.left * g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].contract_offset.x + Vector3.up * g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].contract_offset.y;

        // Each slot is hidden and its previous item removed before a new one is made, so a rebuild
        // does not stack items.
        for (int i = 0; i < 6; i++) {
			_Contracts[i].SetActive (false);
			// Renaming to the index keeps the Find path below matched to the slot.
			_Contracts [i].name = i.ToString ();
			GameObject _ItemObject = GameObject.Find (string.Format ("PortManager/ContractObjects/{0}/Item", i));
			if (_ItemObject != null) {
				Destroy (_ItemObject);
			}
			if (ship_contracts [i] > 0) {
				_Contracts [i].SetActive (true);
				// The new item is named "Item" and set at the slot's local origin so the next
				// rebuild can find and replace it.
				_ItemObject = GameObject.Instantiate (Resources.Load<GameObject> (string.Format ("Model/Item/Item_{0}", ship_contracts [i])));
				_ItemObject.name = "Item";
				_ItemObject.transform.SetParent (_Contracts [i].transform);
				_ItemObject.transform.localPosition = Vector3.zero;
			}
		}
	}

    /// <summary>
    /// Starts the vehicle loops at random points inside separate bands so that vehicles sharing a
    /// route stay apart.
    /// </summary>
    public void SetCarAnimation()
    {
        for(int i = 0; i < 6; i++)
        {
            if(_CarsOnPort[i] != null)
            {
                // Port car i starts in [i × 0.1667, (i+1) × 0.1567]: car 0 in [0, 0.157] and car 1
                // in [0.167, 0.313]. The bands do not overlap, so the six cars are spread around
                // the loop.
                _CarsOnPort[i].Play("Ani_Port_Car_0", -1, Random.Range(i * 0.166666667f, (i + 1) * 0.156666667f));
            }
        }
        for(int i = 0; i < 2; i++)
        {
            if(_CarsOnBulkWharf[i] != null)
            {
                // Two trucks per wharf split the loop into halves: truck 0 starts in [0, 0.49] and
                // truck 1 in [0.5, 0.98].
                _CarsOnBulkWharf[i].Play("Ani_Bulk_Wharf_Truck", -1, Random.Range(i * 0.5f, (i + 1) * 0.49f));
            }
        }

        for (int i = 0; i < 2; i++)
        {
            if (_CarsOnContainerWharf[i] != null)
            {
                _CarsOnContainerWharf[i].Play("Ani_Container_Wharf_Truck", -1, Random.Range(i * 0.5f, (i + 1) * 0.49f));
            }
        }

        for (int i = 0; i < 2; i++)
        {
            if (_CarsOnTankerWharf[i] != null)
            {
                _CarsOnTankerWharf[i].Play("Ani_Tanker_Wharf_Truck", -1, Random.Range(i * 0.5f, (i + 1) * 0.49f));
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (_CarsOnCarWharf[i] != null)
            {
                // Four cars take quarter bands; car 3, for example, starts in [0.75, 0.96].
                _CarsOnCarWharf[i].Play("Ani_Car_Wharf_Car", -1, Random.Range(i * 0.25f, (i + 1) * 0.24f));
            }
        }
    }

	/// <summary>
	/// With show true, marks the contract slots whose destination matches the port chosen in the
	/// cast-off view; with false, hides all six markers. Showing requires a selected ship, and only
	/// its first contract_num contracts are checked.
	/// </summary>
	public void ShowSelectedContractPointer(bool show)
	{
		// All markers are cleared first so that markers from an earlier destination choice do not
		// remain.
		if (show) {
			for(int i = 0; i < 6; i++)
			{
				_ContractsPointer [i].SetActive (false);
			}

			for (int i = 0; i < g.gl.UserShip [g.gl.SelectedShipIdx].contract_num; i++) 
			{
				if(g.gl.UserShip [g.gl.SelectedShipIdx].contract_port_to[i] == g.port_vc._CastOff.selected_to_port_idx)
				{
					_ContractsPointer[i].SetActive (true);
				}
			}

		} else {
			for(int i = 0; i < 6; i++)
			{
				_ContractsPointer [i].SetActive (false);
			}
		}
	}

	/// <summary>
	/// Sends the given ship's slot model away from the wharf: contract items are hidden, the model
	/// slides along local x and emits smoke, and the horn plays even when the slot was empty.
	/// </summary>
	public void CastOffSelectedShip(int ship_idx)
	{
        int ship_type;
        if (g.gl.ShipInfo[g.gl.UserShip[ship_idx].model].type < 3)
        {
            ship_type = g.gl.ShipInfo[g.gl.UserShip[ship_idx].model].type;
        }
        else
        {
            ship_type = g.gl.ShipInfo[g.gl.UserShip[ship_idx].model].type - 1;
        }

        // The reference is kept in _CastOffShipObject because the slot is cleared below while the
        // tween still moves the object.
        _CastOffShipObject = _Ships[ship_type];

		for (int i = 0; i < 6; i++) {
			_Contracts [i].SetActive (false);
		}

        if (_CastOffShipObject != null)
        {
            // Moves to local x = 1200 over 60 seconds; InQuad starts slowly and speeds up, as a
            // ship leaving the berth would.
            _CastOffShipObject.transform.DOLocalMoveX(1200f, 60f, false).SetEase(Ease.InQuad);

            // Clearing the slot lets updateView or updateSelectedShipModel place another ship
            // there.
            _Ships[ship_type] = null;

            ShipSurface _ShipSurface = _CastOffShipObject.GetComponent<ShipSurface>();
            _ShipSurface.PlaySmoke();
        }

		g.gl.PlayEffect (SFX.SHIPHORN);
	}

	/// <summary>
	/// Rebuilds the port for the ending: removes the slot ships, shows the user's largest model of
	/// each category, shows every facility as built, and sets the wharves from the game-wide
	/// maximum levels.
	/// </summary>
	public void SetEndingMode()
	{
		// Holds one model index per slot, with -1 for a category the user does not own.
		int[] _EndingShips = new int[4]{ -1,-1,-1,-1 };
		// Destroy is deferred, so the old objects stay until the end of the frame even though new
		// ones are created below.
		for (int i = 0; i < 4; i++)
        {	// remove all ship obejct
			if (_Ships [i] != null) {
				Destroy (_Ships [i]);
			}
		}
		// 유저가 보유중인 선박 중 가장큰 선박 선출
		for (int i = 0; i < g.gl.User.ship_num; i++)
        {
			// Ships are grouped like the slot mapping: type 0 to slot 0, type 1 to slot 1, types 2
			// and 3 to slot 2, and type 4 to slot 3.
			if (g.gl.ShipInfo[g.gl.UserShip[i].model].type == 0) {
				if (_EndingShips [0] == -1) {
					_EndingShips [0] = g.gl.UserShip[i].model;
				} else {
					// The comparison uses the model's spec dwt from ShipInfo, and the strict
					// less-than keeps the first ship found when two have equal dwt.
					if (g.gl.ShipInfo[_EndingShips [0]].dwt < g.gl.ShipInfo[g.gl.UserShip[i].model].dwt) {
                        _EndingShips[0] = g.gl.UserShip[i].model;
					}
				}
			} else if (g.gl.ShipInfo[g.gl.UserShip[i].model].type == 1) {
				if (_EndingShips [1] == -1) {
					_EndingShips [1] = g.gl.UserShip[i].model;
				} else {
					if (g.gl.ShipInfo[_EndingShips [1]].dwt < g.gl.ShipInfo[g.gl.UserShip[i].model].dwt) {
                        _EndingShips[1] = g.gl.UserShip[i].model;
					}
				}
			} else if (g.gl.ShipInfo[g.gl.UserShip[i].model].type == 2 || g.gl.ShipInfo[g.gl.UserShip[i].model].type == 3) {
				if (_EndingShips [2] == -1) {
					_EndingShips [2] = g.gl.UserShip[i].model;
				} else {
					if (g.gl.ShipInfo[_EndingShips [2]].dwt < g.gl.ShipInfo[g.gl.UserShip[i].model].dwt) {
                        _EndingShips[2] = g.gl.UserShip[i].model;
					}
				}
			} else if (g.gl.ShipInfo[g.gl.UserShip[i].model].type == 4) {
				if (_EndingShips [3] == -1) {
					_EndingShips [3] = g.gl.UserShip[i].model;
				} else {
					if (g.gl.ShipInfo[_EndingShips [3]].dwt < g.gl.ShipInfo[g.gl.UserShip[i].model].dwt) {
                        _EndingShips[3] = g.gl.UserShip[i].model;
					}
				}
			}
		}

		for (int i = 0; i < 4; i++)
        {
			if (_EndingShips [i] != -1) {
				int ship_model = _EndingShips [i];
				GameObject _ShipObject = GameObject.Instantiate (Resources.Load<GameObject> (string.Format("Ships/Ship_{0}",ship_model)));

				_ShipObject.transform.SetParent (this.transform);
				_ShipObject.name = string.Format("ship_model_{0}",ship_model);

				_ShipObject.transform.position = g.gl.ShipInfo[ship_model].wharf_pos;

				// Each ending ship moves its slot's marker, as in the regular spawn paths.
				_WharfPosition [i].transform.position = _ShipObject.transform.position;
				_ShipObject.transform.eulerAngles = new Vector3 (0, 270f, 0);

				ShipSurface _ShipSurface = _ShipObject.GetComponent<ShipSurface> ();
				if (_ShipSurface != null) {
					_ShipSurface.updateShipModel (ship_model);
					// Called with -1 as the ship index, unlike the regular paths, which pass the
					// user ship's idx.
					_ShipSurface.UpdateShipNameTexture (-1);
				}
				// 모델에 포함된 애니메이션 참조
				if (i == 0) {
					string _ObjectPath = string.Format ("ship_model_{0}", ship_model);
					ShipAnimationByBulk _ShipAnimation = GameObject.Find (string.Format ("PortManager/{0}", _ObjectPath)).GetComponent<ShipAnimationByBulk> ();
					if (_ShipAnimation != null) {
						_ShipAnimation.SetAnimation (2);
					}
				} else if (i == 1) {
					string _ObjectPath = string.Format ("ship_model_{0}", ship_model);
					ShipAnimationByContainer _ShipAnimation = GameObject.Find (string.Format ("PortManager/{0}", _ObjectPath)).GetComponent<ShipAnimationByContainer> ();
					// All containers are hidden, so the ending container ship shows no cargo.
					for (int j = 0; j < 4; j++) {
						_ShipAnimation._AnimationContainers[j].gameObject.SetActive (false);
					}
				} else if (i == 3) {
					Transform _Hatch = _ShipObject.transform.Find(string.Format("Model/ship{0}_hatch", ship_model));
					if(_Hatch != null)
					{
						_Hatch.GetComponent<Animation>().enabled = false;
					}
				}
				_Ships [i] = _ShipObject;
			}
		}

        // Facilities are all shown regardless of the selected port's UserPort flags.
        _ContractObject.gameObject.SetActive(false);
        _PortBuidings[0].SetActive(true);
        _PortNoneBuidings[0].SetActive(false);
        _PortBuidings[1].SetActive(true);
        _PortNoneBuidings[1].SetActive(false);
        _PortBuidings[2].SetActive(true);
        _PortNoneBuidings[2].SetActive(false);
        _PortBuidings[3].SetActive(true);
        _PortNoneBuidings[3].SetActive(false);
        _PortBuidings[4].SetActive(true);
        _PortNoneBuidings[4].SetActive(false);

        // Same level rules as updateWharf, but reading g.gl.MaxWharfLevel instead of the selected
        // port's pier levels; segments are only turned on here.
        int max_level_bulk = g.gl.MaxWharfLevel[0];
        if (max_level_bulk > 0)
        {
            for (int i = 1; i < max_level_bulk; i++)
            {
                _WharfBulk[i].SetActive(true);
            }

            _Bulk_Crane_Anis[2].Play("Ani_Bulk_Crane_2", -1, Random.Range(0, 170f));
            for (int i = 0; i < 3; i++)
            {
                if (_WharfBulkEnd[i] != null)
                {
                    _WharfBulkEnd[i].SetActive(false);
                }
            }
            if (max_level_bulk < 4)
            {
                if (_WharfBulkEnd[max_level_bulk - 1] != null)
                {
                    _WharfBulkEnd[max_level_bulk - 1].SetActive(true);
                }
            }
        }

        int max_level_container = g.gl.MaxWharfLevel[1];
        if (max_level_container > 0)
        {
            for (int i = 1; i < max_level_container; i++)
            {
                _WharfContainer[i].SetActive(true);
            }

            _Crane_Anis[2].Play("Ani_Crane_2", -1, Random.Range(0, 120f));
            for (int i = 0; i < 3; i++)
            {
                if (_WharfContainerEnd[i] != null)
                {
                    _WharfContainerEnd[i].SetActive(false);
                }
            }
            if (max_level_container < 4)
            {
                if (_WharfContainerEnd[max_level_container - 1] != null)
                {
                    _WharfContainerEnd[max_level_container - 1].SetActive(true);
                }
            }
        }

        int max_level_tanker = g.gl.MaxWharfLevel[2];
        if (max_level_tanker > 0)
        {
            for (int i = 0; i < max_level_tanker; i++)
            {
                _WharfTanker[i].SetActive(true);
            }
            if (max_level_tanker == 1)
            {
                if (_WharfTankerEnd != null)
                {
                    _WharfTankerEnd.SetActive(true);
                }
            }
            else
            {
                if (_WharfTankerEnd != null)
                {
                    _WharfTankerEnd.SetActive(false);
                }
            }
        }

        // The car wharf is always shown in the ending view.
        _WharfCar.SetActive(true);
    }

	/// <summary>
	/// Predicts the selected ship's load after long-term contract loading at its current port,
	/// without changing any contract data. It finds the next port on the ship's route, then loads
	/// up to four eligible contracts, each time taking the one with the fewest days left, until no
	/// contract fits or the ship is full. The result includes the ship's current loads.
	/// </summary>
	public int checkShippingWeightByLongTermContract()
	{
		// Counts the contracts loaded in the simulation; the loop stops after four.
		int first_loads = 0;
		// port[1] is the current port and port[2] to port[5] are the route stops; the next stop is
		// the entry after the one matching the current port. A negative port[4] or port[5] ends
		// the route, which wraps back to port[2], and a current port matching none of the stops
		// also gives port[2].
		int check_port_from = g.gl.UserShip[g.gl.SelectedShipIdx].port[1];
		int check_port_to = -1;
		if(check_port_from == g.gl.UserShip[g.gl.SelectedShipIdx].port[2])
		{
			check_port_to = g.gl.UserShip[g.gl.SelectedShipIdx].port[3];
		}
		else if(check_port_from == g.gl.UserShip[g.gl.SelectedShipIdx].port[3])
		{
			if (g.gl.UserShip [g.gl.SelectedShipIdx].port [4] >= 0) {
				check_port_to = g.gl.UserShip[g.gl.SelectedShipIdx].port[4];
			}else
				check_port_to = g.gl.UserShip[g.gl.SelectedShipIdx].port[2];
		}
		else if(check_port_from == g.gl.UserShip[g.gl.SelectedShipIdx].port[4])
		{
			if (g.gl.UserShip [g.gl.SelectedShipIdx].port [5] >= 0) {
				check_port_to = g.gl.UserShip[g.gl.SelectedShipIdx].port[5];
			}else
				check_port_to = g.gl.UserShip[g.gl.SelectedShipIdx].port[2];
		}
		else if(check_port_from == g.gl.UserShip[g.gl.SelectedShipIdx].port[5])
		{
			check_port_to = g.gl.UserShip[g.gl.SelectedShipIdx].port[2];
		}else {
			check_port_to = g.gl.UserShip[g.gl.SelectedShipIdx].port[2];
		}
		// The simulation starts from the ship's cargo already on board.
		int check_loads = g.gl.UserShip [g.gl.SelectedShipIdx].loads;
		// Per-contract shipped totals are copied into a scratch array so that simulated loading
		// reduces each contract's remainder without touching g.gl.UserLongContract.
		int[] check_contract_shipment = new int[g.gl.UserLongContractNum];
		for (int i = 0; i < g.gl.UserLongContractNum; i++) {
			check_contract_shipment [i] = g.gl.UserLongContract [i].shipment_weight;
		}

		// Each round picks at most one contract, so at most four are loaded.
		for (int i = 0; i < 4; i++) {
			int _ContractIndex = -1;
			// Starts at int.MaxValue so that any contract with a future end time beats it; equal
			// remaining days keep the earlier contract.
			int _LeftDay = int.MaxValue;
			for (int iJ = 0; iJ < g.gl.UserLongContractNum; iJ++) {
				int remainWeight = g.gl.UserLongContract [iJ].weight_year - check_contract_shipment [iJ];
				bool _CanDoContract = true;

				// Contracts for items that need radiation blocking or refrigeration are dropped
				// unless the selected ship has that upgrade.
				if(Function.IsBlockingRadiationItem(g.gl.UserLongContract [iJ].item) && !g.gl.UserShip[g.gl.SelectedShipIdx].IsBlockingRadiationUpgraded())
				{
					_CanDoContract = false;
				}
				if(Function.IsRefrigerationItem(g.gl.UserLongContract [iJ].item) && !g.gl.UserShip[g.gl.SelectedShipIdx].IsRefrigerationUpgraded())
				{
					_CanDoContract = false;
				}

				// Eligible contracts have status 0 or 1, the same from and to ports as this leg,
				// an item the ship model can carry, weight left for the year, and hold equal to 0.
				if (g.gl.UserLongContract [iJ].status <= 1 && g.gl.UserLongContract [iJ].port_from == check_port_from && g.gl.UserLongContract [iJ].port_to == check_port_to
					&& Function.IsValidShipment (g.gl.UserShip [g.gl.SelectedShipIdx].model, g.gl.UserLongContract [iJ].item) && remainWeight > 0 && g.gl.UserLongContract [iJ].hold == 0 && _CanDoContract) {
					bool exist_contract = false;
					// Skips a contract whose idx matches one of the ship's first i contract_id
					// entries.
					for (int iK = 0; iK < i; iK++) {
						if (g.gl.UserShip [g.gl.SelectedShipIdx].contract_id [iK] == g.gl.UserLongContract [iJ].idx) {
							exist_contract = true;
							break;
						}
					}
					if (!exist_contract) {
						long check_start_time = 0;
						int check_current_period = 0;
						
						// A contract with status 0 counts its first year from contract_time;
						// otherwise the year in progress is current_period years after start_time.
						if (g.gl.UserLongContract [iJ].status == 0) {
							check_start_time = g.gl.UserLongContract [iJ].contract_time;
							check_current_period = 1;
						} else {
							check_start_time = g.gl.UserLongContract [iJ].start_time;
							check_current_period = g.gl.UserLongContract [iJ].current_period;
						}
						
						// A contract whose current period has already ended is not picked.
						long check_end_time = DateFunc.addYearToDate (check_start_time, check_current_period);
						if (g.gl.CurrentTime < check_end_time) {
							int remainDay = (int)DateFunc.getDayInterval (g.gl.CurrentTime, check_end_time);
							if (remainDay < _LeftDay) {
								_LeftDay = remainDay;
								_ContractIndex = iJ;
							}
						}
					} 
				}
			}

			// No eligible contract ends the simulation early.
			if (_ContractIndex >= 0) {
				int _ContractRemainWeight = g.gl.UserLongContract [_ContractIndex].weight_year - check_contract_shipment [_ContractIndex];
				int _TmpShippingWeight = 0;
				// Ships the smaller of the contract's remainder and the ship's free capacity. For
				// example, dwt 1000 with 200 loaded and 1500 left ships 800 and fills the ship;
				// with 300 left it ships 300, reaching 500, and the next round looks again. Each
				// pick either empties the contract's remainder or fills the ship, so the same
				// contract is not picked twice.
				if (_ContractRemainWeight > g.gl.UserShip [g.gl.SelectedShipIdx].dwt - check_loads) {
					_TmpShippingWeight = g.gl.UserShip [g.gl.SelectedShipIdx].dwt - check_loads;
				} else {
					_TmpShippingWeight = _ContractRemainWeight;
				}
				check_loads += _TmpShippingWeight;
				first_loads++;
				check_contract_shipment [_ContractIndex] += _TmpShippingWeight;
				Debug.Log ("Remain : " + _ContractRemainWeight + " / shipment : " + check_loads);
			} else {
				break;
			}

			// A full ship stops further rounds.
			if (check_loads >= g.gl.UserShip [g.gl.SelectedShipIdx].dwt) {
				break;
			}
			if(first_loads >= 4)
			{
				break;
			}
		}
		// Returns the total projected load; callers divide it by dwt for the draught and pass it
		// to the container animation.
		return check_loads;
	}
}
