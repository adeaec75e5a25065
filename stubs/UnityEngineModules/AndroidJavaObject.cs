// Stand-in for UnityEngine's AndroidJavaObject: the game's Android Java activity (billing, answering as the Java side would through UnitySendMessage; local notifications do nothing).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // The Java side sends its billing answers to this object (InAppVC names its object so).
        private const string InAppReceiver = "InAppVC";

        // The pack prices answered to javaInAppInfo: a status, then one price per pack.
        private const string InAppPrices = "0` $0.99` $4.99` $9.99` $19.99` $49.99` $99.99";

        private static string next_purchase_receipt;

        public AndroidJavaObject(string className, params object[] args)
        {
        }

        // For a test only: the next javaInAppPurchase succeeds with this receipt
        // ("signature` signed_data` payload") instead of answering unpaid.
        public static void SucceedNextPurchase(string receipt)
        {
            next_purchase_receipt = receipt;
        }

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "javaInAppInfo":
                    SendToUnity(InAppReceiver, "unityInAppInfo", InAppPrices);
                    break;
                case "javaInAppPurchase":
                    if (next_purchase_receipt != null)
                    {
                        string receipt = next_purchase_receipt;
                        next_purchase_receipt = null;
                        SendToUnity(InAppReceiver, "unityInAppPurchase", receipt);
                    }
                    else
                    {
                        SendToUnity(InAppReceiver, "unityInAppPurchaseFail", null);
                    }
                    break;
            }
        }

        private static void SendToUnity(string objectName, string methodName, string message)
        {
            GameObject receiver = GameObject.Find(objectName);
            if (receiver == null)
            {
                return;
            }
            if (message == null)
            {
                receiver.SendMessage(methodName, SendMessageOptions.RequireReceiver);
            }
            else
            {
                receiver.SendMessage(methodName, message, SendMessageOptions.RequireReceiver);
            }
        }
    }
}
