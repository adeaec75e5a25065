/*
 * Start loads the company name and the two ship colours, packing each r, g, b triple into one int.
 * OnColor steps a colour through Palette. OnOk sends the trimmed name with both packed colours. On
 * success the colours are unpacked back into the user record. In the CompanyProfile scene the
 * Headquarter scene then loads; otherwise the money view refreshes and the window closes.
 * "exist_name" shows message 5 and keeps the window open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Company name and ship colours. It is the CompanyProfile scene's view for a new company, which
/// goes on to the Headquarter scene, and the in-game window "Subview/Option/CompanyProfile".
/// </summary>
public class CompanyProfile : NetworkObject
{
    // Colours the player cycles through, packed as r + g*256 + b*65536 like the server's.
    private static readonly int[] Palette = { 0xFFFFFF, 0x202020, 0x0000C8, 0x00A000, 0xC83200, 0x00C8FF, 0x800080, 0x0080FF };

    public Text textTitle;
    public InputField inputFieldCompanyName;
    public Image[] imageColor;

    private int[] color = new int[2];
    private string company_name;

    void Start()
    {
        textTitle.text = g.sub_lang.getString("company_name");
        inputFieldCompanyName.text = g.gl.User.company_name;
        for (int i = 0; i < 2; i++)
        {
            // For example, r 200, g 50 and b 0 pack to 200 + 50*256 + 0 = 13000.
            color[i] = g.gl.User.company_ship_color[i, 0] + g.gl.User.company_ship_color[i, 1] * 256 + g.gl.User.company_ship_color[i, 2] * 65536;
        }
        UpdateColor();
    }

    /// <summary>
    /// part 0 is the hull colour, 1 the funnel colour: each tap takes the palette's next colour.
    /// </summary>
    public void OnColor(int part)
    {
        // A colour not in Palette gives IndexOf -1, so the first tap moves to Palette[0]. After
        // the last entry it wraps back to the first.
        int idx = System.Array.IndexOf(Palette, color[part]);
        color[part] = Palette[(idx + 1) % Palette.Length];
        UpdateColor();
    }

    private void UpdateColor()
    {
        for (int i = 0; i < 2; i++)
        {
            // The low byte is red, the next green and the third blue; alpha is always 255.
            imageColor[i].color = new Color32((byte)(color[i] % 256), (byte)(color[i] / 256 % 256), (byte)(color[i] / 65536 % 256), 255);
        }
    }

    public void OnOk()
    {
        company_name = inputFieldCompanyName.text.Trim();
        // A blank name shows message 4 and nothing is sent.
        if (company_name.Length == 0)
        {
            ShowMessageBox(1, 4);
            return;
        }
        string req = string.Format("{0}` {1}` {2}` {3}` {4}` {5}",
                                    Global.GetRequestID(), company_name, color[0], color[1],
                                    g.gl.UserID, g.gl.Passwd);
        RequestToServer("company/update_company_profile.php", req);
    }

    public void OnClose()
    {
        // The window is reported to game_mgr by instance id before it is destroyed.
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }

    protected override void ResponseFromServer(string content)
    {
        string[] split = Regex.Split(content, "` ");
        if (split[split.Length - 1].Equals("update_company_profile_ok"))
        {
            // The stored name is the trimmed one that was sent, which may differ from the field's
            // text.
            g.gl.User.company_name = company_name;
            for (int i = 0; i < 2; i++)
            {
                g.gl.User.company_ship_color[i, 0] = color[i] % 256;
                g.gl.User.company_ship_color[i, 1] = (color[i] / 256) % 256;
                g.gl.User.company_ship_color[i, 2] = (color[i] / 65536) % 256;
            }
            // The active scene decides the path: first setup goes on to Headquarter, while the
            // in-game window just closes.
            if (SceneManager.GetActiveScene().name.Equals("CompanyProfile"))
            {
                SceneManager.LoadScene("Headquarter");
            }
            else
            {
                g.money_vc.UpdateView();
                OnClose();
            }
        }
        else if (content.Equals("exist_name"))
        {
            ShowMessageBox(1, 5);
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }
}
