/*
 * Places port dots on the mini map, draws a sailing route between two ports and zooms and pans the
 * map to fit it. Port world x/z positions are multiplied by map_scale into map units, and
 * route_points and the markers use those same units. ShowSailRoute calls StartNavigation first to
 * fill route_points, then SetCameraPosition and ShowRouteLine, which both read that list. map_zoom
 * starts at Max_Zoom and SetCameraPosition only ever lowers it, so the zoom never grows back for
 * later routes on the same instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class PortMiniMapManager : MonoBehaviour {

	public Transform prefabCityDot;
	public Transform[] worldMaps;
	public RectTransform rectMap;
	public RectTransform rectCurrentPort;

	const float Min_Zoom = 1f;
	const float Max_Zoom = 3.5f;

	List<Vector2> route_points;  // highlight route for start_city, destination
	VectorLine route_line;
	float map_scale;
	float map_zoom = Min_Zoom;
	float mapImageSizeWidth = 330f;
	float mapImageSizeHeight = 200f;

	void Awake() {
		initMapScale ();
		InitPortDot ();
		if (g.gl.SelectedPortIdx >= 0) {
			ShowSelectedPort (g.gl.SelectedPortIdx);
		}
	}

	void initMapScale(){
		// 330 / 267.8 gives about 1.232, so a port at world x = 100 lands at about 123.2 on the
		// map.
		map_scale = mapImageSizeWidth / 267.8f;
		// Starts at the largest zoom so that the first fitted route can only reduce it.
		map_zoom = Max_Zoom;
	}

	void InitPortDot(){
		for(int i=0; i<Global.PortNum; i++){
			if( g.gl.PortInfo[i].exist == 1 ){
				// World z becomes map y; height is dropped.
				Vector2 fl = new Vector2( g.gl.PortInfo[i].position.x * map_scale, g.gl.PortInfo[i].position.z * map_scale );  

				Transform new_dot = Instantiate(prefabCityDot);
				new_dot.name = i.ToString();
				new_dot.position = fl;  // Vector3
				// With worldPositionStays false, the position set above acts as the local position
				// inside the parent.
				new_dot.SetParent( worldMaps[1], false );

				Transform new_dot2 = Instantiate(prefabCityDot);
				new_dot2.name = i.ToString();
				new_dot2.position = fl;  // Vector3
				// The second copy goes to worldMaps[2] for negative x and to worldMaps[0]
				// otherwise.
				if (fl.x < 0) {
					new_dot2.SetParent (worldMaps[2], false);
				} else {
					new_dot2.SetParent (worldMaps[0], false);
				}
			}
		}
	}

	public void ShowRouteLine(bool show) {
		if (show) {
			// A line is only built when none exists, so drawing a new route needs a call with
			// false first, as ShowSailRoute does.
			if ( route_line == null) {
				// The width shrinks as zoom grows, e.g. 2.0 at zoom 1 and about 0.57 at 3.5.
				float weight = 2.0f * (1.0f / map_zoom);
				route_line = new VectorLine("Route", route_points, null, weight, LineType.Continuous);
				route_line.joins = Joins.Fill;
				route_line.Draw ();
				// The line is reparented and its scale and offset reset so its points share the
				// dots' coordinate space.
				route_line.rectTransform.SetParent( worldMaps[1].transform );
				route_line.rectTransform.localScale =  Vector2.one;
				route_line.rectTransform.localPosition = Vector2.zero;
			}
		} else {
			if( route_line != null ) {
				Destroy( route_line.rectTransform.gameObject );
				route_line = null;
			}
		}
	}

	public void StartNavigation( int start_city, int dest_city ) {
		int idx_1, idx_2;
		// The smaller index always comes first, so either travel direction reads the same stored
		// route.
		if ( start_city < dest_city ) {
			idx_1 = start_city;	idx_2 = dest_city;
		} else {
			idx_1 = dest_city;  idx_2 = start_city;
		}

		List<Vector2> temp_list = new List<Vector2>();
		for ( int i = 0; i < g.gl.RoutePoints[idx_1,idx_2].Count; ++i ) {
			Vector2 fl = new Vector2(g.gl.RoutePoints[idx_1,idx_2][i].x*map_scale, g.gl.RoutePoints[idx_1,idx_2][i].y*map_scale);
			temp_list.Add( fl );
		}
		route_points = temp_list;
		// The current-port marker goes to the route's first point when the lower index is the
		// selected port, otherwise to its last point.
		if (idx_1 == g.gl.SelectedPortIdx) {
			rectCurrentPort.localPosition = new Vector2(route_points[0].x, route_points[0].y);
		} else {
			rectCurrentPort.localPosition = new Vector2(route_points[route_points.Count-1].x, route_points[route_points.Count-1].y);
		}
	}

	public void SetCameraPosition(int start_city_idx, int dest_city_idx) {
		// Finds the bounding box of all route points, starting from the first point.
		float min_x = route_points[0].x;
		float max_x = route_points[0].x;
		float min_y = route_points[0].y;
		float max_y = route_points[0].y;
		for (int i = 1; i < route_points.Count; ++i) {
			float x = route_points[i].x;
			float y = route_points[i].y;
			if ( x < min_x ) {
				min_x = x;
			} else if ( x > max_x ) {
				max_x = x;
			}
			if ( y < min_y ) {
				min_y = y;
			} else if ( y > max_y ) {
				max_y = y;
			}
		}
		Vector2 min_point = new Vector2 (min_x, min_y);
		Vector2 max_point = new Vector2 (max_x, max_y);
		
		// The centre is negated so that moving the map by it brings the route's middle to the
		// origin.
		Vector2 center_point = new Vector2 (-(min_point.x+max_point.x)/2, -(min_point.y+max_point.y)/2);

		float diff_x = Mathf.Abs(min_point.x - max_point.x);
		float diff_y = Mathf.Abs(min_point.y - max_point.y);
		float max_length = 1;
		float temp_zoom;
		if ( diff_x > diff_y ) {
			max_length = diff_x;
			float expand_space = 0f;
			// For a nearly square box, e.g. diff_x 100 and diff_y 90, the ratio 0.9 gives 0.1 *
			// 330 = 33 extra margin, so temp_zoom = (330 - 100 - 33) / 100 = 1.97.
			if( diff_y/diff_x > 0.8f ){
				expand_space = (1-(diff_y/diff_x))*mapImageSizeWidth;
			}
			temp_zoom = (mapImageSizeWidth-100-expand_space)/ max_length;
		} else {
			max_length = diff_y;
			temp_zoom = (mapImageSizeHeight-100)/ max_length;
		}

		// The zoom is only lowered, then clamped to the range 1 to 3.5.
		if( temp_zoom < map_zoom ) {
			map_zoom = temp_zoom;
		}
		if( map_zoom > Max_Zoom ) {
			map_zoom = Max_Zoom;
		}
		else if( map_zoom < Min_Zoom ) {
			map_zoom = Min_Zoom;
		}

		int need_zoom_out = 0;
		//check Boundary
		for ( int i = 0; i < route_points.Count; ++i ) {
			float temp_x = route_points[i].x*map_zoom + rectMap.localPosition.x;
			if(  Mathf.Abs(temp_x) > mapImageSizeWidth/2f ) {
				need_zoom_out = 1;
			}
			float temp_y = route_points[i].y*map_zoom + rectMap.localPosition.y;
			if(  Mathf.Abs(temp_y) > mapImageSizeHeight/2f ) {
				need_zoom_out = 1;
			}
		}

		rectMap.localScale = new Vector2 (map_zoom, map_zoom);
		if( need_zoom_out == 1){
			rectMap.localPosition = new Vector2(center_point.x*map_zoom, center_point.y*map_zoom);
		}
	}

	public void ShowSelectedPort(int current_port_idx) {
		Vector2 current_fl = new Vector2(g.gl.PortInfo[current_port_idx].position.x*map_scale, g.gl.PortInfo[current_port_idx].position.z*map_scale);

		// Zooms in fully and shifts the map so the selected port sits at the origin.
		rectMap.localScale = new Vector2 (Max_Zoom, Max_Zoom);
		rectMap.localPosition = new Vector2 (-current_fl.x*Max_Zoom, -current_fl.y*Max_Zoom);
		rectCurrentPort.localPosition = new Vector2(current_fl.x, current_fl.y);

	}

	public void ShowSailRoute( int port_0, int port_1 ) {
		if ( port_0 != port_1 ) {
			int idx_0, idx_1;
			if ( port_0 > port_1 ) {
				idx_0 = port_0;
				idx_1 = port_1;
			} else {
				idx_0 = port_1;
				idx_1 = port_0;
			}

			StartNavigation (idx_0, idx_1);
			SetCameraPosition (idx_0, idx_1);
			ShowRouteLine (false);
			ShowRouteLine (true);
		}
	}	

	// Delete line
	public void OnDestroy() {
		removeLine();
		Debug.Log("Remove Vector Canvas [Remove Line]");
	}
	
	public void removeLine(){
		// Empties the points and destroys the scene object named VectorCanvas, if GameObject.Find
		// returns one.
		if( route_points != null ) {
			route_points.Clear();
		}
		GameObject temp = GameObject.Find("VectorCanvas");
		if (temp != null) {
			Destroy(temp);
		}
	}
}
