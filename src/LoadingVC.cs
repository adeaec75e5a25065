/*
 * Spins a circle graphic clockwise at 240 degrees per second and fills a bar image to show
 * progress. Init shows the view and resets the bar, then updateLoadingProgress moves the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingVC : MonoBehaviour
{
    public Transform trCircle;
    public GameObject objBackground;
    public Image imageLoadingBar;

    private float rot;
    private float speed;
    
    void Awake()
    {
        rot = 0.0f;
        speed = 240.0f;
    }

    void Update()
    {
        rot -= speed * Time.deltaTime;
        // Wraps rot back into the 0 to 360 range, so -3 becomes 357.
        if(rot < 0.0f)
        {
            rot += 360.0f;
        }

        trCircle.rotation = Quaternion.Euler(0.0f, 0.0f, rot);
    }

    public void Init(bool show_background_img)
    {
        gameObject.SetActive(true);
        objBackground.SetActive(show_background_img);
        imageLoadingBar.fillAmount = 0.0f;
    }

    public void updateLoadingProgress(float progress)
    {
        // Clamp01 keeps the fill between 0 and 1 for out-of-range progress values.
        imageLoadingBar.fillAmount = Mathf.Clamp01(progress);
    }
}
