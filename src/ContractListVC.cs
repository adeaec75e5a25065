using UnityEngine;

/// <summary>
/// Contract loading panel of the port, PortVC._ContractList, open while PortVC.show_contract_list
/// is set.
/// </summary>
public class ContractListVC : MonoBehaviour
{
    public ScrollViewController scrollView;

    /// <summary>
    /// Tapping the shipping arrow in the port calls this to load the ticked contracts.
    /// </summary>
    public void OnShipping()
    {
    }

    public void UpdateScrollView()
    {
        scrollView.UpdateScrollView();
    }
}
