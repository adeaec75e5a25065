/*
 * Moves one ship along a port-to-port route using three ShipClone objects. Clone 0 follows the
 * route itself, and clones 1 and 2 follow copies of it shifted 267.8 units right and left on x.
 * Init must run first, because it creates the clones and arrays that every other method indexes.
 * Navigate fills route_points and, for multi-port courses, other_route_points, and it sets
 * move_speed; ChangeSpeed later recomputes that speed from the stored total_distance and ports.
 * Select draws the stored routes as VectorLines kept in route_lines, and Select(false) and
 * OnDestroy destroy them.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class Ship : MonoBehaviour {

	public const int Max_Ship_Clone_Num = 3;
	public const float Ship_Pos_Y = 4.0f;
	private const int Max_Route_Num = 4;

	public Transform prefabShipClone;
	public Transform prefabRepairIcon;
	public Transform prefabWaitingIcon;
	public Transform prefabStormIcon;

	private ShipClone[] ship_clones;

	private List<Vector3> route_points;
	/// <summary>
	/// One extra path per slot, filled only when a third port is given: slot 0 is the next leg,
	/// slot 1 the leg back to port_from, and slot 2 the leg between port[2] and port[3].
	/// </summary>
	private List<Vector3>[] other_route_points;
	private float total_distance;
	private float ship_speed;
	private float move_speed;
	/// <summary>
	/// port[0] and port[1] are the current leg; port[2] and port[3] hold -1 when unused.
	/// </summary>
	private int[] port;
	private int model;
	private bool is_touchable;
	private bool is_wake_showing;

	private List<Transform> event_icons;
	private ParticleSystem[] wake_effects;

	/// <summary>
	/// Slots 0-2 hold each clone's own route line, and slot i + 3 * (j + 1) holds clone i's copy of
	/// other_route_points[j], so 12 slots cover 3 clones by 4 routes.
	/// </summary>
	private VectorLine[] route_lines;

    #region property

    public float MoveSpeed
	{
		get{ return move_speed; }
	}

	public bool IsWakeShowing
	{
		get{ return is_wake_showing; }
	}

    #endregion


	public void Init(int model, bool is_touchable)
	{
		ship_clones = new ShipClone[Max_Ship_Clone_Num];

		route_points = new List<Vector3>();
		other_route_points = new List<Vector3>[Max_Ship_Clone_Num];
		for (int i=0; i<other_route_points.Length; i++) {
			other_route_points [i] = new List<Vector3> ();
		}

		route_lines = new VectorLine[Max_Ship_Clone_Num * Max_Route_Num];
		for (int i = 0; i < Max_Ship_Clone_Num * Max_Route_Num; i++) {
			route_lines [i] = null;
		}

		port = new int[Max_Route_Num];

		event_icons = new List<Transform> ();

		this.model = model;
		this.is_touchable = is_touchable;

		// create ship clones
		for (int i = 0; i < Max_Ship_Clone_Num; i++) {
			ship_clones [i] = CreateShipClone ();
		}

		// Every ParticleSystem under this object becomes a wake, including any inside the clones
		// created just above. Each is restyled and placed 0.8 units back on local z.
		wake_effects = GetComponentsInChildren<ParticleSystem> ();
		for (int i=0; i<wake_effects.Length; i++) {
			var module = wake_effects [i].main;
			module.startSize = 1.2f;
			module.startLifetime = 5;
			wake_effects [i].transform.localPosition = new Vector3(0,0,-0.8f);
		}
		ShowWakeEffect (false);
	}

	void OnDestroy()
	{
		for (int i = 0; i < Max_Ship_Clone_Num * Max_Route_Num; i++) {
			// Lines exist only after Select(true); slots without a live rectTransform are skipped.
			if (route_lines [i] != null && route_lines [i].rectTransform != null) {
				Destroy (route_lines [i].rectTransform.gameObject);
				route_lines [i] = null;
			}
		}
	}

	/// <summary>
	/// Starts a leg from port_from to port_to. start_offset is the fraction of the leg already
	/// covered, clamped to 0..1, and the two optional ports stay -1 for a single-leg course.
	/// </summary>
	public void Navigate(int port_from, int port_to, float _ship_speed, float start_offset, int port_to_next = -1, int port_to_next_2 = -1)
	{
		// disable ship clone 2 and 3
		for (int i = 1; i < Max_Ship_Clone_Num; i++) {
			ship_clones [i].gameObject.SetActive (false);
		}

		route_points.Clear ();
		for (int i = 0; i < other_route_points.Length; i++) {
			other_route_points [i].Clear ();
		}

		ship_speed = _ship_speed;

		port [0] = port_from;
		port [1] = port_to;
		port [2] = port_to_next;
		port [3] = port_to_next_2;

		int min;
		int max;
		bool reverse = false;
		// The route table is read with the smaller port first, so a leg toward a lower port is
		// read forward and then reversed.
		if (port_from < port_to) {
			min = port_from;
			max = port_to;
		} else {
			min = port_to;
			max = port_from;
			reverse = true;
		}

		for (int i = 0; i < g.gl.RoutePoints [min, max].Count; i++) {
			Vector3 route_point_pos = new Vector3 (g.gl.RoutePoints [min, max] [i].x, Ship_Pos_Y, g.gl.RoutePoints [min, max] [i].y);
			route_points.Add (route_point_pos);
		}

		if (reverse == true) {
			route_points.Reverse ();
		}

		total_distance = 0;
		for (int i = 0; i < route_points.Count - 1; i++) {
			total_distance += Vector3.Distance (route_points [i], route_points [i + 1]);
		}

		start_offset = Mathf.Clamp01 (start_offset);
		float tail_distance = total_distance * start_offset;

		move_speed = CalcCloneSpeed (ship_speed, total_distance, g.gl.RouteDistance[min,max]);

		// Find start body position
		float temp_distance = 0;
		// Walks the segments until it reaches the one containing tail_distance. Example: points at
		// x = 0, 10, 30 with offset 0.5 give tail 15; the first segment (10) is passed, then t =
		// (15 - 10) / 20 = 0.25 on the second, so the body starts at x = 15 with route_idx 1.
		int route_idx = 0;
		Vector3 start_pos_body = Vector3.zero;
		if (start_offset < 1) {
			for (int i = 0; i < route_points.Count - 1; i ++) {
				float temp_distance_2 = Vector3.Distance (route_points [i], route_points [i + 1]);
				if (temp_distance + temp_distance_2 < tail_distance) {
					temp_distance += temp_distance_2;
				} else {
					float t = (tail_distance - temp_distance) / temp_distance_2;
					start_pos_body = Vector3.Lerp (route_points [i], route_points [i + 1], t);
					route_idx = i;
					break;
				}
			}
		} else {
			// At offset 1 the body sits on the final point, with the last segment as route_idx.
			start_pos_body = route_points [route_points.Count - 1];
			route_idx = route_points.Count - 2;
		}

		ship_clones [0].Animate (route_points, route_idx, start_pos_body, move_speed);

		// Only the two endpoints decide which shifted copies run. A route reaching x < 0 gets the
		// +267.8 copy, one reaching x > 0 gets the -267.8 copy, and any multi-port course gets
		// both.
		float route_x_min = Mathf.Min (route_points[0].x, route_points[route_points.Count-1].x);
		float route_x_max = Mathf.Max (route_points[0].x, route_points[route_points.Count-1].x);
		if (route_x_min < 0 || port[2] >= 0) {
			const float offset_x = 267.8f;
			Vector3 start_pos_body_clone = start_pos_body + Vector3.right * offset_x;
			List<Vector3> route_points_clone_0 = new List<Vector3> ();
			for (int i = 0; i < route_points.Count; i ++) {
				Vector3 temp = route_points [i] + Vector3.right * offset_x;
				route_points_clone_0.Add (temp);
			}
			ship_clones [1].gameObject.SetActive (true);
			ship_clones [1].Animate (route_points_clone_0, route_idx, start_pos_body_clone, move_speed);
		}

		if (route_x_max > 0 || port[2] >= 0) {
			float offset_x = -267.8f;
			Vector3 start_pos_body_clone = start_pos_body + Vector3.right * offset_x;
			List<Vector3> route_points_clone_0 = new List<Vector3> ();
			for (int i = 0; i < route_points.Count; i ++) {
				Vector3 temp = route_points [i] + Vector3.right * offset_x;
				route_points_clone_0.Add (temp);
			}
			ship_clones [2].gameObject.SetActive (true);
			ship_clones [2].Animate (route_points_clone_0, route_idx, start_pos_body_clone, move_speed);
		}

		// The extra legs keep the table's lower-port-first order, because they are only drawn and
		// never animated.
		if (port[2] >= 0) {
			// next course
			if (port [1] < port [2]) {
				min = port [1];
				max = port [2];
			} else {
				min = port [2];
				max = port [1];
			}
			for (int i = 0; i < g.gl.RoutePoints [min, max].Count; i++) {
				Vector3 route_point_pos = new Vector3 (g.gl.RoutePoints [min, max] [i].x, Ship_Pos_Y, g.gl.RoutePoints [min, max] [i].y);
				other_route_points [0].Add (route_point_pos);
			}

			// prev course
			int idx4calc = (port [3] >= 0 ? 3 : 2);
			if (port [idx4calc] < port [0]) {
				min = port [idx4calc];
				max = port [0];
			} else {
				min = port [0];
				max = port [idx4calc];
			}
			for (int i = 0; i < g.gl.RoutePoints [min, max].Count; i++) {
				Vector3 route_point_pos = new Vector3 (g.gl.RoutePoints [min, max] [i].x, Ship_Pos_Y, g.gl.RoutePoints [min, max] [i].y);
				other_route_points [1].Add (route_point_pos);
			}
			if (port [3] >= 0) {
				// prev prev course
				if (port [2] < port [3]) {
					min = port [2];
					max = port [3];
				} else {
					min = port [3];
					max = port [2];
				}
				for (int i = 0; i < g.gl.RoutePoints [min, max].Count; i++) {
					Vector3 route_point_pos = new Vector3 (g.gl.RoutePoints [min, max] [i].x, Ship_Pos_Y, g.gl.RoutePoints [min, max] [i].y);
					other_route_points [2].Add (route_point_pos);
				}
			}
		}
	}

	public void UpdateClonePosition()
	{
		for (int i = 0; i < Max_Ship_Clone_Num; i++) {
			if (ship_clones [i].gameObject.activeSelf) {
				ship_clones [i].UpdatePosition ();
			}
		}
	}

	public void ChangeSpeed(float _ship_speed)
	{
		ship_speed = _ship_speed;
		// Reuses total_distance and ports from the last Navigate, so Navigate must have run first;
		// only active clones receive the new translation.
		move_speed = CalcCloneSpeed (ship_speed, total_distance, g.gl.RouteDistance[port[0],port[1]]);
		for (int i = 0; i < Max_Ship_Clone_Num; i++) {
			if (ship_clones [i].gameObject.activeSelf) {
				ship_clones [i].ChangeTranslation(move_speed);
			}
		}
	}

	/// <summary>
	/// Scales the speed by the drawn path length relative to the table distance, then divides by 8.
	/// Example: speed 16, path 30 and route distance 60 give 16 * 30 / 60 / 8 = 1.
	/// </summary>
	private float CalcCloneSpeed (float _ship_speed, float _total_distance, float route_distance)
	{
		return _ship_speed * _total_distance / route_distance / 8;
	}

	public void ShowEventIcon(bool show, int event_type = 0)
	{
		// Old icons are destroyed first, so each call leaves either no icons or one per active
		// clone.
		for (int i = event_icons.Count - 1; i >= 0; i--) {
			Destroy (event_icons [i].gameObject);
		}
		event_icons.Clear ();

		if (show) {
			Transform prefab = null;
			// event_type 1 picks the repair icon, and any other value picks the waiting icon.
			if (event_type == 1) {
				prefab = prefabRepairIcon;
			} else {
				prefab = prefabWaitingIcon;
			}
			for (int i = 0; i < Max_Ship_Clone_Num; i++) {
				if (ship_clones [i].gameObject.activeSelf) {
					Transform trans = Instantiate (prefab);
					trans.SetParent (ship_clones [i].transform, false);
					// The world rotation is reset so the icon ignores the clone's heading.
					trans.rotation = Quaternion.identity;
					event_icons.Add (trans);
				}
			}
		}
	}

	ShipClone CreateShipClone()
	{
		Transform trans = Instantiate (prefabShipClone);
		trans.SetParent (base.transform);
		ShipClone shipClone = trans.GetComponent<ShipClone>();
		shipClone.Init (model, is_touchable);
		return shipClone;
	}

	public void Select(bool selected)
	{
		if (selected) {
			for (int i = 0; i < Max_Ship_Clone_Num; i++) {
				// The route_lines[i] == null test keeps repeated selection from creating a second
				// line for the same clone.
				if (ship_clones [i].gameObject.activeSelf && route_lines [i] == null && ship_clones [i].RoutePoints != null) {
					float route_thick = 1.5f;
					route_lines [i] = new VectorLine ("Route", ship_clones [i].RoutePoints, null, route_thick, LineType.Continuous);
					route_lines [i].joins = Joins.Fill;
					route_lines [i].Draw3D ();

					if (port [2] >= 0) {
						for (int j = 0; j < other_route_points.Length; j++) {
							if (other_route_points [j].Count > 0) {
								// Example: clone 2's copy of other_route_points[1] goes to slot 2
								// + 3 * 2 = 8.
								int idx4lines = i + 3 * (j + 1);
								if (i == 0) {
									route_lines [idx4lines] = new VectorLine ("Route", other_route_points [j], null, route_thick, LineType.Continuous);
								} else {
									float offset_x;
									// Copies for clones 1 and 2 use the same shifts as their own
									// routes in Navigate.
									if (i == 1) {
										offset_x = 267.8f;
									} else {
										offset_x = -267.8f;
									}
									List<Vector3> clone_rout_points = new List<Vector3> ();
									for (int k = 0; k < other_route_points [j].Count; k++) {
										Vector3 temp = other_route_points [j] [k] + Vector3.right * offset_x;
										clone_rout_points.Add (temp);
									}
									route_lines [idx4lines] = new VectorLine ("Route", clone_rout_points, null, route_thick, LineType.Continuous);
								}
								route_lines [idx4lines].joins = Joins.Fill;
								route_lines [idx4lines].color = new Color (1, 1, 1, 0.2f);
								route_lines [idx4lines].Draw3D ();
							}
						}
					}
				}
			}
		} else {
			// Deselecting destroys every slot, both the main lines and the extra lines.
			for (int i = 0; i < Max_Ship_Clone_Num * Max_Route_Num; i++) {
				if (route_lines [i] != null) {
					Destroy (route_lines [i].rectTransform.gameObject);
					route_lines [i] = null;
				}
			}
		}
	}

	public Vector3 GetPosition()
	{
		// Clone 0 is the unshifted ship, so its position and forward vector stand for the whole
		// ship.
		return ship_clones [0].TR.position;
	}

	public List<Vector3> GetClonePosition()
	{
		List<Vector3> clone_pos = new List<Vector3> ();
		for (int i = 0; i < Max_Ship_Clone_Num; i++) {
			if (ship_clones [i].gameObject.activeSelf) {
				clone_pos.Add (ship_clones [i].TR.position);
			}
		}
		return clone_pos;
	}

	public Vector3 GetCloneDirection()
	{
		return ship_clones [0].TR.forward;
	}

	public void SetPosition(Vector3 pos)
	{
		// Places the ship without a route. Clone 1 goes 267.8 units toward the other side of x =
		// 0, so x = -10 gives 257.8, and clone 2 is hidden.
		pos.y = Ship_Pos_Y;
		ship_clones[0].TR.position = pos;

		Vector3 pos2 = pos;
		if (pos.x < 0) {
			pos2.x += 267.8f;
		}else{
			pos2.x -= 267.8f;
		}
		ship_clones[1].gameObject.SetActive (true);
		ship_clones[1].TR.position = pos2;

		ship_clones[2].gameObject.SetActive (false);
	}

	public int GetActiveCloneNum()
	{
		int active_num = 0;
		for (int i = 0; i < Max_Ship_Clone_Num; i++) {
			if (ship_clones [i].gameObject.activeSelf) {
				active_num++;
			}
		}
		return active_num;
	}

	public void ChangeCloneColor(Color color)
	{
		for (int i = 0; i < Max_Ship_Clone_Num; i++) {
			ship_clones [i].ChangeColor (color);
		}
	}

	public void ShowWakeEffect(bool show)
	{
		is_wake_showing = show;
		for (int i = 0; i < wake_effects.Length; i++) {
			wake_effects [i].gameObject.SetActive (show);
		}
	}

	public bool IsVisible()
	{
		// Checks all three clones, returning true on the first renderer that reports visible.
		for (int i = 0; i < Max_Ship_Clone_Num; i++) {
			if (ship_clones [i].IsRendererVisible ()) {
				return true;
			}
		}
		return false;
	}
}
