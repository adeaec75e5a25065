/*
 * Drives one news ticker unit. OnNewsAlarm builds localized text from a global news entry, slides
 * the frame in from the right and starts a coroutine that scrolls the text leftward in a loop.
 * Clicking an open unit slides it out, stops the scrolling and asks the shared NewsAlarmVC to free
 * its slot, using the slot index saved when it opened. alarm_state gates the click, and isOn gates
 * each scroll step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class NewsAlarmUnit : MonoBehaviour
{
    private enum ALARM_STATE
    {
        ON_ALARM = 0,
        OPEN_ALARM = 1,
        CLOSE_ALARM = 2,
    }

    public RectTransform tr_FrameNewsAlarmFrame;
    public RectTransform tr_Scroll;
    public RectTransform tr_Layer;
    public Text textMsg;
    
    private bool isOn;
    /// <summary>
    /// The slot index in the owning list, handed back on close so the list can reorder its units.
    /// </summary>
    private int _alarm_array_idx;
    private ALARM_STATE alarm_state;
    /// <summary>
    /// Prevents a second scroll coroutine when a unit that is already scrolling is reused;
    /// OnDisable clears it.
    /// </summary>
    private bool on_coroutine;
    /// <summary>
    /// The gap added both to the layer width and to the start position past the right edge.
    /// </summary>
    private float scroll_offset_x = 10.0f;

    public void OnNewsAlarm(int news_array_idx, int alarm_array_idx)
    {
        alarm_state = ALARM_STATE.OPEN_ALARM;
        isOn = true;
        _alarm_array_idx = alarm_array_idx;

        // Message types below 10 and from 10 up are handled in two groups. A type that matches no
        // branch keeps the previous text.
        if (g.gl.News[news_array_idx].msg_index < 10)
        {
            if (g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.IMPORT)
            {
                // Import news reads a port index from arg[0] and shows that port's country name
                // and port name.
                textMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[news_array_idx].msg_index)), g.gl.CountryName[g.gl.PortInfo[g.gl.News[news_array_idx].arg[0]].country_idx], g.gl.PortInfo[g.gl.News[news_array_idx].arg[0]].name);
            }
            else if (g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.BULLETIN_TEROR || g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.BULLETIN_RELIEF|| g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.BULLETIN_FUEL)
            {
                textMsg.text = g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[news_array_idx].msg_index));
            }
            else if (g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.WAR_COUNTRY_GROUP_A || g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.WAR_COUNTRY_GROUP_B)
            {
                // War news looks up a local name key built from arg[0].
                textMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[news_array_idx].msg_index)), g.sub_lang.getString(string.Format("local_name_{0}", g.gl.News[news_array_idx].arg[0])));
            }
        }
        else
        {
            if (g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.SALVATION_OF_PIRATE_ATTACK || g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.BULLETIN_OF_PIRATE_ATTACK)
            {
                textMsg.text = g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[news_array_idx].msg_index));
            }
            else if (g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.PORT_DESTROY_ONE || g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.PORT_DESTROY_TWO)
            {
                textMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[news_array_idx].msg_index)), g.gl.PortInfo[g.gl.News[news_array_idx].arg[0]].name);
            }
            else if (g.gl.News[news_array_idx].msg_index == (int)NEWS_MESSAGE_TYPE.SHIP_DESTROY_MSG)
            {
                // Ship destruction shows the type name, the class name keyed by type and class,
                // and the tonnage formatted by Currency.currency, all for the ship at arg[0].
                textMsg.text = string.Format(g.sub_lang.getString(string.Format("news_msg_{0}", g.gl.News[news_array_idx].msg_index)), g.sub_lang.getString(string.Format("ship_type_{0}", g.gl.ShipInfo[g.gl.News[news_array_idx].arg[0]].type)), g.sub_lang.getString(string.Format("ship_class_{0}_{1}", g.gl.ShipInfo[g.gl.News[news_array_idx].arg[0]].type, g.gl.ShipInfo[g.gl.News[news_array_idx].arg[0]]._class)), Currency.currency(g.gl.ShipInfo[g.gl.News[news_array_idx].arg[0]].dwt));
            }
        }

        // The layer is as wide as the text plus the gap, and it starts just past the scroll area's
        // right edge; a 300 wide area starts the text at x = 310.
        tr_Layer.sizeDelta = new Vector2(textMsg.preferredWidth + scroll_offset_x, tr_Layer.rect.height);
        tr_Layer.anchoredPosition = new Vector2(tr_Scroll.rect.width + scroll_offset_x, tr_Layer.anchoredPosition.y);

        // The frame is first placed one full width to the right, then tweened to 0 over 0.2
        // seconds.
        tr_FrameNewsAlarmFrame.anchoredPosition = new Vector2(tr_FrameNewsAlarmFrame.rect.width, tr_FrameNewsAlarmFrame.anchoredPosition.y);
        tr_FrameNewsAlarmFrame.DOAnchorPosX(0.0f, 0.2f);

        // If the coroutine is already running, only the text and positions change, and the running
        // loop uses the new width on its next step.
        if (!on_coroutine)
        {
            on_coroutine = true;
            StartCoroutine("ScrollNewsAlarm");
        }
    }

    public void OnClickNewsAlarm()
    {
        if (alarm_state == ALARM_STATE.OPEN_ALARM)
        {
            alarm_state = ALARM_STATE.CLOSE_ALARM;
            isOn = false;
            
            tr_FrameNewsAlarmFrame.DOAnchorPosX(tr_FrameNewsAlarmFrame.rect.width, 0.2f);
            // Stopped by name, matching how it was started. on_coroutine is cleared later through
            // OnDisable, when ResetNewsAlarmList deactivates this object.
            StopCoroutine("ScrollNewsAlarm");
            g.news_alarm_vc.ResetNewsAlarmList(_alarm_array_idx);
        }
    }

    IEnumerator ScrollNewsAlarm()
    {
        while (true)
        {
            if (isOn)
            {
                // Moves 2 units every 0.02 seconds, about 100 per second. Once the whole text plus
                // the gap has passed the left side, it wraps back to the right edge.
                tr_Layer.anchoredPosition = new Vector2(tr_Layer.anchoredPosition.x - 2.0f, tr_Layer.anchoredPosition.y);
                if (tr_Layer.anchoredPosition.x < -(textMsg.preferredWidth + scroll_offset_x))
                {
                    tr_Layer.anchoredPosition = new Vector2(tr_Scroll.rect.width + scroll_offset_x, tr_Layer.anchoredPosition.y);
                }
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    void OnDisable()
    {
        // Clearing the flag lets the next OnNewsAlarm start a fresh scroll after the object is
        // reactivated.
        on_coroutine = false;
        StopCoroutine("ScrollNewsAlarm");
    }
}
