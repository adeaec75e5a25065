using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Main view of the Port scene, g.port_vc. It lists the player's ships at g.gl.SelectedPortIdx by
/// wharf slot, steps through them (previous / next ship), shows a new ship's arrival, and opens or
/// closes the port panels: the contract list, the departure panel, the sub-building panel and the
/// port's bidding and long-term contract lists.
/// </summary>
public class PortVC : BaseObject
{
    public ShipInfo _ShipInfo;
    public PortManager _PortManager;
    public PortInfo _PortInfo;
    public PortSubBuildingInfo _PortSubBuildingInfo;
    public PortCameraManager _PortCameraManager;
    public CastOffVC _CastOff;
    public ContractListVC _ContractList;

    public GameObject ContractObjects;
    public GameObject leftButtonObjects;
    public GameObject rightButtonObjects;
    public Animator aniButtonWorldMap;

    [HideInInspector]
    public bool show_contract_list = false;
    [HideInInspector]
    public bool show_cast_off = false;
    [HideInInspector]
    public bool show_port_sub_building = false;
    // Set when the camera should wait one second before leaving the contract list view.
    [HideInInspector]
    public bool set_delay_camera_move = false;

    /// <summary>
    /// Wharf slot of the selected ship, and its index in that slot's list.
    /// </summary>
    [HideInInspector]
    public int selected_ship_type = 0;
    [HideInInspector]
    public int selected_ship_idx = 0;
    [HideInInspector]
    public int totalShipNum = 0;

    /// <summary>
    /// UserShip indexes of the ships at this port, one list per wharf slot (4).
    /// </summary>
    [System.NonSerialized]
    public List<int>[] currentPortShipsIdxList;

    private bool ask_new_ship_name = false;

    void Awake()
    {
        g.port_vc = this;

        currentPortShipsIdxList = new List<int>[4];
        for (int i = 0; i < currentPortShipsIdxList.Length; i++)
            currentPortShipsIdxList[i] = new List<int>();

        _ShipInfo.buttonPreviousShip.onClick.AddListener(OnPreviousShip);
        _ShipInfo.buttonNextShip.onClick.AddListener(OnNextShip);
    }

    void Start()
    {
        // GameCompleteVC.Next opens this scene for the ending.
        if (g.gl.ShowEnding)
        {
            g.gl.ShowEnding = false;
            Instantiate(Resources.Load<GameObject>("Subview/Port/EndingVC"));
        }

        updateCurrentPortData();

        _PortManager.updatePortScene();
        _PortInfo.updateView();

        _ContractList.gameObject.SetActive(false);
        _CastOff.gameObject.SetActive(false);
        _PortSubBuildingInfo.gameObject.SetActive(false);

        if (g.gl.SelectedShipIdx >= 0 && g.gl.UserShip[g.gl.SelectedShipIdx].status == (int)Global.SHIP_STATUS.ORDER_DONE)
        {
            showNewShip();
        }
        else if (g.gl.SelectedShipIdx >= 0)
        {
            _ShipInfo.gameObject.SetActive(true);
            _ShipInfo.updateView();
            _PortCameraManager.SetDefaultShipCamera();
        }
        else
        {
            _ShipInfo.gameObject.SetActive(false);
            _PortCameraManager.SetDefaultCameraView(0);
        }
    }

    void Update()
    {
        // In the tutorial the new ship's name is asked at step 32, after the notes on the port.
        if (ask_new_ship_name && (!g.gl.TutorialOn || g.gl.TutorialIdx == 32))
        {
            ask_new_ship_name = false;
            RegisterNicknameVC name_vc = Instantiate(Resources.Load<GameObject>("Subview/Title/RegisterNicknameVC")).GetComponent<RegisterNicknameVC>();
            name_vc.InitView(RegisterNicknameVC.USE_CASE.NICKNAME_MODIFY);
            name_vc.AddRegisterDoneListener(name => _PortCameraManager.FinishSetShipNameAnimation());
        }
    }

    /// <summary>
    /// A new ship's arrival (status ORDER_DONE, from WorldMapVC's deployment or its notice): the
    /// camera shows the ship with the panels hidden and asks its name; once named, the new-ship
    /// animation plays and its end gives the panels back.
    /// </summary>
    private void showNewShip()
    {
        leftButtonObjects.SetActive(false);
        rightButtonObjects.SetActive(false);
        _ShipInfo.gameObject.SetActive(false);
        _PortInfo.gameObject.SetActive(false);
        _PortCameraManager.NewShipCameraView();
        ask_new_ship_name = true;

        if (g.gl.TutorialOn && g.gl.TutorialIdx == 26)
            g.tutorial_mgr.updateNextTutorial();
    }

    void OnDestroy()
    {
        if (g.port_vc == this)
            g.port_vc = null;
    }

    /// <summary>
    /// Rebuilds the per-slot ship lists with the same test PortManager uses for ships shown at the
    /// port: the ship's current port is this one and its status is 0, -1, 2 or 3.
    /// </summary>
    public void updateCurrentPortData()
    {
        totalShipNum = 0;
        for (int i = 0; i < currentPortShipsIdxList.Length; i++)
            currentPortShipsIdxList[i].Clear();

        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].port[1] == g.gl.SelectedPortIdx)
            {
                if (g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ANCHOR || g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ORDER_DONE || g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE || g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.DONE_NAVIGATE)
                {
                    // Types 0-2 keep their slot, type 3 shares slot 2 and type 4 uses slot 3.
                    int ship_type = g.gl.ShipInfo[g.gl.UserShip[i].model].type;
                    if (ship_type >= 3)
                        ship_type--;

                    if (i == g.gl.SelectedShipIdx)
                    {
                        selected_ship_type = ship_type;
                        selected_ship_idx = currentPortShipsIdxList[ship_type].Count;
                    }
                    currentPortShipsIdxList[ship_type].Add(i);
                    totalShipNum++;
                }
            }
        }
    }

    /// <summary>
    /// Opens the contract list; ShipInfo's shipping button calls it with 0.
    /// </summary>
    public void OnItems(int list_type)
    {
        show_contract_list = true;
        _ContractList.gameObject.SetActive(true);
        _PortCameraManager.SetContractListMode(true);
    }

    public void OnCloseContractList()
    {
        show_contract_list = false;
        _ContractList.gameObject.SetActive(false);
        _PortCameraManager.SetContractListMode(false);
    }

    /// <summary>
    /// The departure panel opens with no destination chosen, that is this port.
    /// </summary>
    public void showCastOff(bool show)
    {
        show_cast_off = show;
        _CastOff.gameObject.SetActive(show);
        if (show)
        {
            // No cargo box is chosen yet, so the first tap on any box chooses its port.
            _PortCameraManager.pre_contract_idx = -1;
            _CastOff.updateView(g.gl.SelectedPortIdx);
        }
        else
            _PortManager.ShowSelectedContractPointer(false);
    }

    public void OnPreviousShip()
    {
        changeSelectedShip(-1);
    }

    public void OnNextShip()
    {
        changeSelectedShip(1);
    }

    /// <summary>
    /// Selects the ship step places away, in the order ShipInfo counts "(n/m)" in, going round at
    /// either end; an open contract list or departure panel closes first.
    /// </summary>
    private void changeSelectedShip(int step)
    {
        List<int> ships = new List<int>();
        for (int i = 0; i < currentPortShipsIdxList.Length; i++)
            ships.AddRange(currentPortShipsIdxList[i]);
        if (ships.Count < 2 || g.gl.SelectedShipIdx < 0)
            return;

        closeShipPanels();

        g.gl.SelectedShipIdx = ships[(ships.IndexOf(g.gl.SelectedShipIdx) + step + ships.Count) % ships.Count];
        updateCurrentPortData();
        _PortManager.updateSelectedShipModel(g.gl.UserShip[g.gl.SelectedShipIdx].model);
        _PortManager.updateContractObject(g.gl.SelectedShipIdx, g.gl.UserShip[g.gl.SelectedShipIdx].contract_item);
        _ShipInfo.updateView();
        _PortCameraManager.SetDefaultShipCamera();
    }

    /// <summary>
    /// The long-term contracts on offer at this port, for bidding. The list gives the port and
    /// ship panels back when it closes.
    /// </summary>
    public void OnBiddingList()
    {
        if (g.gl.User.license < (int)Global.LICENSE.OPERATIONS_OFFICE)
        {
            ShowMessageBox(1, (int)Global.MESSAGE.LACK_LICENSE_LEVEL, null);
            return;
        }
        g.gl.BiddingListByPort = true;
        hidePanelsForList();
        Instantiate(Resources.Load<GameObject>("Subview/Port/BiddingListVC"));
    }

    /// <summary>
    /// The player's long-term contracts, all of them or those of this port.
    /// </summary>
    public void OnLongTermContractList()
    {
        if (g.gl.User.license < (int)Global.LICENSE.OPERATIONS_OFFICE)
        {
            ShowMessageBox(1, (int)Global.MESSAGE.LACK_LICENSE_LEVEL, null);
            return;
        }
        g.gl.LongTermContractListByPort = true;
        hidePanelsForList();
        Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractListVC"));
    }

    private void hidePanelsForList()
    {
        closeShipPanels();
        _PortInfo.gameObject.SetActive(false);
        _ShipInfo.gameObject.SetActive(false);
    }

    // Closes the contract list and the departure panel, as a tap on the open water does.
    private void closeShipPanels()
    {
        if (show_contract_list)
        {
            g.gl.IsChangedContractList = false;
            OnCloseContractList();
        }
        if (show_cast_off)
        {
            showCastOff(false);
            _ShipInfo.SetButtonAnimation(true);
        }
    }

    public void OnWorldMap()
    {
        g.game_mgr.LoadGameMainScene(0);
    }

    /// <summary>
    /// Switches between the ship view and the sub-building view of the port.
    /// </summary>
    public void OnPortSubBuilding()
    {
        show_port_sub_building = !show_port_sub_building;
        _PortSubBuildingInfo.gameObject.SetActive(show_port_sub_building);

        if (show_port_sub_building)
        {
            _PortSubBuildingInfo.updateView();
            _ShipInfo.gameObject.SetActive(false);
            _PortCameraManager.PortSubBuildingCameraView();
        }
        else
        {
            if (g.gl.SelectedShipIdx != -1)
                _ShipInfo.gameObject.SetActive(true);
            _PortCameraManager.SetDefaultCameraView(1);
        }
    }
}
