/*
 * Moves a ship sprite along a polyline of route points in the x/z plane, one segment at a time.
 * Animate picks the starting segment, MoveByStep aims the ship and builds that segment's bounding
 * rectangle, and each UpdatePosition call advances the ship until it leaves the rectangle, then
 * carries it onto the next segment or stops at the last point.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipClone : MonoBehaviour {

	Transform tr;
	List<Vector3> route_points;
	int start_point_idx;
	bool is_moving;
	Vector3 translation;
	/// <summary>
	/// Current segment bounds packed as (min x, max x, min z, max z).
	/// </summary>
	Vector4 move_rect;
	float move_speed;
	SpriteRenderer sprite_renderer;


	public Transform TR {
		get{ return tr; }
	}
	public List<Vector3> RoutePoints {
		get{ return route_points; }
	}


	/// <summary>
	/// Must run before Animate, since it caches the transform and renderer the other methods use.
	/// </summary>
	public void Init(int model, bool is_touchable) {
		tr = this.transform;
		sprite_renderer = GetComponentInChildren<SpriteRenderer> ();
		sprite_renderer.sprite = g.gl.GetShipTopSprite (model);
		this.enabled = false;
		if (is_touchable == false) {
			GetComponent<BoxCollider> ().enabled = false;
		}
	}
	public void UpdatePosition() {
		if (is_moving) {
			tr.position += translation * GameTimer.GetGameSpeed () * Time.deltaTime;
			if (IsPointGetOutOfRect (tr.position, move_rect)) {
				// A next segment exists only while two points follow start_point_idx.
				if (start_point_idx < route_points.Count - 2) {
					// Overshoot carries over: segment (0,0,0) to (10,0,0), next point (10,0,10),
					// ship at (12,0,0) gives dist 2 and position (10,0,2).
					float dist = Vector3.Distance (route_points [start_point_idx + 1], tr.position);
					Vector3 direction = (route_points [start_point_idx + 2] - route_points [start_point_idx + 1]).normalized;
					tr.position = route_points[start_point_idx + 1] + direction * dist;
					start_point_idx++;
					MoveByStep ();
				}
				else {
					// On the last segment the ship snaps exactly onto the final point.
					is_moving = false;
					this.enabled = false;
					tr.position = route_points [start_point_idx + 1];
				}
			}
		}
	}
	/// <summary>
	/// points needs at least _start_point_idx + 2 entries; the list reference is kept, not copied.
	/// </summary>
	public void Animate(List<Vector3> points, int _start_point_idx, Vector3 start_position, float _move_speed) {
		this.enabled = true;
		route_points = points;
		tr.position = start_position;
		start_point_idx = _start_point_idx;
		move_speed = _move_speed;
		MoveByStep ();
		is_moving = true;
	}
	void MoveByStep() {
		Vector3 look_at = route_points [start_point_idx + 1];
		tr.LookAt (look_at);
		translation = tr.forward * move_speed;
		move_rect.x = Mathf.Min (route_points [start_point_idx].x, route_points [start_point_idx + 1].x);
		move_rect.y = Mathf.Max (route_points [start_point_idx].x, route_points [start_point_idx + 1].x);
		move_rect.z = Mathf.Min (route_points [start_point_idx].z, route_points [start_point_idx + 1].z);
		move_rect.w = Mathf.Max (route_points [start_point_idx].z, route_points [start_point_idx + 1].z);
	}
	public void ChangeTranslation(float _move_speed) {
		move_speed = _move_speed;
		// Keeps the current heading and rescales only its length.
		translation = translation.normalized * move_speed;
	}


	bool IsPointGetOutOfRect(Vector3 point, Vector4 rect) {
		if (point.x < rect.x || point.x > rect.y ||
		    point.z < rect.z || point.z > rect.w) {
			return true;
		}
		return false;
	}
	public bool IsRendererVisible() {
		return sprite_renderer.isVisible;
	}
	public void ChangeColor(Color color) {
		sprite_renderer.color = color;
	}
}
