using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Departure panel of the port, PortVC._CastOff. selected_to_port_idx is the chosen destination;
/// while it equals g.gl.SelectedPortIdx no destination is chosen.
/// </summary>
public class CastOffVC : MonoBehaviour
{
    public Button buttonMap;
    public Text textToPort;

    [HideInInspector]
    public int selected_to_port_idx = -1;

    public void updateView(int port)
    {
        selected_to_port_idx = port;
        if (port == g.gl.SelectedPortIdx)
            textToPort.text = string.Empty;
        else
            textToPort.text = g.gl.PortInfo[port].name;
    }
}
