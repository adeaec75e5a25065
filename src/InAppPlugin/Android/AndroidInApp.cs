/*
 * Connects in-app purchasing to the Android activity. Start starts a 40-second timeout and asks
 * the Java side for product info, passing the user ID. The public unity* methods receive the
 * results: they stop the timeout where relevant and pass each outcome on to components on the same
 * GameObject through SendMessage.
 */
using UnityEngine;
using System.Collections;

namespace InAppPlugin.Android{
	public class AndroidInApp : MonoBehaviour
	{
		void Start()
		{
			// If neither unityInAppInfo nor unityInAppInfoFail runs within 40 seconds,
			// OnTimerFired is sent instead.
			StartCoroutine ("RequestTimer");

			string userID = string.Empty;
			if (g.gl != null) {
				userID = g.gl.UserID;
			}

			AndroidManager.curActivity.Call ("javaInAppInfo",new object[]{ userID });
		}

		public void BuyItem(int product_idx)
		{
			AndroidManager.curActivity.Call ("javaInAppPurchase", new object[]{ product_idx});
		}

		IEnumerator RequestTimer(){
			yield return new WaitForSeconds (40f);
			transform.SendMessage ("OnTimerFired", SendMessageOptions.DontRequireReceiver);
		}

		public	void	unityInAppInfo(string price){
			// Stopping by name works only because the coroutine was started by its string name.
			StopCoroutine ("RequestTimer");
			transform.SendMessage("OnPriceReceived",price, SendMessageOptions.DontRequireReceiver);
		}

		public	void	unityInAppInfoFail(){
			StopCoroutine ("RequestTimer");
			transform.SendMessage("OnInitFailed", SendMessageOptions.DontRequireReceiver);
		}

		public	void	unityInAppPurchase(string data){
			transform.SendMessage ("OnPurchased_Android", data, SendMessageOptions.DontRequireReceiver);
		}

		public	void	unityInAppPurchaseFail(){
			transform.SendMessage ("OnFailed", SendMessageOptions.DontRequireReceiver);
		}		
	}

}
