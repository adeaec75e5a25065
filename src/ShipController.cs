/*
 * Drives a NavMeshAgent and draws computed navigation paths as 3D Vectrosity lines under trCanvas.
 * Move warps the agent to a start point, then a coroutine waits for the path to finish computing
 * before drawing it. TestMultiplePath draws paths to 100 random targets.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.AI;
using Vectrosity;


public class ShipController : MonoBehaviour {
	public Transform trDestination;
	public Transform trCanvas;


	NavMeshAgent nav_mesh_agent;

	void Start () {
		// Move does nothing until this has found an agent.
		nav_mesh_agent = GetComponent<NavMeshAgent> ();
	}
	void TestMultiplePath() {
		NavMeshPath path = new NavMeshPath ();
		for (int i = 0; i < 100; i++) {
			path.ClearCorners ();
			// Both |x| and |z| fall between 50 and 250, so no target lies within 50 units of
			// either axis.
			float x = UnityEngine.Random.Range (50.0f, 250.0f);
			if (UnityEngine.Random.Range (0, 100) < 50) {
				x = -x;
			}
			float z = UnityEngine.Random.Range (50.0f, 250.0f);
			if (UnityEngine.Random.Range (0, 100) < 50) {
				z = -z;
			}
			Vector3 point = new Vector3 (x, 1.0f, z);
			// The same path object is cleared and reused, so its corners are copied into a new
			// list each time.
			nav_mesh_agent.CalculatePath (point, path);
			List<Vector3> corners = new List<Vector3>();
			for (int j = 0; j < path.corners.Length; j++) {
				corners.Add (path.corners [j]);
			}
			DrawPath (corners, "path " + i);
		}
	}
	void DrawPath(List<Vector3>points, string name) {
		float path_width = 1.0f;
		VectorLine path =  new VectorLine (name, points, null, path_width, LineType.Continuous);
		path.joins = Joins.Fill;
		path.Draw3D();
		path.rectTransform.SetParent (trCanvas);
	}
	void DrawPath(NavMeshPath path, string name) {
		List<Vector3>points = new List<Vector3>(path.corners);
		float path_width = 1.0f;
		VectorLine org_path =  new VectorLine (name, points, null, path_width, LineType.Continuous);
		org_path.joins = Joins.Fill;
		org_path.Draw3D();
		org_path.rectTransform.SetParent (trCanvas);
	}
	public void Move(Vector3 start, Vector3 destination) {
		if (nav_mesh_agent != null) {
			nav_mesh_agent.Stop ();
			nav_mesh_agent.Warp (start);
			// Started by name, so the string must match Move_Coroutine exactly.
			StartCoroutine ("Move_Coroutine", destination);
		}
	}
	IEnumerator Move_Coroutine(Vector3 destination) {
		if (nav_mesh_agent.SetDestination (destination) == true) {
			while (true) {
				// pathPending stays true while the path is computed; the loop checks once per
				// frame.
				if (nav_mesh_agent.pathPending == false) {
					yield return new WaitForEndOfFrame ();
					DrawPath (nav_mesh_agent.path, "Default");
					Debug.Log ("SetDestination OK");
					yield break;
				} else {
					Debug.Log ("SetDestination processing");
					yield return null;
				}
			}
		} else {
			// A failed request draws nothing.
			Debug.Log ("SetDestination Fail");
		}
	}
}
