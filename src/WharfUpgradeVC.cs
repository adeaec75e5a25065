using UnityEngine;

/// <summary>
/// Wharf upgrade window, prefab "Subview/Port/WharfUpgradeVC", opened from the port detail window
/// for one wharf type.
/// </summary>
public class WharfUpgradeVC : MonoBehaviour
{
    [System.NonSerialized]
    public PortDetailVC _PortDetailVC;

    private int wharf_type;

    public void updateView(int type)
    {
        wharf_type = type;
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
