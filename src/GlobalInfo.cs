/// <summary>
/// Value sets read by the ship detail view. Ship statuses share the numbers of
/// Global.SHIP_STATUS; the status sprite array is indexed by these values.
/// </summary>
public static class GlobalInfo
{
    public enum SHIP_OPERATION_TYPE
    {
        UNREGULAR = 0,
        REGULAR = 1
    }

    public enum SHIP_TYPE
    {
        Bulk = 0,
        Cargo = 1
    }

    public enum UPGRADE_INDEX
    {
        TANKER = 3,
        BULK = 4
    }

    public enum SHIP_STATUS
    {
        HIRED = 1,
        UNAVAILABLE = 4,
        EVENT = 5,
        ON_BAD_WEATHER = 5
    }

    public enum SHIP_EVENT_TYPE
    {
        STORM = 3
    }

    public enum SPECIAL_SHIP_EVENT_VALUE
    {
        UNLIMITED = -1
    }

    public enum CONTRACT_TYPE
    {
        LT_FREIGHT = 1
    }

    public enum CONTRACT_STATUS
    {
        ON_EXECUTION = 1
    }
}
