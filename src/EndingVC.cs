/*
 * Plays the end-of-game sequence. It hides the money and port views and switches the port to
 * ending mode. It then cycles the port camera through twelve fixed shots with a fade between each,
 * while a credit list scrolls upward. The credit list is built from the player's ships, sorted by
 * type and then dwt, and from the ports that have a branch. When the scroll finishes, the Next
 * button appears and the user can scroll by hand. Next stops both coroutines, shows the money view
 * again and loads GameMain.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class EndingVC : MonoBehaviour
{
	/// <summary>
	/// One credit row. type selects the kind of row built in initEndingCreditContents: 0 for the
	/// fixed rows, 1 for a ship, 2 for a port. arg is the value for that kind: a ship index for
	/// type 1 and a port index for type 2.
	/// </summary>
	public struct ending_credit_unit
	{
		public int type;
		public int arg;
	}
	/// <summary>
	/// Highest cut index. endingCameraPos and endingCameraAngle hold 12 entries, indices 0 through
	/// 11, so cutIdx must not pass this value.
	/// </summary>
	private const int LAST_OF_CUT_IDX = 11;
	
	public Image frameFade;
	public ScrollViewController scrollView;
	public Button buttonNext;
	
	public RectTransform rectLogo;
	public Text textThanks;

	public Sprite[] spriteShipIcon;
	
	public List<ending_credit_unit> EndingCreditList = new List<ending_credit_unit>();
	
	private int cutIdx;
	/// <summary>
	/// EndingStart advances only when time_count exceeds this, so with one-second ticks each cut
	/// stays on screen for about four ticks.
	/// </summary>
	private int cutTime = 3;

	private Vector3[] endingCameraPos = new Vector3[12];
	private Vector3[] endingCameraAngle = new Vector3[12];
	
	private int lastCutIdx = LAST_OF_CUT_IDX;
	
	private float endingLength = 0;
	/// <summary>
	/// Units added to the scroll layer's y on each 0.02 second step of ScrollingView.
	/// </summary>
	private float scrollUpSpeed = 3;
	
	private bool isScroll = false;
	private float screenSizeHeight;
	
	[HideInInspector]public bool isEnding;
	
	private GameObject _PortCamera;
	private int time_count;
	
	/// <summary>
	/// Order matters here. The camera data must exist before ChangeCameraView shows cut 0, and the
	/// credit list must be filled before scrollView.Init and setScrollAnimation read its count.
	/// </summary>
	void Start ()
	{
		buttonNext.gameObject.SetActive(false);
		
		g.ending_vc = this;

		g.money_vc.gameObject.SetActive(false);
		g.port_vc.gameObject.SetActive(false);

		_PortCamera = g.port_vc._PortCameraManager.gameObject;
		initEndingCameraData();
		
		g.port_vc._PortManager.SetEndingMode();
		
		cutIdx = 0;
		
		ChangeCameraView();
		
		initEndingCreditContents();
		scrollView.Init(this, 20, EndingCreditList.Count, GetOrder());
		
		isEnding = true;
		StartCoroutine("EndingStart");
		setScrollAnimation();
	}

	private void initEndingCameraData()
	{
		endingCameraPos[0] = new Vector3(-27, 62, 913);
		endingCameraAngle[0] = new Vector3(0, 288, 0);
		
		endingCameraPos[1] = new Vector3(116, 89, 376);
		endingCameraAngle[1] = new Vector3(-13, 74, 0);
		endingCameraPos[2] = new Vector3(21, 56, -125);
		endingCameraAngle[2] = new Vector3(8, 115, 0);
		endingCameraPos[3] = new Vector3(158, 94, -665);
		endingCameraAngle[3] = new Vector3(-13, 250, 0);
		
		endingCameraPos[4] = new Vector3(-368, 12, 852);
		endingCameraAngle[4] = new Vector3(34, 136, 0);
		endingCameraPos[5] = new Vector3(-350, 2, 685);
		endingCameraAngle[5] = new Vector3(45, 122, 0);
		endingCameraPos[6] = new Vector3(-150, 119, 645);
		endingCameraAngle[6] = new Vector3(-27, 128, 0);
		endingCameraPos[7] = new Vector3(-170, 37, 489);
		endingCameraAngle[7] = new Vector3(22, 136, 0);
		endingCameraPos[8] = new Vector3(-248, 2, 900);
		endingCameraAngle[8] = new Vector3(39, 332, 0);
		
		endingCameraPos[9] = new Vector3(-16, 7, -704);
		endingCameraAngle[9] = new Vector3(36, 131, 0);
		endingCameraPos[10] = new Vector3(-102, 50, 790);
		endingCameraAngle[10] = new Vector3(17, 160, 0);
		endingCameraPos[11] = new Vector3(-442, 140, 862);
		endingCameraAngle[11] = new Vector3(39, 129, 0);

	}
	
	private void initEndingCreditContents()
	{
		EndingCreditList.Clear();
		ending_credit_unit unit;
		
		unit = new ending_credit_unit();
		unit.type = 0;
		unit.arg = 1;
		EndingCreditList.Add( unit );

		int ship_num = g.gl.User.ship_num;
		if (ship_num > 0)
		{
			int[] c_num = new int[6];
			int[] order = new int[ship_num];
			int[] order2 = new int[ship_num];
			for (int i=0; i<5; i++)
			{
				c_num[i] = 0;
			}
			for (int j=0; j<ship_num; j++)
			{
				order[j] = 0;
				order2[j] = 0;
			}

			// The first pass ranks ships by dwt: for each pair, the larger dwt gets a point, and
			// ties go to the later index, so order[i] ends as a distinct rank from 0 to
			// ship_num-1. Adding type*ship_num then makes each key sort by ship type first and dwt
			// second. c_num counts ships per type.
			for (int ii=0; ii<ship_num-1; ii++)
			{
				for (int jj=ii+1; jj<ship_num; jj++)
				{
					if (g.gl.UserShip[ii].dwt > g.gl.UserShip[jj].dwt)
					{
						order[ii]++;
					}
					else
					{
						order[jj]++;
					}
				}
				order[ii] += g.gl.ShipInfo[g.gl.UserShip[ii].model].type * ship_num;
				c_num[ g.gl.ShipInfo[g.gl.UserShip[ii].model].type ]++;
			}
			order[ship_num-1] += g.gl.ShipInfo[g.gl.UserShip[ship_num-1].model].type * ship_num;
			c_num[ g.gl.ShipInfo[g.gl.UserShip[ship_num-1].model].type ]++;
			
			// The second pass ranks those keys the same way, and the loop after it inverts the
			// ranks so order[k] becomes the ship index at sorted position k. Example: types
			// [1,0,1] and dwt [500,300,800] give ranks [1,0,2], keys [4,0,5], order2 [1,0,2] and a
			// final order of [1,0,2].
			for (int a=0; a<ship_num-1; a++)
			{
				for (int b=a+1; b<ship_num; b++)
				{
					if (order[a] > order[b])
					{
						order2[a]++;
					}
					else
					{
						order2[b]++;
					}
				}
			}
			for (int c=0; c<ship_num; c++)
			{
				order[ order2[c] ] = c;
			}
			
			for (int j = 0; j < ship_num; j++)
			{
				unit.type = 1;
				unit.arg = order[j];
				EndingCreditList.Add( unit );
				// A type 0, arg 0 row follows the last ship of each type 0 to 4, found from
				// cumulative counts. In the example, c_num[0]=1 and c_num[1]=2, so these rows go
				// in after sorted positions 0 and 2.
				if (j==c_num[0]-1 || j==c_num[0] + c_num[1]-1 || j==c_num[0] + c_num[1] + c_num[2]-1 || j==c_num[0] + c_num[1] + c_num[2] + c_num[3]-1 || j==c_num[0] + c_num[1] + c_num[2] + c_num[3] + c_num[4]-1)
				{
					unit.type = 0;
					unit.arg = 0;
					EndingCreditList.Add( unit );
				}
			}
		}

		unit.type = 0;
		unit.arg = 0;
		EndingCreditList.Add( unit );
		EndingCreditList.Add( unit );
		EndingCreditList.Add( unit );
		
		unit.type = 0;
		unit.arg = 2;
		EndingCreditList.Add( unit );
		
		// Only ports with branch above zero get a type 2 row.
		for (int i = 0; i < Global.PortNum; i++)
		{
			if (g.gl.UserPort[i].branch > 0)
			{
				unit.type = 2;
				unit.arg = i;
				EndingCreditList.Add( unit );
			}
		}
	}
	
	/// <summary>
	/// Ticks once a second. On the tick where time_count passes cutTime, it steps cutIdx and runs a
	/// 0.5 s fade out, the camera swap in the callback, then a 0.5 s fade in, so ChangeCameraView
	/// reads the already incremented cutIdx. Once cutIdx reaches lastCutIdx, it clears isEnding and
	/// the loop exits.
	/// </summary>
	IEnumerator EndingStart()
	{
		while(isEnding)
		{
			if (cutIdx < lastCutIdx)
			{
				time_count ++;
				if (time_count > cutTime)
				{
					cutIdx ++;
					time_count = 0;
					
					Sequence seq = DOTween.Sequence();
					seq.Append(frameFade.DOFade(1, 0.5f))
					   .AppendCallback(ChangeCameraView)
					   .Append(frameFade.DOFade(0, 0.5f));
	
					yield return new WaitForSeconds(1f);
				}
				else
				{
					yield return new WaitForSeconds(1f);
				}
			}
			else
			{
				isEnding = false;
				yield return new WaitForSeconds(1f);
			}
		}
	}
	
	private void setScrollAnimation()
	{
 		isScroll = true;
		screenSizeHeight = scrollView.GetComponent<RectTransform>().rect.height;
		
		// Content height is one more than the row count times the unit height plus 2, plus one
		// screen height so the last row can scroll into view. Example: rows 40 high, 30 entries
		// and a 600 screen give 42*31+600 = 1902.
		endingLength = (scrollView.prefabUnit.GetComponent<RectTransform>().rect.height + 2) * (EndingCreditList.Count+1) + screenSizeHeight;

		scrollView.rectTrScrollLayer.sizeDelta = new Vector2 (scrollView.rectTrScrollLayer.rect.width, endingLength);
		// Starting one screen height down puts the first row just below the visible area.
		scrollView.rectTrScrollLayer.anchoredPosition = new Vector2(0, -screenSizeHeight);
		
		rectLogo.anchoredPosition = new Vector2(0, (screenSizeHeight / 2) - 30);
		
		textThanks.text = g.sub_lang.getString("thanks");
		
		isScroll = true;
		StartCoroutine("ScrollingView");
	}
	
	/// <summary>
	/// Moves the layer up 3 units every 0.02 s until y reaches endingLength minus the screen
	/// height. In the example above that is from -600 to 1302, about 634 steps. It then shows the
	/// Next button and enables vertical dragging with elastic movement.
	/// </summary>
	IEnumerator ScrollingView()
	{
		while(isScroll)
		{
			yield return new WaitForSeconds(0.02f);
			if (scrollView.rectTrScrollLayer.anchoredPosition.y < endingLength - screenSizeHeight)
			{
				scrollView.rectTrScrollLayer.anchoredPosition = new Vector2(scrollView.rectTrScrollLayer.anchoredPosition.x, scrollView.rectTrScrollLayer.anchoredPosition.y + scrollUpSpeed);
			}
			else
			{
				buttonNext.gameObject.SetActive(true);
				scrollView.GetComponent<ScrollRect>().vertical = true;
				scrollView.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;

				isScroll = false;
			}
		}
	}
	
	private void ChangeCameraView()
	{
		_PortCamera.transform.position = endingCameraPos[cutIdx];
		_PortCamera.transform.eulerAngles = endingCameraAngle[cutIdx];
	}
		
	/// <summary>
	/// Returns the identity order 0..Count-1, so the scroll view lists credits in the order they
	/// were added.
	/// </summary>
	private int[] GetOrder()
	{
		int[] order = new int[EndingCreditList.Count];
		int elmentCount = EndingCreditList.Count;
		
		for (int i=0; i<order.Length; i++)
		{
			order[i] = 0;
		}

		for (int i=0; i<elmentCount; i++)
		{
			order[ i ] = i;
		}
		return order;
	}
	
	/// <summary>
	/// Both coroutines were started by name, so stopping them by name works. The money view hidden
	/// in Start is shown again before GameMain loads.
	/// </summary>
	public void Next()
	{
		StopCoroutine("EndingStart");
		StopCoroutine("ScrollingView");
		
		g.money_vc.gameObject.SetActive(true);

		SceneManager.LoadScene("GameMain");
	}
}
