/*
 * Schedules Android local notifications through the current activity. Initialize clears any
 * pending notifications. addLocalNotification then posts two company reminders, whose delays
 * depend on play mode and on how far the channel has progressed, and one notification for each
 * open contract bid, timed to when its bidding ends. Every post goes through
 * createLocalNotification, which passes the text and the delay to a Java method on
 * AndroidManager.curActivity.
 */
using UnityEngine;

public static class NotificationManager
{
    public static void Initialize() {
        cancelLocalNotification();
    }

    public static void addLocalNotification() {
        if (!g.gl.OnNotification) return;

        int fromHour = 0;
        int toHour = 1;

        // Channels at or before the first threshold, and single play, get fixed reminders at 23
        // and 47 hours.
        if(g.gl.ChannelProceedTime <= 2009121600L || g.gl.PlayMode == (int)Global.PLAY_MODE.SINGLE_PLAY) {
            fromHour = 23;
            toHour = 47;
        }
        else if(g.gl.ChannelProceedTime <= 2011121600L) {
            float delta_day = DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.ChannelProceedTime);
            float remained_day = Mathf.Max(0f, 365 - delta_day);
            // Example: 150 days left gives 150/10.14 = 14.79, cut to 14, minus 2 = 12, so the case
            // below sets reminders at 12 and 47 hours; 265 days left gives 24, which falls to the
            // last case with 23 and 24 hours.
            int game_count = (int)(remained_day/10.14) - 2;
            if(game_count <= 0) {
                fromHour = 2;
                toHour = 23;
            }
            else if(game_count >= 0 && game_count < 24) {
                fromHour = game_count;
                toHour = 47;
            }
            else {
                fromHour = 23;
                toHour = game_count;
            }
        }
        else {
            float delta_day = DateFunc.getDayInterval(g.gl.CurrentTime, g.gl.ChannelProceedTime);
            float remained_day = Mathf.Max(0f, 365 - delta_day);
            // Here the count is floored at 2; e.g. 100 days left gives 100/7.6 = 13.16, cut to 13,
            // minus 2 = 11, so reminders come at 11 and 47 hours, while a count of 24 or more is
            // paired with 23 hours.
            int game_count = Mathf.Max(2, (int)(remained_day/7.6) - 2);
            fromHour = game_count;
            if(game_count >= 24)
                toHour = 23;
            else
                toHour = 47;
        }

        // Converts the chosen hours to seconds, e.g. 23 becomes 82800, before they are passed as
        // the notification interval.
        fromHour *= 3600;
        toHour *= 3600;

        string message;
        message = string.Format(g.sub_lang.getString("notification_1"), g.gl.User.company_name);
        createLocalNotification(fromHour, message);
        message = string.Format(g.sub_lang.getString("notification_1"), g.gl.User.company_name);
        createLocalNotification(toHour, message);

        // A bid produces a notification only while it is still running, not won and with a
        // positive price; it fires after the interval from the current server time to the bid's
        // end.
        for(int i=0;i<g.gl.ContractBidNum;i++) {
            if(g.gl.ContractBid[i].bid_end_time > g.gl.CurrentServerTime && g.gl.ContractBid[i].win == 0 && g.gl.ContractBid[i].bid_price > 0) {
                int remainTime = (int)DateFunc.getTimeInterval(g.gl.CurrentServerTime, g.gl.ContractBid[i].bid_end_time);
                string fromPortName = g.gl.PortInfo[g.gl.ContractBid[i].port_from].name;
                string toPortName = g.gl.PortInfo[g.gl.ContractBid[i].port_to].name;
                string itemName = g.sub_lang.getString(string.Format("item_{0}",g.gl.ContractBid[i].item));
                message = string.Format(g.sub_lang.getString("notification_0"), fromPortName, toPortName, itemName);
                createLocalNotification(remainTime, message);
            }
        }
    }

    public static void createLocalNotification(int interval, string message) {
        AndroidManager.curActivity.Call("javaPostNotification", message, interval);
    }

    public static void cancelLocalNotification() {
        AndroidManager.curActivity.Call("javaCancelNotification");
    }
};
