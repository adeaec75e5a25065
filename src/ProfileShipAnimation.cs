/*
 * Spins the object about its own up axis at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class ProfileShipAnimation : MonoBehaviour
{
    Transform tr;
    public float speed = 30;

	void Start ()
    {
        tr = transform;
	}
	
    void Update ()
    {
        tr.Rotate(Vector3.up * speed * Time.deltaTime, Space.Self);
    }
}
