/*
 * Places this object above the port's contract object each time it is enabled, and a coroutine
 * bobs its child _Arrow up and down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShippingArrow : MonoBehaviour
{
    public Transform _Arrow;
    float move_offset = 0.1f;
    
    private void OnEnable()
    {
        if (g.port_vc != null)
        {
            // The offset is 20 up and, because left is negated, 50 along +x.
            transform.position = g.port_vc._PortManager._ContractObject.transform.position + Vector3.up * 20f + Vector3.left * (-50f);
        }

        if(g.gl.TutorialOn)
        {
            g.tutorial_mgr.TouchPosition.position = Camera.main.WorldToScreenPoint(transform.position);
        }

        // The coroutine is started by name so that the name-based StopCoroutine calls can halt it.
        StartCoroutine("ArrowAni");
    }

    private void OnDisable()
    {
        StopCoroutine("ArrowAni");
    }

    private void OnDestroy()
    {
        StopCoroutine("ArrowAni");
    }

    IEnumerator ArrowAni()
    {
        while (true)
        {
            _Arrow.localPosition = new Vector3(_Arrow.localPosition.x, _Arrow.localPosition.y + move_offset, _Arrow.localPosition.z);
            if(_Arrow.localPosition.y > 1f || _Arrow.localPosition.y < -1f)
            {
                // The direction reverses once y passes ±1, and move_offset keeps its sign across
                // re-enables.
                move_offset *= -1f;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }
}
