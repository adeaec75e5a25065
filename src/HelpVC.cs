/*
 * Fills a help panel from localized strings chosen by the global help index, then sizes and stacks
 * its text blocks and image frames inside a layer rect. Start calls updateView once, so the panel
 * shows the index that was set when it appeared. Index 1 shows a text, an image and a second text.
 * Index 8 shows three texts with two images between them. Every other index shows a single text,
 * and OnClose removes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpVC : MonoBehaviour
{

	public Text textTitle;
	public RectTransform rectLayer;
	/// <summary>
	/// Three text slots stacked top to bottom; slots a page does not use are set to an empty string
	/// rather than hidden.
	/// </summary>
	public Text[] textMessage = new Text[3];
	public Image[] imageFrame = new Image[2];
	/// <summary>
	/// Index 0 is drawn for help page 1; indices 1 and 2 fill the two frames of page 8.
	/// </summary>
	public Sprite[] spriteGraph = new Sprite[3];

	void Start()
	{
		updateView();
	}

	void updateView()
	{
		textTitle.text = g.sub_lang.getString("help_title");

		if (g.gl.HelpIdx == 1)
		{
			// Page 1's localized string takes one format argument, filled with the fixed value
			// 100.
			textMessage[0].text = string.Format(g.sub_lang.getString(string.Format("help_msg_{0}",g.gl.HelpIdx)), 100);
			textMessage[0].GetComponent<RectTransform>().sizeDelta = new Vector2(rectLayer.rect.width, textMessage[0].preferredHeight + 20.0f);

			imageFrame[0].sprite = spriteGraph[0];
			imageFrame[0].GetComponent<RectTransform>().sizeDelta = new Vector2(400.0f, 196.0f);
			imageFrame[0].gameObject.SetActive(true);

			// The second text goes below the first text and the image, with a 30 gap; a first text
			// of 120 and an image rect of 196 put it at y = -346.
			textMessage[1].rectTransform.localPosition = new Vector2(0.0f, -textMessage[0].preferredHeight - imageFrame[0].rectTransform.rect.height - 30.0f);
			textMessage[1].text = g.sub_lang.getString(string.Format("help_msg_{0}_1", g.gl.HelpIdx));
			textMessage[1].GetComponent<RectTransform>().sizeDelta = new Vector2(rectLayer.rect.width, textMessage[1].preferredHeight + 20.0f);

			// The layer height is the sum of the content heights plus a fixed margin of 200, so
			// the layer spans all the stacked content.
			rectLayer.sizeDelta = new Vector2(rectLayer.rect.width, textMessage[0].preferredHeight + 200.0f + imageFrame[0].rectTransform.rect.height + textMessage[1].preferredHeight);

			textMessage[2].text = string.Empty;
			imageFrame[1].gameObject.SetActive(false);
		}
		else if(g.gl.HelpIdx == 8)
		{
			textMessage[0].text = g.sub_lang.getString(string.Format("help_msg_{0}_0",g.gl.HelpIdx));
			textMessage[0].GetComponent<RectTransform>().sizeDelta = new Vector2(rectLayer.rect.width, textMessage[0].preferredHeight + 20.0f);

			imageFrame[0].sprite = spriteGraph[1];
			imageFrame[0].GetComponent<RectTransform>().sizeDelta = new Vector2(700.0f, 474.0f);
			imageFrame[0].gameObject.SetActive(true);

			textMessage[1].rectTransform.localPosition = new Vector2(0.0f, -textMessage[0].preferredHeight - imageFrame[0].rectTransform.rect.height - 30.0f);
			textMessage[1].text = g.sub_lang.getString(string.Format("help_msg_{0}_1",g.gl.HelpIdx));
			textMessage[1].GetComponent<RectTransform>().sizeDelta = new Vector2(rectLayer.rect.width, textMessage[1].preferredHeight + 20.0f);

			imageFrame[1].sprite = spriteGraph[2];
			imageFrame[1].GetComponent<RectTransform>().sizeDelta = new Vector2(700.0f, 310.0f);
			imageFrame[1].gameObject.SetActive(true);

			// The third text sits below both texts and both images, with a 60 gap, twice the
			// single gap used for the second text.
			textMessage[2].rectTransform.localPosition = new Vector2(0.0f, -textMessage[0].preferredHeight - imageFrame[0].rectTransform.rect.height - textMessage[1].preferredHeight - imageFrame[1].rectTransform.rect.height - 60.0f);
			textMessage[2].text = g.sub_lang.getString(string.Format("help_msg_{0}_2", g.gl.HelpIdx));
			textMessage[2].GetComponent<RectTransform>().sizeDelta = new Vector2(rectLayer.rect.width, textMessage[2].preferredHeight + 20.0f);

			// This is the page 1 sum extended with the second image and the third text; the 200
			// margin is still added only once.
			rectLayer.sizeDelta = new Vector2(rectLayer.rect.width, textMessage[0].preferredHeight + 200.0f + imageFrame[0].rectTransform.rect.height + textMessage[1].preferredHeight + imageFrame[1].rectTransform.rect.height + textMessage[2].preferredHeight);
		}
		else 
		{
			if (g.gl.HelpIdx == 4)
			{
				// Page 4 fills its count with 6 in multiplayer mode and 2 otherwise.
				if (g.gl.PlayMode == (int)Global.PLAY_MODE.MULTI_PLAY)
				{
					textMessage[0].text = string.Format(g.sub_lang.getString(string.Format("help_msg_{0}",g.gl.HelpIdx)), 6);
				}
				else
				{
					textMessage[0].text = string.Format(g.sub_lang.getString(string.Format("help_msg_{0}",g.gl.HelpIdx)), 2);
				}
			}
			else if(g.gl.HelpIdx == 7)
			{
				// Page 7 inserts the global bidding ship credit value.
				textMessage[0].text = string.Format(g.sub_lang.getString(string.Format("help_msg_{0}",g.gl.HelpIdx)), g.gl.BiddingUsedShipCredit);
			}
			else
			{
				textMessage[0].text = g.sub_lang.getString(string.Format("help_msg_{0}",g.gl.HelpIdx));
			}
				
			// The single-text layout pads by 50, not the 20 used on the multi-part pages.
			textMessage[0].GetComponent<RectTransform>().sizeDelta = new Vector2 (rectLayer.rect.width, textMessage[0].preferredHeight + 50.0f);

			// Unused slots are cleared and both frames are hidden, so nothing from another page's
			// layout stays visible.
			textMessage[1].text = string.Empty;
			textMessage[2].text = string.Empty;
			imageFrame[0].gameObject.SetActive(false);
			imageFrame[1].gameObject.SetActive(false);

			rectLayer.sizeDelta = new Vector2(rectLayer.rect.width, textMessage[0].preferredHeight + 200.0f);
		}

	}

	public void OnClose()
	{
		// Destroys the game object, not just this component, so the whole panel goes away.
		Destroy(this.gameObject);
	}
}
