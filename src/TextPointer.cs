/*
 * Holds a reference to a port name Text and has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextPointer : MonoBehaviour {

	public	Text textPortNmae;

}
