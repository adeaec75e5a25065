// Value sets used at top level. Ship statuses and event types share the numbers of
// Global.SHIP_STATUS and Global.SHIP_EVENT; message-box groups: 1 is an alarm box, 3 a confirm box.

public enum USER_SHIP_STATUS
{
    /// <summary>
    /// All three loss states are negative, so status &lt; 0 holds for exactly these, while ON_DOCK,
    /// ON_ROUTE and the two at-sea event states are 0 or more.
    /// </summary>
    EVENT_SANK_BY_HIJACKING = -5,
    EVENT_SUNK_ON_SEA = -4,
    LOST = -3,
    ON_DOCK = 0,
    ON_ROUTE = 1,
    EVENT_DELAY_AT_SEA = 4,
    /// <summary>
    /// EVENT_AT_SEA and ShipStatus.IN_ANCHORAGE share the number 5, as do EVENTTYPE.DELAY_STORM and
    /// EventType.ABYSSAL_STORM, and SAILING matches ON_ROUTE at 1.
    /// </summary>
    EVENT_AT_SEA = 5
}

public enum EVENTTYPE
{
    STORM = 3,
    DELAY_STORM = 5
}

public static class ShipStatus
{
    public const int SAILING = 1;
    public const int IN_ANCHORAGE = 5;
}

public static class EventType
{
    public const int THUNDER_SHOCK = 1;
    public const int STORM = 3;
    public const int ABYSSAL_STORM = 5;
}

public static class ShipType
{
    /// <summary>
    /// These ship kinds count from 0 and are a separate numbering from SHIPTYPE, whose DRILL_SHIP
    /// is 21.
    /// </summary>
    public const int BULK = 0;
    public const int CONTAINER = 1;
}

public enum SHIPTYPE
{
    DRILL_SHIP = 21
}

public enum Alliance_Contract
{
    LONG = 0,
    CORRENT = 1,
    FINISH_LONG = 2
}

public enum eLongTermContractStatus
{
    LTC_STATUS_WAIT = 0,
    LTC_STATUS_COMPLETE = 2,
    LTC_STATUS_FAIL = 3
}

public enum NEWS_MESSAGE_TYPE
{
    IMPORT = 1,
    BULLETIN_TEROR = 2,
    BULLETIN_RELIEF = 3,
    BULLETIN_FUEL = 4,
    WAR_COUNTRY_GROUP_A = 5,
    WAR_COUNTRY_GROUP_B = 6,
    SALVATION_OF_PIRATE_ATTACK = 11,
    BULLETIN_OF_PIRATE_ATTACK = 12,
    PORT_DESTROY_ONE = 13,
    PORT_DESTROY_TWO = 14,
    SHIP_DESTROY_MSG = 15
}

public enum MSGTYPE
{
    STRIKE_START = 13
}

public enum CompleteWindowsSubType
{
    BUILD_BRANCH = 10,
    NEW_SHIP = 20
}

public enum ScrollViewItem
{
    ALLIANCE_CONTRACT_MEMBER = 12,
    ARRANGE_SHIP = 20
}

/// <summary>
/// This class and the four after it give the same two box groups, 1 and 3, under different names,
/// so each pair of numbers must stay equal across all five.
/// </summary>
public static class MSG_BOX
{
    public const int OK = 1;
    public const int YESNO = 3;
}

public static class MessageBoxCategory
{
    public const int OK = 1;
    public const int CONFIRM = 3;
}

public static class MessageBoxTYPE
{
    public const int OK = 1;
    public const int YES_OR_NO = 3;
}

public static class MessageBoxType
{
    public const int YESNO = 3;
}

public static class MESSAGEBOX
{
    public const int OK = 1;
    public const int OKCANCEL = 3;
}
