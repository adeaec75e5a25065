/*
 * A MonoBehaviour bridge between Unity and native iOS purchase code. The extern functions are
 * called directly. The public callback methods forward each result as a SendMessage on the same
 * transform, so the OnX handlers of sibling components receive it. GetInstance attaches this
 * component to the scene object named "InAppVC".
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace InAppPlugin.iOS
{
	public class iOSInApp : MonoBehaviour {
		
		/// <summary>
		/// Cached component, assigned only by GetInstance.
		/// </summary>
		private static iOSInApp _instance;
		
		//Initialization
		[DllImport("__Internal")]
		private static extern void iOSInAppInit(int _free_version);
		
		//OnBuy
		[DllImport("__Internal")]
		private static extern void iOSBuyItem(int product_idx);
		
		//Restore purchases
		[DllImport("__Internal")]
		private static extern void iOSRestoreCompletedTransactions();

		
		public static iOSInApp GetInstance(){
			
			if (_instance == null){
				
				GameObject go = GameObject.Find("InAppVC");
				
				// When no object has that name, the miss is logged and null is returned. The find
				// is retried on the next call.
				if (go != null){
					_instance = go.AddComponent<iOSInApp> ();
				} else {
					Debug.Log ("obj null");
				}
			}
			return _instance;
		}
		
		
		public void InAppInit () 
		{
			// Always passes 0 as the _free_version argument.
			iOSInAppInit(0);
		}
		public void FailedInAppInit()
		{
			// DontRequireReceiver keeps SendMessage from logging an error when no component
			// defines the handler.
			this.transform.SendMessage("OnInitFailed", SendMessageOptions.DontRequireReceiver); //SendMessage
		}
		
		public void BuyItem (int product_idx) 
		{
			iOSBuyItem(product_idx);
		}

		public void RestoreCompletedTransactions()
		{
			iOSRestoreCompletedTransactions();
		}
		
		public void ResultRestoreItem (string strRestoreItemId) 
		{
			Debug.Log ("ResultRestoreItem " + strRestoreItemId);
		}
		
		public void TimerFired()
		{
			this.transform.SendMessage("OnTimerFired", SendMessageOptions.DontRequireReceiver); //SendMessage
		}
		
		public void ProductsRequest(string price)
		{
			this.transform.SendMessage("OnPriceReceived", price, SendMessageOptions.DontRequireReceiver); //SendMessage
		}
		
		public void PurchasedTransaction(string jsonReceipt)
		{
			this.transform.SendMessage("OnPurchased", jsonReceipt, SendMessageOptions.DontRequireReceiver); //SendMessage
		}

		public void FailedTransaction(string error)
		{
			// The error text is not forwarded, so OnFailed is called without an argument.
			this.transform.SendMessage("OnFailed", SendMessageOptions.DontRequireReceiver); //SendMessage
		}
	}
}
