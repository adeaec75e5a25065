/*
 * Draws one region row of the economy report: the localized name with its initial, an underline
 * sized to the name, the value scaled by 100, and a trend icon placed after the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportTextWorldEconomy : MonoBehaviour
{
    public Text textLocalName;
    public Image imageLine;
    public Text textEconomy;
    public Image imageChange;
    public Sprite[] spriteChange;

    // 프레임 초기화
    public void updateText(int _local_idx)
    {
        // 이름 텍스트
        textLocalName.text = $"{g.sub_lang.getString($"local_name_{_local_idx}")}({g.gl.LocalInitialName[_local_idx]})";
        // Underline width follows the name's preferred width. It is capped at the rect width when
        // the text overflows and raised to 120 when the text is narrower than that.
        if (textLocalName.preferredWidth > textLocalName.rectTransform.rect.width)
        {
            imageLine.rectTransform.sizeDelta = new Vector2(textLocalName.rectTransform.rect.width, 2f);
        }
        else if(textLocalName.preferredWidth < 120)
        {
            imageLine.rectTransform.sizeDelta = new Vector2(120f, 2f);
        }
        else
        {
            imageLine.rectTransform.sizeDelta = new Vector2(textLocalName.preferredWidth, 2f);
        }

        // 경제 텍스트
        textEconomy.text = $"{(int)(g.gl.RegionEconomy[_local_idx].value[0] * 100f)}";
        // The icon sits 10 units past the value text's preferred width, so it follows the number's
        // length.
        imageChange.rectTransform.anchoredPosition = new Vector2(textEconomy.preferredWidth + 10f, 0);
        imageChange.sprite = spriteChange[g.gl.RegionEconomy[_local_idx].trend[0] + 1];
    }
}
