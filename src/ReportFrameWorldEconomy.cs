/*
 * Fills the world economy panel each time it is enabled. Region 0 is shown as the world figure and
 * regions 1 to 7 go to the seven row components. OnEconomyGraph opens the graph view for a chosen
 * region.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportFrameWorldEconomy : MonoBehaviour
{
    public Text textWorldEconomyText;
    public Text textWorldEconomy;
    public Image imageWorldEconomy;
    public ReportTextWorldEconomy[] textLocalEconomys;
    public Sprite[] spriteChange;

    private void OnEnable()
    {
        updateFrame();
    }

    // 프레임 초기화
    private void updateFrame()
    {
        textWorldEconomyText.text = g.sub_lang.getString("local_name_0");
        // The value is scaled by 100 and truncated, so 1.234 shows 123.
        textWorldEconomy.text = $"{(int)(g.gl.RegionEconomy[0].value[0] * 100f)}";
        // trend is shifted by one to index spriteChange, so a trend of -1 picks sprite 0.
        imageWorldEconomy.sprite = spriteChange[g.gl.RegionEconomy[0].trend[0] + 1];

        for( int local_idx = 0; local_idx < 7; local_idx++)
        {
            textLocalEconomys[local_idx].updateText(local_idx + 1);
        }
    }

    public void OnEconomyGraph(int _local_idx)
    {
        WorldEconomyGraphVC graph_vc = Instantiate(Resources.Load<GameObject>("Subview/GameMain/WorldEconomyGraphVC")).GetComponent<WorldEconomyGraphVC>();
        graph_vc.updateView(_local_idx);
    }
}
