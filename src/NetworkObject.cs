/*
 * Base class for views that call the server. RequestToServer can show a connecting view and starts
 * the Request coroutine, which encodes the body with TGEncode, posts it as the form field "tgl" to
 * Global.IP plus the path, and retries failed attempts. The result then goes to the
 * ResponseFromServer or ResponseErrorFromServer overload chosen by whether the request index is 0
 * or more. Subclasses override these hooks, and the default error hooks show a message box. Each
 * object tracks at most one connecting view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GalroVo;

public class NetworkObject : BaseObject
{
    public const float Default_Timeout = 10.0f;                //the timeout as second
    private const int WWW_MaxRetryCount = 5;

    private GameObject connecting_vc;               //"connecting..." view

    /// <summary>
    /// Seconds an attempt may show zero progress before it is abandoned.
    /// </summary>
    private float www_timeout = NetworkObject.Default_Timeout;
    public void SetTimeout(float timeout)
    {
        this.www_timeout = timeout;
    }

    private IEnumerator Request(int _request_idx, string php_path, string body)
    {
        string url = Global.IP + php_path;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
        headers.Add("User-Agent", "ShipTycoon");
        
        //encryption
        string encoded_data = TGEncode.Encode(body);
        string data = "tgl=" + encoded_data;
        WWW www = null;
        // Each attempt builds a new WWW, and the timeout applies only while progress stays at
        // zero, so a slow transfer that is moving is not cut off.
        for (int i = 0; i < WWW_MaxRetryCount; ++i)
        {
            float start_time = Time.time;
            bool failed = false;
            www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(data), headers);
            while (!failed && !www.isDone)
            {
                if (www.progress <= float.Epsilon
                    && Time.time - start_time > this.www_timeout)
                {
                    if (www != null)
                    {
                        www.Dispose();
                        www = null;
                    }
                    failed = true;
                    break;
                }
                yield return null;
            }
            if (www == null || !string.IsNullOrEmpty(www.error))
            {
                failed = true;
            }
            // Every failed attempt, the last included, waits one second; five timeouts at the
            // default 10 s therefore take about 5 × (10 + 1) = 55 s before the error callback.
            if (failed)
            {
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                break;
            }
        }
        // The connecting view is closed on every outcome, before any callback runs.
        CloseConnectingVC();

        if (www == null || !string.IsNullOrEmpty(www.error))
        {
            // A null www can only come from the timeout branch, so it gets a fixed message.
            string error = (www == null ? "The request timed out" : www.error);

            if (_request_idx >= 0)
            {
                ResponseErrorFromServer(error, _request_idx);
            }
            else
            {
                ResponseErrorFromServer(error);
            }
        }
        else
        {
            string result = www.text;
            // In the Title scene this reply goes to the error hook like any other error; in any
            // other scene it logs the user out as a duplicate login and no response hook runs.
            if (result.Equals("userinfo_mismatch"))
            {
                if (SceneManager.GetActiveScene().name.Equals("Title"))
                {
                    if (_request_idx >= 0)
                    {
                        ResponseErrorFromServer(result, _request_idx);
                    }
                    else
                    {
                        ResponseErrorFromServer(result);
                    }
                }
                else
                {
                    g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.DUPLICATE_LOGIN);
                }
            }
            else
            {
                if (_request_idx >= 0)
                {
                    ResponseFromServer(result, _request_idx);
                }
                else
                {
                    ResponseFromServer(result);
                }
            }
        }
    }

    protected void RequestToServer(string php_file, string body, bool showConnectingVC = true, int _request_idx = -1)
    {
        if (showConnectingVC)
        {
            LoadConnectingVC();
        }
        StartCoroutine(Request(_request_idx, php_file, body));
    }

    protected virtual void ResponseFromServer(string content, int _request_idx) { }
    protected virtual void ResponseFromServer(string content) { }
    protected virtual void ResponseErrorFromServer(string error)
    {
        ShowNotConnectedMessage(error);
    }
    protected virtual void ResponseErrorFromServer(string error, int _request_idx)
    {
        ShowNotConnectedMessage(error);
    }
    
    protected virtual void ShowNetworkErrorMessage(string error)
    {
        // The error is wrapped in brackets, for example "timeout" becomes "[timeout]".
        string msg = string.Format ("[{0}]", error);
        ShowMessageBox(1, 0, msg, false);
    }
    protected virtual void ShowNotConnectedMessage(string error, bool change_view = false)
    {
        string msg = string.Format ("[{0}]", error);
        ShowMessageBox(1, 1, msg, change_view);
    }

    //connecting
    private void LoadConnectingVC()
    {
        // Reuses an existing connecting view, so several overlapping requests from one object
        // create only one.
        if (connecting_vc == null)
        {
            connecting_vc = GameObject.Instantiate(Resources.Load<GameObject>("Subview/Misc/ConnectingVC"));
        }
    }
    private void CloseConnectingVC()
    {
        if (connecting_vc != null)
        {
            Destroy(connecting_vc);
            connecting_vc = null;
        }
    }
}
