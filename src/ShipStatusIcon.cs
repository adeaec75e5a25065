/*
 * Spins a repair icon about Y at 36 degrees per second times game speed and reverses direction
 * every 10 units of CurrentTime. Waiting icons disable their own Update in Awake.
 */
using UnityEngine;

public class ShipStatusIcon : MonoBehaviour {
	public	enum Status
	{
		Repair,
		Waiting
	};

	public	Status	status;

	private	Transform	tr;
	private	Vector3		rotation_vec;

	void Awake(){
		tr = transform;
		rotation_vec = new Vector3 (0, 1f, 0);
		enabled = false;
		if (status == Status.Repair) {
			enabled=true;
		}
	}

	void Update(){
		if (GameTimer.GetGameSpeed () > 0 && status == Status.Repair) {
			rotation_vec.Set (0, -36f * GameTimer.GetGameSpeed (), 0);
			if (g.gl.CurrentTime % 20 < 10) {
				tr.Rotate (rotation_vec * Time.deltaTime);
			} else {
				tr.Rotate (rotation_vec * -Time.deltaTime);
			}
		}
	}

}
