/*
 * Shows a localized processing message, counts down from 0:20 to 0:01 in one-second steps, then
 * calls UpdatePlayTimeAndRelogin on the shared timer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class GameEndProcessingVC: MonoBehaviour
{
	public Text textProcessing;
	public Text textRemainingTime;

	void Awake ()
	{
		textProcessing.text = g.sub_lang.getString ("game_end_processing");
		StartCoroutine ("CountRemainingTime");
	}

	private IEnumerator CountRemainingTime ()
	{
		int i = 20;
		while (i > 0)
		{
			textRemainingTime.text = string.Format("0:{0:00}", i);
			yield return new WaitForSeconds (1f);
			i--;
		}
		g.game_timer.UpdatePlayTimeAndRelogin ();
	}
}
