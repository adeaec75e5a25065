/*
 * Shows the alliance level just reached, with ship and fuel discounts compared between the
 * previous level and the current one. Start draws the view once. OnClose fires the listeners that
 * callers registered through AddCloseListener, then destroys the object, and OnDestroy drops those
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AllianceLevelUpVC : MonoBehaviour
{
    public Image imageLevel;
    public Text textShipDiscountText;
    public Text textShipDiscountPrevious;
    public Text textShipDiscountNext;
    public Text textFuelDiscountText;
    public Text textFuelDiscountPrevious;
    public Text textFuelDiscountNext;
    public Image imageArrow0;
    public Image imageArrow1;
    public Button buttonClose;

    public Sprite[] spriteLevel;

    /// <summary>
    /// Listeners added by callers run when OnClose is called.
    /// </summary>
    private UnityEvent close_event = new UnityEvent();

    // Use this for initialization
    void Start()
    {
        updateView();
    }

    void OnDestroy()
    {
        close_event.RemoveAllListeners();
    }

    public void updateView()
    {
        // alliance_level indexes the sprite array directly, and level - 1 is read below, so the
        // level must be at least 1.
        imageLevel.sprite = spriteLevel[g.gl.User.alliance_level];

        textShipDiscountText.text = g.sub_lang.getString("ship_discount");
        textFuelDiscountText.text = g.sub_lang.getString("fuel_discount");

        // When the discount rose, the old and new percentages show with an arrow between them,
        // e.g. 3 → 5 shows "3%", arrow, "5%". Otherwise only the current value shows, the arrow is
        // hidden, and the next text is left as it was.
        if (g.gl.AllianceLevelInfo[g.gl.User.alliance_level - 1].ship_price_discount < g.gl.AllianceLevelInfo[g.gl.User.alliance_level].ship_price_discount)
        {
            textShipDiscountPrevious.text = string.Format("{0}%", g.gl.AllianceLevelInfo[g.gl.User.alliance_level - 1].ship_price_discount);
            imageArrow0.gameObject.SetActive(true);
            textShipDiscountNext.text = string.Format("{0}%", g.gl.AllianceLevelInfo[g.gl.User.alliance_level].ship_price_discount);
        }
        else
        {
            textShipDiscountPrevious.text = string.Format("{0}%", g.gl.AllianceLevelInfo[g.gl.User.alliance_level].ship_price_discount);
            imageArrow0.gameObject.SetActive(false);
        }

        // The fuel discount follows the same rule, using the second arrow.
        if (g.gl.AllianceLevelInfo[g.gl.User.alliance_level - 1].fuel_price_discount < g.gl.AllianceLevelInfo[g.gl.User.alliance_level].fuel_price_discount)
        {
            textFuelDiscountPrevious.text = string.Format("{0}%", g.gl.AllianceLevelInfo[g.gl.User.alliance_level - 1].fuel_price_discount);
            imageArrow1.gameObject.SetActive(true);
            textFuelDiscountNext.text = string.Format("{0}%", g.gl.AllianceLevelInfo[g.gl.User.alliance_level].fuel_price_discount);
        }
        else
        {
            textFuelDiscountPrevious.text = string.Format("{0}%", g.gl.AllianceLevelInfo[g.gl.User.alliance_level].fuel_price_discount);
            imageArrow1.gameObject.SetActive(false);
        }
    }

    public void OnClose()
    {
        // Listeners run before the object is destroyed, so they can still reach it.
        close_event.Invoke();
        Destroy(gameObject);
    }

    public void AddCloseListener(UnityAction func)
    {
        close_event.AddListener(func);
    }
}
