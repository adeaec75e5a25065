/*
 * Builds the world-map scene and keeps it in step with the game state in g.gl: port dots,
 * headquarter/branch and strike markers, storm icons, the player's ship objects and a set of
 * randomly generated grey ships. Awake runs InitShip, InitMap and InitSpaceUserShip in that order,
 * and the order matters because InitMap's storm icons read positions from the ship objects. Most
 * map markers are instantiated twice, one under worldMaps[1] and a clone under worldMaps[2] when x
 * is negative or worldMaps[0] otherwise. Port and ship taps arrive through camera_mgr listeners
 * and are mirrored into g.gl.SelectedPortIdx and SelectedShipIdx. The prev_selected_* fields let a
 * repeat tap be told apart from a new selection.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Vectrosity;

public class GameMainManager : NetworkObject
{
    /// <summary>
    /// Model number checked against UserShip.model. Ships of this model are placed from OilField
    /// rather than a port, get no anchor particle, and open their own view when selected.
    /// </summary>
    const int DRILL_SHIP_MODEL = 21;

    public GameMainVC game_main_vc;
    public CameraManager camera_mgr;

    public Transform prefabShip;
    public Transform trShipParent;
    public Transform prefabShipSelectionParticle;
    public Transform prefabShipAnchorParticle;
    public Transform prefabPortDot;
    public Transform prefabHeadquarterDot;
    public Transform prefabBranchDot;
    public Transform prefabStrikePortDot;
    public Transform prefabTextPointer;
    /// <summary>
    /// Only indices 0, 1 and 2 are used. Primary markers go under [1], and their clones go under
    /// [2] or [0] depending on the sign of x.
    /// </summary>
    public Transform[] worldMaps;
    public Transform trTextCanvas;
    public Transform prefabPortSelectionParticle;
    public Transform prefabStorm;

    /// <summary>
    /// Index i always refers to g.gl.UserShip[i]. For that reason ships in an inactive state are
    /// hidden rather than left out, and RemoveShipObject renames the ships after a removed one.
    /// </summary>
    List<Ship> ships;
    /// <summary>
    /// Three particles, one for each of the first three children of the selected ship.
    /// </summary>
    Transform[] tr_ship_selection_particle;
    /// <summary>
    /// Grey background ships, indexed the same way as g.gl.SpaceUserShip.
    /// </summary>
    List<Ship> other_ships;
    /// <summary>
    /// Holds only the primary dot of each port. A null slot means that port has no dot yet. The
    /// clone dots are not stored.
    /// </summary>
    Transform[] tr_port_dots;
    TextPointer[] text_pointers;
    Transform[] tr_port_selection_particle;
    /// <summary>
    /// Holds both the primary and the clone dot for each branch port. The list is emptied and
    /// rebuilt on every UpdateBranchDots call.
    /// </summary>
    List<Transform> tr_branch_dots;
    List<Transform> tr_strike_port_dots;
    //select
    private int prev_selected_ship = -1;
    /// <summary>
    /// -1 means no port is selected.
    /// </summary>
    private int prev_selected_port = -1;
    /// <summary>
    /// One entry per storm icon, and each clone position of the ship gets its own icon.
    /// </summary>
    List<Storm> storm_list;

    /// <summary>
    /// Pairs a storm icon with the g.gl.CurrentTime value at which UpdateStormIcon destroys it.
    /// </summary>
    public class Storm
    {
        public Transform tr;
        public long end_time;
    }

    /*Map*/
    void InitMap()
    {
        // The array is sized once to Global.PortNum, so UpdatePortDots can fill slots in later
        // calls.
        tr_port_dots = new Transform[Global.PortNum];
        tr_branch_dots = new List<Transform>();
        tr_strike_port_dots = new List<Transform>();
        storm_list = new List<Storm>();
        // Without g.gl, only empty containers are created. The touch listeners below are still
        // registered.
        if (g.gl != null) {
            UpdatePortDots();
            UpdateBranchDots();
            UpdateStrikePortDot();
            InitPortParticles();
            InitStormIcon();
        }
        camera_mgr.AddTouchPortListener(SelectPort);
        camera_mgr.AddTouchNothingListener(DeselectPort);
    }

    void InitPortParticles()
    {
        // Two particles are used: one at the selected port and a second copy offset 267.8 units
        // along x.
        tr_port_selection_particle = new Transform[2];
        for (int i = 0; i < 2; i++) {
            tr_port_selection_particle[i] = Instantiate(prefabPortSelectionParticle);
            tr_port_selection_particle[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Creates dots only for ports where exist == 1 and the slot is still null. Repeated calls
    /// therefore add dots for newly available ports only, and never remove any.
    /// </summary>
    public void UpdatePortDots()
    {
        for (int i = 0; i < Global.PortNum; i++) {
            if (g.gl.PortInfo[i].exist == 1 && tr_port_dots[i] == null) {
                Vector3 vPos = new Vector3(g.gl.PortInfo[i].position.x, 4f, g.gl.PortInfo[i].position.z);

                tr_port_dots[i] = Instantiate(prefabPortDot);
                tr_port_dots[i].name = i.ToString();
                tr_port_dots[i].position = vPos;
                tr_port_dots[i].SetParent(worldMaps[1], false);

                Transform trClonePortDot = Instantiate(prefabPortDot);
                trClonePortDot.name = i.ToString();
                trClonePortDot.position = vPos;
                if (vPos.x < 0f)
                    trClonePortDot.SetParent(worldMaps[2], false);
                else
                    trClonePortDot.SetParent(worldMaps[0], false);
            }
        }
    }
    /// <summary>
    /// After selecting the port, centres the camera on it at ground height (y = 0).
    /// </summary>
    public void SelectPortOnBranchList(int port_idx)
    {
        SelectPort(port_idx);

        Vector3 pos = new Vector3(g.gl.PortInfo[port_idx].position.x, 0, g.gl.PortInfo[port_idx].position.z);
        camera_mgr.FocusEntity(pos);
    }
    /// <summary>
    /// The sound plays on every tap. The particle restarts only when a different port is chosen.
    /// prev_selected_port is updated last so the comparison sees the old value.
    /// </summary>
    public void SelectPort(int port_idx)
    {
        g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);
        g.gl.SelectedPortIdx = port_idx;
        if (g.gl.SelectedPortIdx != prev_selected_port)
        {
            ShowPortSelectionEffect(true);
        }
        DeselectShip();
        game_main_vc.ShowPortSimpleInfo(true);

        prev_selected_port = g.gl.SelectedPortIdx;
    }
    /// <summary>
    /// Clears both the local and the global selection, so a later tap on the same port counts as
    /// new.
    /// </summary>
    public void DeselectPort()
    {
        prev_selected_port = -1;
        g.gl.SelectedPortIdx = -1;
        ShowPortSelectionEffect(false);
        game_main_vc.ShowPortSimpleInfo(false);
    }

    /// <summary>
    /// When show is true, g.gl.SelectedPortIdx must be a valid port index.
    /// </summary>
    void ShowPortSelectionEffect(bool show)
    {
        if (show)
        {
            for (int i = 0; i < 2; i++)
            {
                // Switching the particle off and then on restarts it from the beginning.
                tr_port_selection_particle[i].gameObject.SetActive(false);
                tr_port_selection_particle[i].gameObject.SetActive(true);
            }
            
            tr_port_selection_particle[0].position = new Vector3(g.gl.PortInfo[g.gl.SelectedPortIdx].position.x, 5, g.gl.PortInfo[g.gl.SelectedPortIdx].position.z);
            // The copy goes to the other side. For example, a port at x = -100 puts the copy at
            // 167.8, and one at x = 50 puts it at -217.8.
            if (tr_port_selection_particle[0].position.x < 0f)
                tr_port_selection_particle[1].position = tr_port_selection_particle[0].position + new Vector3(267.8f, 0, 0);
            else
                tr_port_selection_particle[1].position = tr_port_selection_particle[0].position - new Vector3(267.8f, 0, 0);
        } else {
            for (int i = 0; i < 2; i++)
            {
                tr_port_selection_particle[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Destroys every previous marker first, walking backwards, then rebuilds the list from
    /// g.gl.UserPort.
    /// </summary>
    void UpdateBranchDots()
    {
        for (int i = tr_branch_dots.Count - 1; i >= 0; i--)
        {
            Destroy(tr_branch_dots[i].gameObject);
        }
        tr_branch_dots.Clear();

        for (int i = 0; i < Global.PortNum; i++)
        {
            if (g.gl.UserPort[i].branch > 0)
            {
                Vector3 vPos = new Vector3(g.gl.PortInfo[i].position.x, 4f, g.gl.PortInfo[i].position.z);
                Transform prefabDot;
                // A branch value of 1 uses the headquarter prefab, and any larger value uses the
                // branch prefab.
                if (g.gl.UserPort[i].branch == 1)
                    prefabDot = prefabHeadquarterDot;
                else
                    prefabDot = prefabBranchDot;

                Transform trNewDot = Instantiate(prefabDot);
                // The prefab's own localPosition is added as an offset to the port position.
                trNewDot.position = vPos + prefabDot.localPosition;
                trNewDot.SetParent(worldMaps[1], false);
                tr_branch_dots.Add(trNewDot);

                Transform trClonePortDot = Instantiate(prefabDot);
                trClonePortDot.position = vPos + prefabDot.localPosition;
                tr_branch_dots.Add(trClonePortDot);
                if (vPos.x < 0f)
                    trClonePortDot.SetParent(worldMaps[2], false);
                else
                    trClonePortDot.SetParent(worldMaps[0], false);
            }
        }
    }
    /// <summary>
    /// Rebuilds strike markers from the news list on each call, after destroying the old ones.
    /// </summary>
    public void UpdateStrikePortDot()
    {
        for (int i = tr_strike_port_dots.Count - 1; i >= 0; i--)
        {
            Destroy(tr_strike_port_dots[i].gameObject);
        }
        tr_strike_port_dots.Clear();

        for (int i = 0; i < g.gl.News.Count; i++)
        {
            // A STRIKE_START item counts only while the current short time divided by 100 is at
            // least its date and below arg[1].
            if (g.gl.News[i].msg_index == (int)MSGTYPE.STRIKE_START && g.gl.GetShortCurrentTime() / 100 >= g.gl.News[i].date && g.gl.GetShortCurrentTime() / 100 < g.gl.News[i].arg[1])
            {
                // arg[0] holds the index of the striking port.
                long idx = g.gl.News[i].arg[0];
                // y = 4.1 places the strike marker slightly above the port dots, which sit at y =
                // 4.
                Vector3 vPos = new Vector3(g.gl.PortInfo[idx].position.x, 4.1f, g.gl.PortInfo[idx].position.z);

                Transform trNewDot = Instantiate(prefabStrikePortDot);
                trNewDot.position = vPos + prefabStrikePortDot.localPosition;
                trNewDot.SetParent(worldMaps[1], false);
                tr_strike_port_dots.Add(trNewDot);

                Transform trClonePortDot = Instantiate(prefabStrikePortDot);
                trClonePortDot.position = vPos + prefabStrikePortDot.localPosition;
                tr_strike_port_dots.Add(trClonePortDot);
                if (vPos.x < 0f)
                    trClonePortDot.SetParent(worldMaps[2], false);
                else
                    trClonePortDot.SetParent(worldMaps[0], false);
            }
        }
    }
    /// <summary>
    /// Requires ships to be built already, which Awake ensures by calling InitShip before InitMap.
    /// </summary>
    void InitStormIcon()
    {
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            bool make_icon = false;
            // A STORM event gets an icon only while the ship is at sea in an event state.
            if (g.gl.UserShip[i].event_type == (int)EVENTTYPE.STORM)
            {
                if (g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.EVENT_DELAY_AT_SEA || g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.EVENT_AT_SEA)
                {
                    make_icon = true;
                }
            }
            // A DELAY_STORM event gets an icon whatever the ship's status.
            if (g.gl.UserShip[i].event_type == (int)EVENTTYPE.DELAY_STORM)
            {
                make_icon = true;
            }
            if (make_icon)
            {
                MakeStormIcon(i);
            }
        }
    }
    /// <summary>
    /// Creates one icon per clone position returned by Ship.GetClonePosition. These icons are not
    /// parented to any world map.
    /// </summary>
    public void MakeStormIcon(int ship_idx)
    {
        List<Vector3> clone_pos = ships[ship_idx].GetClonePosition();
        for (int i = 0; i < clone_pos.Count; i++)
        {
            Transform trIconClone = Instantiate(prefabStorm);


            Storm new_storm = new Storm();
            new_storm.tr = trIconClone;
            // For EVENT_DELAY_AT_SEA, the icon lives for event_period seconds after event_time.
            // Otherwise it lives until event_time.
            if (g.gl.UserShip[ship_idx].status == (int)USER_SHIP_STATUS.EVENT_DELAY_AT_SEA)
                new_storm.end_time = DateFunc.addSecToDate(g.gl.UserShip[ship_idx].event_time, g.gl.UserShip[ship_idx].event_period);
            else
                new_storm.end_time = g.gl.UserShip[ship_idx].event_time;
            
            storm_list.Add(new_storm);


            Vector3 vIconPos;
            if (g.gl.UserShip[ship_idx].event_type == (int)EVENTTYPE.DELAY_STORM)
            {
                Vector3 vDelayPos = clone_pos[i];
                // Shifts the icon back along the ship's heading. The factor 100 converts the day
                // interval into the same units as event_period. For example, event_period 50 with
                // 0.2 days since event_time gives 50 - 20 = 30, so the shift is 30 * MoveSpeed *
                // 0.08.
                float fDelayTime = g.gl.UserShip[ship_idx].event_period - DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[ship_idx].event_time) * 100f;
                vDelayPos -= fDelayTime * ships[ship_idx].MoveSpeed * 0.08f * ships[ship_idx].GetCloneDirection();
                // The icon is placed 2 units ahead of the point along the heading and raised 4.1
                // on y.
                vIconPos = vDelayPos + ships[ship_idx].GetCloneDirection()*2f + new Vector3(0, 4.1f, 0);
            }
            else
                vIconPos = clone_pos[i] + ships[ship_idx].GetCloneDirection() * 2f + new Vector3(0, 4.1f, 0);
            trIconClone.position = vIconPos;
        }
    }
    public void UpdateStormIcon()
    {
        // The loop walks backwards so that RemoveAt does not skip the next entry.
        for (int i = storm_list.Count - 1; i >= 0; i--)
        {
            if (storm_list[i].end_time <= g.gl.CurrentTime)
            {
                Destroy(storm_list[i].tr.gameObject);
                storm_list.RemoveAt(i);
            }
        }
    }


    /*Ship*/
    void InitShip()
    {
        // The list exists even without g.gl, so the later per-ship methods only need g.gl to be
        // set.
        ships = new List<Ship>();
        if (g.gl != null)
        {
            // The objects are created first, because the particle, anchor and wake steps index
            // into ships.
            InitShipObjects();
            InitDrawRoute();
            InitShipParticles();
            SetShipAnchorEffect();
            UpdateShipWakeEffect();
        }
        camera_mgr.AddTouchShipListener(SelectShipOnMap);
        camera_mgr.AddTouchNothingListener(DeselectShip);
    }

    void InitShipObjects()
    {
        // Creates the objects in UserShip order, so ships[i] matches UserShip[i].
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            CreateShipObject(i);
            bool navigating = false;
            if (g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.ON_ROUTE
                || g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.EVENT_AT_SEA
                || g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.EVENT_DELAY_AT_SEA
                ) {
                // A ship counts as navigating only if it is in an at-sea state and its arrival
                // time is still in the future. Otherwise it is treated as docked.
                if (g.gl.UserShip[i].arrival_time > g.gl.CurrentTime)
                {
                    SetShipNavigation(i);
                    navigating = true;
                }
            }
            if (!navigating)
            {
                // Lost or sunk ships, and ships not yet deployed, keep their object, but it is
                // hidden, so indices in ships still match UserShip.
                if (g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.LOST
                    || g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.EVENT_SUNK_ON_SEA
                    || g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.EVENT_SANK_BY_HIJACKING
                    || g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.ORDERING
                    || g.gl.UserShip[i].status == (int)Global.SHIP_STATUS.USED_SHIP) {
                    ships[i].gameObject.SetActive(false);
                } else {
                    if (g.gl.UserShip[i].model == DRILL_SHIP_MODEL) {
                        UpdateDrillShipPosition(i);
                    }
                    else
                        ships[i].SetPosition(g.gl.PortInfo[g.gl.UserShip[i].port[1]].position);
                }
            }
            // Runs for every ship, hidden ones included, so the event icon state is always set.
            SetShipStatus(i);
        }
    }

    void InitDrawRoute()
    {
        // Vectrosity draws its 3D lines with the main camera.
        VectorLine.SetCamera3D(Camera.main);
    }

    void InitShipParticles()
    {
        tr_ship_selection_particle = new Transform[3];
        for(int i = 0;i<3;i++)
        {
            tr_ship_selection_particle[i] = Instantiate(prefabShipSelectionParticle);
            tr_ship_selection_particle[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Restores a ship mid-voyage. The ship's progress is worked out from the time left until
    /// arrival.
    /// </summary>
    public void SetShipNavigation(int ship_idx)
    {
        // Speed per day is the base speed times the speed-level multiplier times 24.
        float fSpeed = g.gl.UserShip[ship_idx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[ship_idx].speed] * 24f;
        float passage_day = DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[ship_idx].arrival_time);
        if (g.gl.UserShip[ship_idx].status == (int)USER_SHIP_STATUS.EVENT_AT_SEA
            && g.gl.CurrentTime < g.gl.UserShip[ship_idx].event_time) {
            // While an at-sea event is still pending, the time until event_time is taken off the
            // remaining passage.
            passage_day -= DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[ship_idx].event_time);
        }
        if (passage_day < 0) passage_day = 0;
        // This is the fraction of the route already covered. For example, speed 10 with multiplier
        // 1 gives 240 per day; with 2 days left on a 1200 route, the value is 1 - 480/1200 = 0.6.
        float departure_per=1f-fSpeed*passage_day/g.gl.RouteDistance[g.gl.UserShip[ship_idx].port[0], g.gl.UserShip[ship_idx].port[1]];

        int anchor1 = -1, anchor2 = -1;
        // For a regular route whose origin port[0] is one of the loop ports port[2..5], this picks
        // the ports that follow the destination port[1] in the loop. The loop runs port[2] →
        // port[3] → port[4] → port[5] (when port[5] >= 0) and wraps back to port[2]. With port[5]
        // set, the next two ports are taken; without it, only the next one. A value of -1 means no
        // anchor.
        if (g.gl.UserShip[ship_idx].regular_operation == 1
            && g.gl.UserShip[ship_idx].port[4] >= 0
            && (g.gl.UserShip[ship_idx].port[0] == g.gl.UserShip[ship_idx].port[2] || g.gl.UserShip[ship_idx].port[0] == g.gl.UserShip[ship_idx].port[3]
                || g.gl.UserShip[ship_idx].port[0] == g.gl.UserShip[ship_idx].port[4] || g.gl.UserShip[ship_idx].port[0] == g.gl.UserShip[ship_idx].port[5]))
        {
            if (g.gl.UserShip[ship_idx].port[1] == g.gl.UserShip[ship_idx].port[2])
            {
                anchor1 = g.gl.UserShip[ship_idx].port[3];
                if (g.gl.UserShip[ship_idx].port[5] >= 0)
                    anchor2 = g.gl.UserShip[ship_idx].port[4];
            }
            else if (g.gl.UserShip[ship_idx].port[1] == g.gl.UserShip[ship_idx].port[3])
            {
                anchor1 = g.gl.UserShip[ship_idx].port[4];
                if (g.gl.UserShip[ship_idx].port[5] >= 0)
                    anchor2 = g.gl.UserShip[ship_idx].port[5];
            }
            else if (g.gl.UserShip[ship_idx].port[1] == g.gl.UserShip[ship_idx].port[4])
            {
                if (g.gl.UserShip[ship_idx].port[5] >= 0)
                {
                    anchor1 = g.gl.UserShip[ship_idx].port[5];
                    anchor2 = g.gl.UserShip[ship_idx].port[2];
                } else
                    anchor1 = g.gl.UserShip[ship_idx].port[2];
            }
            else
            {
                anchor1 = g.gl.UserShip[ship_idx].port[2];
                anchor2 = g.gl.UserShip[ship_idx].port[3];
            }
        }
        ships[ship_idx].Navigate(g.gl.UserShip[ship_idx].port[0], g.gl.UserShip[ship_idx].port[1], fSpeed, departure_per, anchor1, anchor2);
    }

    public void SelectShipOnMap(int ship_idx)
    {
        // A second tap on the already-selected ship opens its UI. A tap on a new ship selects it,
        // shows the UI at once and highlights it in the list.
        if (ship_idx == prev_selected_ship) {
            ShowShipSelectionUI(true, ship_idx);
        } else {
            SelectShip(ship_idx, true);
            game_main_vc.HightShipUnitOnShipList(ship_idx);
        }
    }

    public void SelectShipOnShipList(int ship_idx)
    {
        // From the list, a new ship is selected without opening its UI, and the camera switches to
        // following it.
        if (ship_idx == prev_selected_ship)
            ShowShipSelectionUI(true, ship_idx);
        else {
            SelectShip(ship_idx);
            camera_mgr.SetFollowShipMode(true);
        }
    }

    public void ForceToSelectShip(int ship_idx)
    {
        // Resetting prev_selected_ship to -1 makes SelectShip treat the ship as new, even if it
        // was already selected.
        if (prev_selected_ship != -1)
            ships[prev_selected_ship].Select(false);

        prev_selected_ship = -1;
        SelectShip(ship_idx);
        camera_mgr.SetFollowShipMode(true);
        game_main_vc.HightShipUnitOnShipList(ship_idx);
    }
    /// <summary>
    /// Sets the global index before comparing it, so prev_selected_ship is what shows whether the
    /// ship changed.
    /// </summary>
    public void SelectShip(int ship_idx, bool instant_show = false) {
        g.gl.SelectedShipIdx = ship_idx;
        if (g.gl.SelectedShipIdx != prev_selected_ship)
        {
            if (prev_selected_ship != -1)
                ships[prev_selected_ship].Select(false);
            // DeselectPort also clears SelectedPortIdx and hides the port info, so ship and port
            // selection never stay open together.
            DeselectPort();
            if (instant_show)
                ShowShipSelectionUI(true, ship_idx);
            else
                ShowShipSelectionUI(false);
        }
        prev_selected_ship = g.gl.SelectedShipIdx;
    }
    /// <summary>
    /// Does nothing when no ship is selected.
    /// </summary>
    public void DeselectShip() {
        if (g.gl.SelectedShipIdx != -1)
        {
            ShowShipSelectionUI(false);
            g.gl.SelectedShipIdx = -1;
            prev_selected_ship = -1;
            camera_mgr.SetFollowShipMode(false);
            game_main_vc.CancelSelectionOnShipList();
        }
    }
    /// <summary>
    /// ship_idx must be a valid index when show is true. The hide path uses g.gl.SelectedShipIdx
    /// instead of the argument.
    /// </summary>
    public void ShowShipSelectionUI(bool show, int ship_idx = -1) {
        ShowShipSelectionEffect(show, ship_idx);

        if (show) {
            // Drill ships get their own view. A ship on route gets the ship panel. A docked ship
            // selects its port[1] and shows that port's panel.
            if (g.gl.UserShip[ship_idx].model == DRILL_SHIP_MODEL) {
                game_main_vc.ShowShipSimple(false);
                game_main_vc.ShowPortSimpleInfo(false);
                game_main_vc.LoadDrillShipVC();
            } else {
                if (g.gl.UserShip[ship_idx].IsOnRoute()) {
                    game_main_vc.ShowShipSimple(true);
                    game_main_vc.ShowPortSimpleInfo(false);
                } else {
                    g.gl.SelectedPortIdx = g.gl.UserShip[ship_idx].port[1];
                    game_main_vc.ShowShipSimple(false);
                    game_main_vc.ShowPortSimpleInfo(true);
                    // A docked-ship selection advances the tutorial when it is on step 72.
                    if (g.gl.TutorialOn && g.gl.TutorialIdx == 72) {
                        g.tutorial_mgr.updateNextTutorial();
                    }
                }
            }
            if (g.gl.UserShip[ship_idx].IsOnRoute()) {
                // For routes with a port[4], Select(false) runs first so that Select(true) starts
                // again from a cleared state.
                if (g.gl.UserShip[ship_idx].port[4] >= 0)
                    ships[ship_idx].Select(false);
                ships[ship_idx].Select(true);
            }
        } else {
            if (g.gl.SelectedShipIdx != -1) {
                ships[g.gl.SelectedShipIdx].Select(false);
            }
            game_main_vc.ShowShipSimple(false);
        }        
    }

    /// <summary>
    /// Each particle is parented to one of the ship's first three children, but only to those that
    /// are active. The ship therefore needs at least three children.
    /// </summary>
    void ShowShipSelectionEffect(bool show, int ship_idx = -1)
    {
        if (show)
        {
            for (int i = 0; i < 3; i++)
            {
                Transform shipChild = ships[ship_idx].transform.GetChild(i);
                if (shipChild.gameObject.activeSelf)
                {
                    tr_ship_selection_particle[i].gameObject.SetActive(true);
                    tr_ship_selection_particle[i].SetParent(shipChild);
                    tr_ship_selection_particle[i].localPosition = Vector3.zero;
                } else {
                    tr_ship_selection_particle[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for(int i = 0;i<3;i++)
            {
                // Unparenting the particles keeps them from being destroyed along with a ship, so
                // the same three are reused.
                tr_ship_selection_particle[i].SetParent(null);
                tr_ship_selection_particle[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses the same speed formula as SetShipNavigation, so a speed change keeps the same units.
    /// </summary>
    public void ChangeShipSpeed(int ship_idx)
    {
        float fSpeed = g.gl.UserShip[ship_idx].regular_speed * g.gl.ShipSpeedLevel[g.gl.UserShip[ship_idx].speed] * 24f;
        ships[ship_idx].ChangeSpeed(fSpeed);
    }
    /// <summary>
    /// Only EVENT_AT_SEA shows an event icon, and any other status hides it.
    /// </summary>
    public void SetShipStatus(int ship_idx)
    {
        if (g.gl.UserShip[ship_idx].status == (int)USER_SHIP_STATUS.EVENT_AT_SEA)
            ships[ship_idx].ShowEventIcon(true, g.gl.UserShip[ship_idx].event_type);
        else
            ships[ship_idx].ShowEventIcon(false, 0);
    }
    /// <summary>
    /// Requires g.gl.SelectedShipIdx to be a valid index. At -1 the list lookup throws.
    /// </summary>
    public Vector3 GetSelectedShipPosition()
    {
        return ships[g.gl.SelectedShipIdx].GetPosition();
    }
    public Transform GetSelectedShipTransform()
    {
        return ships[g.gl.SelectedShipIdx].transform.GetChild(0);
    }
    /// <summary>
    /// Appends to ships and names the object after its index, so it must be called in UserShip
    /// order. The true passed to Init differs from the false used for grey ships.
    /// </summary>
    Ship CreateShipObject(int ship_ary_idx)
    {
        Transform shipTransform = Instantiate(prefabShip);
        shipTransform.SetParent(trShipParent);
        shipTransform.name = ship_ary_idx.ToString();
        Ship ship = shipTransform.GetComponent<Ship>();

        ship.Init(g.gl.UserShip[ship_ary_idx].model, true);
        ships.Add(ship);
        return ship;
    }
    public void UpdateShipPosition()
    {
        // Only ON_ROUTE ships have their clone positions refreshed.
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.ON_ROUTE)
            {
                ships[i].UpdateClonePosition();
            }
        }
    }
    void SetShipAnchorEffect()
    {
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            // Anchor particles go to docked, non-regular, non-drill ships, one on each active
            // child among the first three. They are not tracked or removed here.
            if (g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.ON_DOCK && g.gl.UserShip[i].regular_operation == 0
                && g.gl.UserShip[i].model != DRILL_SHIP_MODEL) {
                for (int j = 0; j < 3; j++)
                {
                    Transform shipChild = ships[i].transform.GetChild(j);
                    if (shipChild.gameObject.activeSelf)
                    {
                        Transform newParticle = Instantiate(prefabShipAnchorParticle);
                        // Passing false keeps the particle at the child's local origin.
                        newParticle.SetParent(shipChild, false);
                    }
                }
            }
        }
    }
    public void UpdateShipWakeEffect()
    {
        for(int i = 0; i < g.gl.User.ship_num; i++)
        {
            // ShowWakeEffect is called only when the wake state actually needs to change.
            if (g.gl.UserShip[i].status == (int)USER_SHIP_STATUS.ON_ROUTE)
            {
                if (!ships[i].IsWakeShowing)
                    ships[i].ShowWakeEffect(true);
            }
            else
            {
                if (ships[i].IsWakeShowing)
                    ships[i].ShowWakeEffect(false);
            }
        }
    }

    /*Drill Ship*/
    public void UpdateDrillShipPosition(int ship_idx)
    {
        Vector3 new_pos;
        // The oil field's x,y map to world x,z through the scale 267.8/1280. For example, x = 640
        // becomes 133.9.
        new_pos.x = g.gl.OilField[g.gl.UserShip[ship_idx].port[0]].position.x / 1280f * 267.8f;
        new_pos.z = g.gl.OilField[g.gl.UserShip[ship_idx].port[0]].position.y / 1280f * 267.8f;
        new_pos.y = 0f;
        // Reactivates the object, since a drill ship may have been hidden before.
        ships[ship_idx].gameObject.SetActive(true);
        ships[ship_idx].SetPosition(new_pos);
    }

    /*Remove Ship*/
    public void RemoveShipObject(int ary_idx)
    {
        // Indices outside the list are ignored.
        if (ary_idx < ships.Count)
        {
            // Renames every later ship one lower, so object names keep matching their shifted
            // indices.
            for(int i = ary_idx+1; i<ships.Count; i++)
            {
                ships[i].name = (i-1).ToString();
            }
            // Shifts the remembered selection to follow the shift in the list. A selection equal
            // to the removed index becomes the index just before it.
            if (prev_selected_ship >= ary_idx)
                prev_selected_ship--;
            Destroy(ships[ary_idx].gameObject);
            ships.RemoveAt(ary_idx);
        }
    }

    /*Space Ship*/

    void InitSpaceUserShip()
    {
        // Data comes first, then the status step, which needs the model and ports just chosen.
        // Objects and navigation follow.
        other_ships = new List<Ship>();
        
        MakeSpaceUserShipData();
        SetSpaceUserShipStatus();
        for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
        {
            CreateSpaceUserShipObject(i);
            SetSpaceUserShipNavigation(i);
        }
        UpdateSpaceUserShipWakeEffect();
        ShowSpaceUserShip(g.gl.ShowSpaceUserShip);
    }

    void MakeSpaceUserShipData()
    {
        int temp = 0;
        // Only the leading digits of CurrentTime are kept. These are compared with thresholds to
        // cap the highest model index that can be picked.
        long currentTime = g.gl.CurrentTime / 1000000;
        //Max number of SHip model index
        if (currentTime < 2004) temp = 4;
        else if( currentTime < 2008) temp = 11;
        else if( currentTime < 2015) temp = 15;
        else if (currentTime < 2022) temp = 18;
        else temp = 20;

        for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
        {
            int icur = 0;
            do
            {
                // Draws from 0 to temp inclusive, and draws again until the model is released by
                // CurrentTime and is not a drill ship.
                icur = Random.Range(0, temp + 1);
            } while (g.gl.ShipInfo[icur].release_date > g.gl.CurrentTime || icur == (int)SHIPTYPE.DRILL_SHIP);

            g.gl.SpaceUserShip[i].model = icur;
            g.gl.SpaceUserShip[i].regular_speed = g.gl.ShipInfo[icur].speed;
            // Random.Range with int arguments excludes the upper bound, so the speed level is 2, 3
            // or 4.
            g.gl.SpaceUserShip[i].speed = Random.Range(2, 5);
            int shipType = g.gl.ShipInfo[icur].type;
            // Types from 3 upward are shifted down by one to index pier_level.
            if (shipType >= 3)
                shipType--;

            int iPortStart = 0, iPortEnd = 0;
            // Draws again until the two ports differ, are at least 1000 apart, both exist, and
            // both have a pier for this ship type.
            while (true)
            {
                iPortStart = Random.Range(0, Global.PortNum);
                iPortEnd = Random.Range(0, Global.PortNum);

                if (iPortStart == iPortEnd)
                    continue;
                if (g.gl.RouteDistance[iPortStart, iPortEnd] < 1000)
                    continue;
                if (g.gl.PortInfo[iPortStart].exist != 1 || g.gl.PortInfo[iPortEnd].exist != 1)
                    continue;
                if (g.gl.PortInfo[iPortStart].pier_level[shipType] == 0 || g.gl.PortInfo[iPortEnd].pier_level[shipType] == 0)
                    continue;
                break;
            }

            // The pair is stored both as the current leg (0, 1) and as the route pair (2, 3) that
            // the maintenance step reads.
            g.gl.SpaceUserShip[i].port[0] = iPortStart;
            g.gl.SpaceUserShip[i].port[1] = iPortEnd;
            g.gl.SpaceUserShip[i].port[2] = iPortStart;
            g.gl.SpaceUserShip[i].port[3] = iPortEnd;
        }
    }
    /// <summary>
    /// Works like SetShipNavigation, but with no event adjustment and no anchor ports.
    /// </summary>
    public void SetSpaceUserShipNavigation(int ship_idx)
    {
        float fSpeed = g.gl.SpaceUserShip[ship_idx].regular_speed * g.gl.ShipSpeedLevel[g.gl.SpaceUserShip[ship_idx].speed] * 24f;
        float passage_day = DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.SpaceUserShip[ship_idx].arrival_time);

        if (passage_day < 0) passage_day = 0;
        float departure_per = 1f - fSpeed * passage_day / g.gl.RouteDistance[g.gl.SpaceUserShip[ship_idx].port[0], g.gl.SpaceUserShip[ship_idx].port[1]];

        other_ships[ship_idx].Navigate(g.gl.SpaceUserShip[ship_idx].port[0], g.gl.SpaceUserShip[ship_idx].port[1], fSpeed, departure_per, -1, -1);
    }
    Ship CreateSpaceUserShipObject(int ship_ary_idx)
    {
        Transform shipTransform = Instantiate(prefabShip);
        shipTransform.SetParent(trShipParent);
        shipTransform.name = ship_ary_idx.ToString();
        Ship ship = shipTransform.GetComponent<Ship>();

        ship.Init(g.gl.SpaceUserShip[ship_ary_idx].model, false);
        // Grey clones set background ships apart from the player's ships.
        Color color = Color.grey;
        ship.ChangeCloneColor(color);
        other_ships.Add(ship);
        return ship;
    }
    void SetSpaceUserShipStatus()
    {
        int[] maintenance_day = new int[6] { 2100, 2300, 2600, 3000, 4500, 7000 };
        for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
        {
            // Every grey ship is treated as on route.
            g.gl.SpaceUserShip[i].status = (int)USER_SHIP_STATUS.ON_ROUTE;

            float fTotalRouteTime = g.gl.RouteDistance[g.gl.SpaceUserShip[i].port[0], g.gl.SpaceUserShip[i].port[1]] / (g.gl.SpaceUserShip[i].regular_speed * g.gl.ShipSpeedLevel[g.gl.SpaceUserShip[i].speed] * 24f);
            int iTotalRouteSec = Mathf.RoundToInt(fTotalRouteTime * 100f);
            // Arrival is placed at a random point 1 to iTotalRouteSec - 1 ahead, so the ships
            // start mid-route. For example, a distance of 2400 at 240 per day takes 10 days, which
            // is 1000, giving an arrival 1 to 999 ahead.
            int sec = UnityEngine.Random.Range(1, iTotalRouteSec);
            g.gl.SpaceUserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.CurrentTime, sec);

            //Maintenance
            float fTransTime = g.gl.RouteDistance[g.gl.SpaceUserShip[i].port[2], g.gl.SpaceUserShip[i].port[3]] / (g.gl.SpaceUserShip[i].regular_speed * g.gl.ShipSpeedLevel[g.gl.SpaceUserShip[i].speed] * 24f);
            int iTransSec = Mathf.RoundToInt(fTransTime * 100f);
            // The table is indexed by speed level. For example, level 2 gives 2600; with iTransSec
            // 1000 the cost is 260000, which gives 0.78 days and a maintenance_sec of 78.
            float fMaintenanceFuelCost = maintenance_day[g.gl.SpaceUserShip[i].speed] * (iTransSec) * 0.1f;
            float fMaintenanceDay = fMaintenanceFuelCost / 100000f * 0.3f;
            g.gl.SpaceUserShip[i].maintenance_sec = Mathf.RoundToInt(fMaintenanceDay * 100f);
        }
    }
    public void UpdateSpaceUserShipPosition()
    {
        // Only ON_ROUTE ships are moved, which here means every grey ship.
        for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
            if (g.gl.SpaceUserShip[i].status == (int)USER_SHIP_STATUS.ON_ROUTE)
            {
                other_ships[i].UpdateClonePosition();
            }
    }
    public void UpdateSpaceUserShipWakeEffect()
    {
        // Wake is toggled only when its state differs from what the status calls for.
        for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
        {
            if (g.gl.SpaceUserShip[i].status == (int)USER_SHIP_STATUS.ON_ROUTE)
            {
                if (!other_ships[i].IsWakeShowing)
                    other_ships[i].ShowWakeEffect(true);
            }
            else
            {
                if (other_ships[i].IsWakeShowing)
                    other_ships[i].ShowWakeEffect(false);
            }
        }
    }

    /// <summary>
    /// Sets the visibility of every grey ship together.
    /// </summary>
    public void ShowSpaceUserShip(bool show)
    {
        for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
        {
            other_ships[i].gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// The global reference is set before initialisation, so code that uses g.gm_mgr during setup
    /// can find this instance.
    /// </summary>
    private void Awake()
    {
        g.gm_mgr = this;
        InitShip();
        InitMap();
        InitSpaceUserShip();
    }

    void Start()
    {
        // NavigationStartShipIdx is a key into UserShipArrayIndex, which maps it to a ships index.
        // It is cleared after use, even when no match is found.
        if (g.gl.NavigationStartShipIdx >= 0) {
            if (g.gl.UserShipArrayIndex.ContainsKey(g.gl.NavigationStartShipIdx))
                ForceToSelectShip(g.gl.UserShipArrayIndex[g.gl.NavigationStartShipIdx]);
            g.gl.NavigationStartShipIdx = -1;
        } else {
            // Otherwise, the port panel and its particle are restored if the panel was open and a
            // port is still selected.
            if (PortSimpleInfo.saved_active && g.gl.SelectedPortIdx >= 0) {
                game_main_vc.ShowPortSimpleInfo(true);
                ShowPortSelectionEffect(true);
            }
        }
    }

    void OnDestroy()
    {
        // Clears the global reference so it does not point at a destroyed manager.
        g.gm_mgr = null;
    }

    /// <summary>
    /// Clears the port selection first, then the ship selection.
    /// </summary>
    public void DeselectObjects()
    {
        DeselectPort();
        DeselectShip();
    }
}
