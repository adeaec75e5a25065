/// <summary>
/// Sound effects; each name is also the clip name under Resources/Sound/effect.
/// </summary>
public enum SFX
{
    ACTION_LIST,
    BID_RESULT_FAIL,
    BID_RESULT_SUCCESS,
    CREDIT_PURCHASE,
    DAILY_BONUS,
    FUEL_UP,
    HELP,
    LICENSE,
    LOADING,
    LOG_OUT,
    MAINTENANCE,
    NEW_ALARM,
    NEW_MAIL,
    NEW_NEWS,
    NEW_REPORT,
    NORMAL_BUTTON,
    NOTICE,
    NUMBER,
    OPEN_WINDOW,
    SHIPHORN,
    SHIPYARD,
    SHIP_PORT_SELECT,
    SLIDING_WINDOW,
    SORT,
    TAB,
    TIME_CONTROL,
    TIME_START,
    TIME_STOP,
    UPGRADE
}
