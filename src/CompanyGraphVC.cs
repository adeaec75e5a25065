/*
 * Fills a company graph window when it opens. It stores the current company value in slot 0 of the
 * value history and shows that value and slot 0 of the volume history as text. It then copies
 * history slots 1 to 40 into arrays and draws them as a value line graph and a volume bar graph.
 * Both histories must have at least 41 entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompanyGraphVC : MonoBehaviour
{
    public GraphManager _ValueGraph;
    public StickGraphManager _TonGraph;

    public Text textTitle;
    public Text textCurrentText;
    public Text textValue;
    public Text textWeight;
    public Text textQuarterText;
    public Text textValueText;
    public Text textWeightText;

    // Use this for initialization
    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);
        updateView();
    }

    public void updateView()
    {
        textTitle.text = g.sub_lang.getString("company_graph");
        textCurrentText.text = g.sub_lang.getString("this_quarter");

        // Slot 0 always holds the current quarter and is overwritten each time the view updates.
        g.gl.User.value_history[0] = g.gl.User.company_value;

        textValue.text = string.Format("{0}", Currency.currencyL(g.gl.User.value_history[0]));
        // Positive values are blue. Zero or negative values are red.
        if (g.gl.User.value_history[0] > 0)
        {
            textValue.color = new Color32(45, 176, 255, 255);
        }
        else
        {
            textValue.color = new Color32(255, 50, 0, 255);
        }
        textWeight.text = string.Format("{0}", Currency.currencyL(g.gl.User.volume_history[0]));

        long[] _value = new long[40];
        long[] _volume = new long[40];

        // The offset of 1 leaves the current quarter out of the graphs, so they show 40 past
        // quarters.
        for (int i = 0; i < 40; i++ )
        {
            _value[i] = g.gl.User.value_history[i + 1];
            _volume[i] = g.gl.User.volume_history[i + 1];
        }
        
        textValueText.text = g.sub_lang.getString("profit_company_value");
        textWeightText.text = g.sub_lang.getString("volume") + "ton";
        textQuarterText.text = g.sub_lang.getString("quarter");

        _ValueGraph.setDefaultGraphValue(40, 6, _value);
        _ValueGraph.drawDefaultGraphFrame();
        _ValueGraph.drawGraph(_value, new Color32(45, 176, 255, 255));

        _TonGraph.setDefaultGraphValue(40, 7, _volume);
        _TonGraph.drawDefaultGraphFrame();
        _TonGraph.drawGraph(_volume);
    }

    public void OnClose()
    {
        Destroy(this.gameObject);
    }
}
