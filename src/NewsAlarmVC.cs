/*
 * Manages three news ticker units stacked 44 apart as one object that persists across scene loads
 * until the title scene destroys it. unit_array holds slot indices in display order. NewNewsAlarm
 * fills the first free slot. When all three are busy, it starts a coroutine that slides the
 * topmost unit out, moves the others up and reuses it. When a unit is closed, ResetNewsAlarmList
 * moves the units below it up, parks it at the bottom and moves its index to the end of the order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class NewsAlarmVC : MonoBehaviour
{
    /// <summary>
    /// Counts live instances, so a copy made by a later scene destroys itself. It is reset to 0
    /// when the title scene loads, so a new instance can take over.
    /// </summary>
    public static int awake_count = 0;
    
    public NewsAlarmUnit[] _NewsAlarmUnits;

    /// <summary>
    /// Cached rects, indexed by slot like _NewsAlarmUnits.
    /// </summary>
    private RectTransform[] rectNewsAlarmUnits = new RectTransform[3];
    /// <summary>
    /// True per slot from the moment a news item is assigned until ResetNewsAlarmList frees it.
    /// </summary>
    private bool[] on_news_alarm = new bool[3];
    /// <summary>
    /// Slot indices in display order, starting as 0, 1, 2.
    /// </summary>
    private int[] unit_array = new int[3];
    private int empty_alarm_array_idx;
    private int old_alarm_array_idx;
    
    void Awake()
    {
        if (awake_count > 0)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        awake_count += 1;

        g.news_alarm_vc = this;

        // Three slots are assumed throughout; they start hidden at y 0, -44 and -88.
        for (int i = 0; i < 3; i += 1)
        {
            if (_NewsAlarmUnits[i] != null)
            {
                _NewsAlarmUnits[i].gameObject.SetActive(false);
                rectNewsAlarmUnits[i] = _NewsAlarmUnits[i].GetComponent<RectTransform>();
                rectNewsAlarmUnits[i].anchoredPosition = new Vector2(rectNewsAlarmUnits[i].anchoredPosition.x, -44 * i);
                    
                on_news_alarm[i] = false;
                unit_array[i] = i;
            }
        }
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
    {
        if (scene.name.Equals("Title"))
        {
            awake_count = 0;
            Destroy(this.gameObject);
        }
    }
    
    public void NewNewsAlarm(int news_array_idx)
    {
        empty_alarm_array_idx = -1;
        // While looking for a free slot, this also tracks the slot with the highest y. When every
        // slot is busy, that slot is the one the coroutine replaces.
        old_alarm_array_idx = unit_array[0];
        
        for (int i = 0; i < 3; i += 1)
        {
            if (!on_news_alarm[unit_array[i]])
            {
                on_news_alarm[unit_array[i]] = true;
                empty_alarm_array_idx = unit_array[i];
                break;
            }
            // The scan stops at the first free slot, so this comparison covers all three slots
            // only when none is free.
            if (rectNewsAlarmUnits[old_alarm_array_idx].anchoredPosition.y < rectNewsAlarmUnits[unit_array[i]].anchoredPosition.y)
            {
                old_alarm_array_idx = unit_array[i];
                Debug.Log("Old Unit : " + old_alarm_array_idx);
            }
        }

        if (empty_alarm_array_idx >= 0)
        {
            _NewsAlarmUnits[empty_alarm_array_idx].gameObject.SetActive(true);
            _NewsAlarmUnits[empty_alarm_array_idx].OnNewsAlarm(news_array_idx, empty_alarm_array_idx);
        }
        else
        {
            // All three are busy. Started by name; each run ends itself without stopping the others.
            StartCoroutine("UpdateNewNewsAlarm", news_array_idx);
        }
    }

    /// <summary>
    /// Finds the closed slot's position in the order and tweens each later unit that sits below it
    /// up by 44 over 0.1 seconds. It then parks the closed unit, hidden, at -88 and moves it to the
    /// end of the order. Order 0, 1, 2 with slot 0 closed becomes 1, 2, 0.
    /// </summary>
    public void ResetNewsAlarmList(int alarm_array_idx)
    {
        int array_idx = 0;

        for (int i = 0; i < 3; i += 1)
        {
            if (unit_array[i] == alarm_array_idx)
            {
                array_idx = i;
                break;
            }
        }
        for (int i = array_idx; i < 3; i += 1)
        {
            if (unit_array[i] != alarm_array_idx)
            {
                if (rectNewsAlarmUnits[unit_array[i]].anchoredPosition.y < rectNewsAlarmUnits[alarm_array_idx].anchoredPosition.y)
                {
                    rectNewsAlarmUnits[unit_array[i]].DOAnchorPosY(rectNewsAlarmUnits[unit_array[i]].anchoredPosition.y + 44.0f, 0.1f);
                }
            }
        }
        // Set directly rather than tweened, so the unit is already at the bottom position when it
        // is next shown.
        rectNewsAlarmUnits[unit_array[array_idx]].anchoredPosition = new Vector2(rectNewsAlarmUnits[unit_array[array_idx]].anchoredPosition.x, -88.0f);
        on_news_alarm[unit_array[array_idx]] = false;
        rectNewsAlarmUnits[unit_array[array_idx]].gameObject.SetActive(false);
        
        for (int i = array_idx; i < 2; i += 1)
        {
            unit_array[i] = unit_array[i + 1];
        }
        unit_array[2] = alarm_array_idx;
    }

    IEnumerator UpdateNewNewsAlarm(int news_array_idx)
    {
        // Keep this run's oldest unit so a later news cannot change it mid-animation.
        int old_alarm_array_idx = this.old_alarm_array_idx;
        bool _on_ani = true;

        // The body ends with yield break, so it runs a single pass.
        while (_on_ani)
        {
            // The unit slides right by its own width, then jumps to -88 while the other units
            // tween up 44. After another 0.2 seconds it receives the new news item.
            rectNewsAlarmUnits[old_alarm_array_idx].DOAnchorPosX(rectNewsAlarmUnits[old_alarm_array_idx].rect.width, 0.2f);
            yield return new WaitForSeconds(0.2f);
            rectNewsAlarmUnits[old_alarm_array_idx].anchoredPosition = new Vector2(rectNewsAlarmUnits[old_alarm_array_idx].anchoredPosition.x, -88.0f);

            for (int i = 0; i < 3; i += 1)
            {
                if (unit_array[i] != old_alarm_array_idx)
                {
                    rectNewsAlarmUnits[unit_array[i]].DOAnchorPosY(rectNewsAlarmUnits[unit_array[i]].anchoredPosition.y + 44.0f, 0.2f);
                }
            }
            yield return new WaitForSeconds(0.2f);
            _NewsAlarmUnits[old_alarm_array_idx].OnNewsAlarm(news_array_idx, old_alarm_array_idx);
            _on_ani = false;

            // Rotates the order left by one, so the first entry becomes the last; 0, 1, 2 becomes
            // 1, 2, 0.
            int temp = unit_array[0];
            for (int i = 0; i < 2; i += 1)
            {
                unit_array[i] = unit_array[i + 1];
            }
            unit_array[2] = temp;

            yield break;
        }
    }

    private void updateAlarmScroll(int selected_unit_idx)
    {
        int temp = unit_array[selected_unit_idx];
        for(int i = 0; i < 2; i += 1)
        {
            unit_array[selected_unit_idx] = unit_array[selected_unit_idx + 1];
        }
        unit_array[2] = temp;
    }
}
