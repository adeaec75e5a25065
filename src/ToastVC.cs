/*
 * Shows the localized text msg_<index> in a frame sized to the text plus 20 units of padding.
 * After 2 s it fades the CanvasGroup to 0.2 over 0.3 s, then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToastVC : MonoBehaviour
{
    public RectTransform rectTrFrame;
    public Text textMessage;
    
    private void Awake()
    {
        if (MessageVC.lang == null)
        {
            Destroy(gameObject);
            return;
        }
    }

    public void Show(int message_index)
    {
        textMessage.text = MessageVC.lang.getString(string.Format("msg_{0}", message_index));
        rectTrFrame.sizeDelta = new Vector2(textMessage.preferredWidth + 20f, textMessage.preferredHeight +20f);

        CanvasGroup CanvasGroup = GetComponent<CanvasGroup>();
        CanvasGroup.DOFade(0.2f, 0.3f).SetDelay(2f).OnComplete(OnClose);
    }

    void OnClose()
    {
        Destroy(gameObject);
    }
}
