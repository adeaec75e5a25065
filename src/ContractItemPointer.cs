/*
 * Holds inspector references to the texts and images of one contract item marker, with no
 * behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContractItemPointer : MonoBehaviour {

	public Text textContractItem;
	public Text textContractDestination;
	public Text textContractFareOrRemainMonth;
	public Text textContractTransportRate;
	
	public Image imageContractItem;
	public Image imageContractItemNationalFlag;
	public Image imageContractWarning;
}
