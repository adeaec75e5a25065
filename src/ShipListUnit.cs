/*
 * Renders one row of the ship list for the ship at main_idx and animates its status icon.
 * UpdateUnit re-binds the row to a ship, picks texts, sprites and badges from the ship's status
 * and data, and sets rotation_vec and enabled for Update. Update then spins the icon for
 * navigating ships, or swings it back and forth for maintenance and event type 1, and does nothing
 * while disabled. Clicks are passed to the ShipList controller, and Selected swaps the background
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipListUnit : ScrollViewUnit
{
    public Text textShipName;
    public Text textShipLoadWeight;
    public Text textShipDWT;
    public Text textBidEndTime;

    public Image imageNextPortStop;
    public Image imageBackground;
    public Image imageType;
    public Image imageStatus;
    public Image imageRegular;
    public Image imageWarning;
    public Image imageUpgrade;

    public Button buttonUnit;

    public Sprite[] spriteBackground;
    public Sprite[] spriteType;
    public Sprite[] spriteRegular;
    public Sprite[] spriteStatus;
    public Sprite[] spriteUpgrade;

    public GameObject objUpgradeBg;

    private Transform tr_status;
    /// <summary>
    /// Rotation speed in degrees per second about z; UpdateUnit overwrites it, and Update flips its
    /// sign to swing.
    /// </summary>
    private Vector3 rotation_vec = new Vector3(0, 0, 1.0f);
    /// <summary>
    /// Swing angle and direction carried over when the row is refreshed while already swinging, so
    /// the icon does not jump back to zero.
    /// </summary>
    private Vector3 prev_status_rotation = Vector3.zero;
    private int prev_rotation_direction = 1;
    /// <summary>
    /// Set when UpdateUnit starts a swing; only then does the next UpdateUnit read the current
    /// angle and direction.
    /// </summary>
    private bool was_repair_status;

    protected override void Awake()
    {
        base.Awake();

        tr_status = imageStatus.transform;
    }


    void Update()
    {
        // Rotate takes Euler degrees, so each frame advances by rotation_vec scaled by the frame
        // time.
        if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.NAVIGATING)
            tr_status.Rotate(rotation_vec * Time.deltaTime);
        else if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE || (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.EVENT && g.gl.UserShip[main_idx].event_type == 1))
        {
            // localEulerAngles reports z between 0 and 360, so swinging below zero reads as nearly
            // 360 and also exceeds 30. Either overshoot reverses the direction, which keeps the
            // icon swinging between about 0 and 30 degrees.
            if (tr_status.localEulerAngles.z > 30 || tr_status.localEulerAngles.z < 0)
                rotation_vec = -rotation_vec;
            tr_status.Rotate(rotation_vec * Time.deltaTime);
        }
    }

    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        int regular = g.gl.UserShip[main_idx].regular_operation;

        // If the previous binding was swinging, its angle and direction are kept for the swing
        // branch below; in any other case the swing restarts from zero, turning positive.
        if (was_repair_status)
        {
            prev_status_rotation = tr_status.localEulerAngles;
            prev_rotation_direction = rotation_vec.z > 0 ? 1 : -1;
            was_repair_status = false;
        }
        else
        {
            prev_status_rotation = Vector3.zero;
            prev_rotation_direction = 1;
        }

        //ship type
        imageType.sprite = spriteType[g.gl.ShipInfo[g.gl.UserShip[main_idx].model].type];

        //ship name

        if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDERING || g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDER_DONE || g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.USED_SHIP)
        {
            // Ordered, completed-order and used ships show "building" or "New Ship" instead of a
            // name, show their DWT without the leading slash, and hide the regular-operation icon.
            if(g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDERING)
                textShipName.text = string.Format("{0}", g.sub_lang.getString("building"));
            else
                textShipName.text = "New Ship";

            // DRILL ships show no DWT.
            if (g.gl.UserShip[main_idx].model == (int)Global.SHIP_KIND.DRILL)
                textShipDWT.text = string.Empty;
            else
                textShipDWT.text = string.Format("{0}t", Currency.currency(g.gl.UserShip[main_idx].dwt));
            imageRegular.gameObject.SetActive(false);
        }
        else
        {
            textShipName.text = g.gl.UserShip[main_idx].name;
            if (g.gl.UserShip[main_idx].model == (int)Global.SHIP_KIND.DRILL)
            {
                textShipDWT.text = string.Empty;
                imageRegular.gameObject.SetActive(false);
            }
            else
            {
                // The slash makes the DWT read as the capacity that follows the load weight in
                // textShipLoadWeight.
                textShipDWT.text = string.Format("/{0}t", Currency.currency(g.gl.UserShip[main_idx].dwt));
                imageRegular.gameObject.SetActive(true);
                imageRegular.sprite = spriteRegular[regular];
            }
        }

        //load weight
        if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDERING)
        {
            // Shows the days left until arrival_time with one decimal in white, or 0.0 once
            // CurrentTime has reached it.
            float interval = 0;
            if (g.gl.CurrentTime < g.gl.UserShip[main_idx].arrival_time)
                interval = DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.UserShip[main_idx].arrival_time);

            textShipLoadWeight.color = new Color32(255, 255, 255, 255);
            textShipLoadWeight.text = string.Format("{0:0.0} days", interval);
        }
        else
        {
            // Other ships show the load in green when there is a load or the ship is navigating;
            // otherwise a single space blanks the text.
            textShipLoadWeight.color = new Color32(85, 219, 85, 255);
            if (g.gl.UserShip[main_idx].loads > 0 || g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.NAVIGATING)
                textShipLoadWeight.text = string.Format("{0}", Currency.currency(g.gl.UserShip[main_idx].loads));
            else
                textShipLoadWeight.text = " ";
        }

        //ship status
        int status_index = g.gl.UserShip[main_idx].status;
        // By default the raw status indexes spriteStatus and only the listed statuses are
        // remapped, so spriteStatus needs an entry for every status left unmapped.
        if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDERING || g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.USED_SHIP)
            status_index = 3;  
        else if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.ORDER_DONE)
            status_index = 0;
        else if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.DONE_NAVIGATE)
            status_index = 0;
        else if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.PROCEEDING)
            status_index = 4;
        else if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.EVENT)
        {
            if (g.gl.UserShip[main_idx].event_type == 1)
                status_index = 2;
            else
                status_index = 4;
        }
        else if (g.gl.UserShip[main_idx].status == 6)
            status_index = 5;
        else if (g.gl.UserShip[main_idx].status == 8)
            status_index = 6;
        else if (g.gl.UserShip[main_idx].status == 9)
            status_index = 7;

        imageStatus.sprite = spriteStatus[status_index];

        int game_speed = GameTimer.GetGameSpeed();

        if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.NAVIGATING)
        {
            // At game speed 0 the unit is disabled, which freezes the icon at its current angle.
            if (game_speed > 0)
            {
                // Spin speed grows with ship speed and game speed and is negative, so the icon
                // turns clockwise; ship speed 3 at game speed 2 gives -12 × 5 × 2 = -120 degrees
                // per second.
                rotation_vec.Set(0, 0, -12.0f * (g.gl.UserShip[main_idx].speed + 2.0f) * game_speed);
                enabled = true;
            }
            else
                enabled = false;
        }
        else if (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.UNDER_MAINTENANCE || (g.gl.UserShip[main_idx].status == (int)Global.SHIP_STATUS.EVENT && g.gl.UserShip[main_idx].event_type == 1))
        {
            if (game_speed > 0)
            {
                // Restores the carried-over angle and swings at 36 degrees per second per
                // game-speed step in the carried-over direction; was_repair_status lets the next
                // UpdateUnit pick both up.
                tr_status.localRotation = Quaternion.Euler(prev_status_rotation);
                rotation_vec.Set(0, 0, 36.0f * game_speed * prev_rotation_direction);
                enabled = true;
                was_repair_status = true;
            }
            else
                enabled = false;

        }
        else
        {
            // Any other status resets the icon upright and stops Update.
            tr_status.localRotation = Quaternion.identity;
            enabled = false;
        }

        // Same test as the warning sort in ShipList.GetOrder; change both together.
        if ((g.gl.UserShip[main_idx].int_maintenance <= 6000000 && g.gl.UserShip[main_idx].status != (int)Global.SHIP_STATUS.UNDER_MAINTENANCE) || g.gl.UserShip[main_idx].int_lifetime <= 1000000)
            imageWarning.gameObject.SetActive(true);
        else
            imageWarning.gameObject.SetActive(false);

        if (regular == 1)
        {
            // The next-port-stop badge appears only for regular operation 1, and only when a stop
            // time is set or every_port_stop is 1.
            if (g.gl.UserShip[main_idx].next_port_stop_time > 0 || g.gl.UserShip[main_idx].every_port_stop == 1)
                imageNextPortStop.gameObject.SetActive(true);
            else
                imageNextPortStop.gameObject.SetActive(false);
        }
        else
            imageNextPortStop.gameObject.SetActive(false);

        // Refrigeration takes precedence, so a ship with both upgrades shows spriteUpgrade[0].
        if (g.gl.UserShip[main_idx].IsRefrigerationUpgraded())
        {
            objUpgradeBg.SetActive(true);
            imageUpgrade.sprite = spriteUpgrade[0];
        }
        else if (g.gl.UserShip[main_idx].IsBlockingRadiationUpgraded())
        {
            objUpgradeBg.SetActive(true);
            imageUpgrade.sprite = spriteUpgrade[1];
        }
        else
            objUpgradeBg.SetActive(false);

        // Status 6 hides the load and DWT and shows a countdown to bid_end_time, or "-" once it
        // has passed.
        if (g.gl.UserShip[main_idx].status == 6)
        {
            textShipLoadWeight.text = string.Empty;
            textShipDWT.text = string.Empty;

            textBidEndTime.gameObject.SetActive(true);
            if (g.gl.UserShip[main_idx].bid_end_time < g.gl.CurrentServerTime)
            {
                textBidEndTime.text = "-";
            }
            else
            {
                int left_time = (int)DateFunc.getTimeInterval(g.gl.CurrentServerTime, g.gl.UserShip[main_idx].bid_end_time);
                // Hours are not wrapped at 24: 3725 seconds gives 01:02:05, and 90000 gives
                // 25:00:00.
                int nHour = left_time / 3600;
                int nMin = (left_time / 60) % 60;
                int nSec = left_time % 60;
                textBidEndTime.text = string.Format("{0:00}:{1:00}:{2:00}", nHour, nMin, nSec);
            }
        }
        else
        {
            textBidEndTime.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The cast requires unit_controller to be a ShipList; any other controller throws
    /// InvalidCastException.
    /// </summary>
    public void OnSelectUnit()
    {
        ((ShipList)unit_controller).SelectShipUnit(this.main_idx);
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);

        // spriteBackground[1] marks the selected row, and spriteBackground[0] marks all others.
        if (selected)
            imageBackground.sprite = spriteBackground[1];
        else
            imageBackground.sprite = spriteBackground[0];
    }
}
