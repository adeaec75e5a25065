/*
 * Plays the splash on Awake: the background goes from black to white in 0.5 s, the logo fades in
 * over 1.5 s, holds for 0.8 s, and then the "Title" scene loads, about 2.8 s in all.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CompanyLogoVC : MonoBehaviour
{
    public Image imageBackground;
    public Image imageLogo;

    // Use this for initialization
    void Awake ()
    {
        // 색과 투명도 초기화
        imageBackground.color = Color.black;
        imageLogo.color = new Color(1f, 1f, 1f, 0f);

        // 트위닝
        Sequence sq = DOTween.Sequence();
        sq.Append(imageBackground.DOColor(Color.white, .5f))
            .Append(imageLogo.DOFade(1f, 1.5f))
            .AppendInterval(.8f)
            .AppendCallback(LoadTitle);
    }


    void LoadTitle ()
    {
        SceneManager.LoadScene("Title");
    }
}
