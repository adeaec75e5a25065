/*
 * Static helpers that map longitude/latitude to scene positions with a Mercator-style projection
 * and back, measure great-circle and route distances, check cargo, contract and bidding rules
 * against the shared state in g.gl, and drive ship animations in the port scene. Distance methods
 * turn positions back into angles with Postion2LngLat before using the haversine formula. The port
 * animation helpers do nothing when g.port_vc is null, and find ship objects under PortManager by
 * model number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public static class Function
{

    /*======== Ship Space Scale Define ========*/
    
    public static Vector3 LngLat2Position(float longitude, float latitude)
    {
        Vector3 pos;
        
        pos.y = 0f;
        pos.x = (267.8f * longitude/(2.0f * 3.14159265359f)) + -8.83f;

        float t = Mathf.Sin(latitude);
        // Clamping sin(latitude) to ±0.9999 keeps (1+t)/(1-t) finite and positive, so the log
        // never reaches infinity at the poles.
        t = Mathf.Min( Mathf.Max(t,-0.9999f),0.9999f );

        pos.z = (267.8f * 0.5f * (Mathf.Log((1+t)/(1-t)) / (2.0f * 3.14159265359f)) + -21.46f);

        return pos;
    }

    /// <summary>
    /// Inverse of LngLat2Position: x gives longitude linearly, and z is undone by exponentiating
    /// back to (1+t)/(1-t) and solving for t = sin(latitude); y is ignored.
    /// </summary>
    public static Vector2 Postion2LngLat(Vector3 pos)
    {
        Vector2 lnglat;

        lnglat.x = (pos.x - -8.83f)/267.8f * (2.0f * 3.14159265359f);
        float _t = Mathf.Exp((pos.z - -21.46f) / 267.8f * (4.0f * 3.14159265359f));
        lnglat.y = Mathf.Asin((_t - 1.0f) / (_t+1.0f));

        return lnglat;
    }

    /// <summary>
    /// Haversine formula on the two recovered angle pairs; 12756 multiplies asin(r), and the result
    /// is truncated to int.
    /// </summary>
    public static int GetDistance(Vector3 pos0, Vector3 pos1)
    {
        Vector2 lnglat0 = Postion2LngLat(pos0);
        Vector2 lnglat1 = Postion2LngLat(pos1);

        float a,b,r;
        // Half differences are taken because haversine uses sin² of half the angle; the Abs makes
        // no difference once squared.
        a =Mathf.Abs(lnglat0.x - lnglat1.x) / 2;
        b =Mathf.Abs(lnglat0.y - lnglat1.y) / 2;
        
        
        r = Mathf.Pow(Mathf.Pow(Mathf.Sin(b),2) + Mathf.Cos(lnglat0.y) * Mathf.Cos(lnglat1.y) * Mathf.Pow(Mathf.Sin(a),2),0.5f);
        int dist = (int)(12756 * Mathf.Asin( r ));

        return dist;
    }

    /// <summary>
    /// Sums leg distances between consecutive points; each leg is truncated to int by GetDistance
    /// before summing, and an empty or single-point list returns 0.
    /// </summary>
    public static int GetRouteDistance(List<Vector3> points)
    {
        float distance = 0;
        for(int i = 0; i < points.Count - 1; i++)
        {
            Vector3 cur = points[i];
            Vector3 next = points[i+1];
            
            // x below -133.9, half the 267.8 map width, is shifted one full width right so both
            // ends of a leg lie in the same longitude span.
            if(cur.x < -133.9f)
            {
                cur.x = cur.x + 267.8f;
            }
            if(next.x < -133.9f)
            {
                next.x = next.x + 267.8f;
            }

            distance += GetDistance(cur,next);
        }

        distance = distance * 0.539957f;

        return (int)distance;
    }

    /// <summary>
    /// Item category is item / 30, bumped by one above 70: item 45 gives 1, 70 gives 2, 75 gives 3;
    /// valid only when it equals the ship model's type.
    /// </summary>
    public static bool IsValidShipment(int ship_model, int item)
    {
        int type = item / 30;

        if(item > 70) type++;

        if(g.gl.ShipInfo[ship_model].type == type)
        {
            return true;
        }

        return false;
    }

    public static bool IsRefrigerationItem(int item_idx)
    {
        if(item_idx == 37 || item_idx == 38 || item_idx == 51) return true;

        return false;
    }
    

    public static bool IsBlockingRadiationItem(int item_idx)
    {
        if(item_idx == 7) return true;

        return false;
    }

    /// <summary>
    /// True as soon as any of the ship's first contract_num contracts has contract_earn_trust of 12
    /// or more.
    /// </summary>
    public static bool IsUrgentContractShip(int ship_array_idx)
    {
        bool ret = false;
        for(int i=0; i<g.gl.UserShip[ship_array_idx].contract_num; i++) {
            if(g.gl.UserShip[ship_array_idx].contract_earn_trust[i] >= 12) {
                ret = true;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Counts bids not yet won whose end time is still after the server time, and returns true only
    /// if one more bid stays within floor(ship_num * 0.5) + 5; with 3 ships the cap is 6, so 5 open
    /// bids returns true and 6 returns false.
    /// </summary>
    public static bool CheckMaxBiddingNum()
    {
        int bidding_num = 0;
        for(int i=0; i<g.gl.ContractBidNum; i++) {
            if(g.gl.ContractBid[i].win == 0 && g.gl.ContractBid[i].bid_end_time > g.gl.CurrentServerTime) bidding_num++;
        }

        if(((int)(g.gl.User.ship_num * 0.5f) + 5) < (bidding_num + 1)) {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Speeds are indexed by ship_type 1 to 4, and RouteDistance is read with the smaller port
    /// index first.
    /// </summary>
    public static int OneTimeWeightByLongContract(int ship_type, int weight_year, int port_to, int port_from)
    {
        float[] speed = new float[5];
        speed[1] = 21.0f;
        speed[2] = 13.0f;
        speed[3] = 19.0f;
        speed[4] = 22.0f;

        float distance;
        if(port_to > port_from) {
            distance = g.gl.RouteDistance[port_from, port_to];
        } else {
            distance = g.gl.RouteDistance[port_to, port_from];
        }

        // Days per round trip with a 10% margin; distance 1000 with ship_type 2 gives 2000 / 13 /
        // 24 * 1.1 ≈ 7.05 days, so 51 trips a year.
        float go_and_back_per_day = distance * 2f / speed[ship_type] / 24f * 1.1f;
        int times_of_year = Mathf.FloorToInt(365f / go_and_back_per_day);

        int one_time = (int) ( (float)weight_year / (float)times_of_year );
        // Rounds up to the next hundred, and an exact multiple still rises: 1960 becomes 2000, 300
        // becomes 400.
        one_time = ((one_time + 100) / 100) * 100;

        return one_time;
    }

    public static void ContainerShipShippingAnimation(int ship_array_idx, int animation_type)
    {
        if(g.port_vc == null) return;
        
        string modelObjName = string.Format("ship_model_{0}",g.gl.UserShip[ship_array_idx].model);
        ShipAnimationByContainer comp = GameObject.Find("PortManager/"+modelObjName).GetComponent<ShipAnimationByContainer>();
        if(comp != null) { comp.SetAnimation(ship_array_idx, animation_type); }
    }

    /// <summary>
    /// Same lookup as the overload above, also passing the shipped weight on to the animation
    /// component.
    /// </summary>
    public static void ContainerShipShippingAnimation(int ship_array_idx, int animation_type, int shipping_weight)
    {
        if(g.port_vc == null) return;
        
        string modelObjName = string.Format("ship_model_{0}",g.gl.UserShip[ship_array_idx].model);
        ShipAnimationByContainer comp = GameObject.Find("PortManager/"+modelObjName).GetComponent<ShipAnimationByContainer>();
        if(comp != null) { comp.SetAnimation(ship_array_idx, animation_type, shipping_weight); }
    }

    public static void BulkShipHatchAnimation(int ship_array_idx, int animation_type)
    {
        if(g.port_vc == null) return;

        string modelObjName = string.Format("ship_model_{0}",g.gl.UserShip[ship_array_idx].model);
        ShipAnimationByBulk comp = GameObject.Find("PortManager/"+modelObjName).GetComponent<ShipAnimationByBulk>();
        if(comp != null) { comp.SetAnimation(animation_type); }
    }

    /// <summary>
    /// Load bands come from the selected ship's dwt, not from ship_tr: 0 for empty, 1 up to 25%, 2
    /// up to 50%, 3 up to 75%, 4 above.
    /// </summary>
    public static void ShippingAnimation(Transform ship_tr, int before_loads, int current_loads) 
    {
        int offset;
        int before_state,current_state;
        float per;

        if(before_loads == 0) { 
            before_state = 0; 
        }
        else {
            per = (float)before_loads / (float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt;
            if( per > 0.75f ) { before_state = 4; }
            else if (per > 0.5f && per <= 0.75f) { before_state = 3; }
            else if (per > 0.25f && per <= 0.5f) { before_state = 2; }
            else before_state = 1;
        }

        if(current_loads == 0) { 
            current_state = 0; 
        }
        else {
            per = (float)current_loads / (float)g.gl.UserShip[g.gl.SelectedShipIdx].dwt;
            if( per > 0.75f ) { current_state = 4; }
            else if (per > 0.5f && per <= 0.75f) { current_state = 3; }
            else if (per > 0.25f && per <= 0.5f) { current_state = 2; }
            else current_state = 1;
        }
        
        offset = current_state - before_state;
        Debug.Log("Offset : " + offset);

        Sequence seq = DOTween.Sequence();
        float start = ship_tr.position.y; 
        // Sink depth scales with ship length to the power 0.6; length 100 gives about 0.634.
        float length = Mathf.Pow(g.gl.ShipInfo[g.gl.UserShip[g.gl.SelectedShipIdx].model].length, 0.6f) * 0.04f;

        // A heavier band moves the hull down by 0.5 * offset * length after overshooting 0.2 *
        // length further, a lighter one rises the same way, each step taking 0.9 s; offset 0
        // leaves it still.
        switch(offset) {
            case 1:
                seq.Append(ship_tr.DOMoveY(-0.7f * length + start, 0.9f)).Append(ship_tr.DOMoveY(-0.5f * length + start, 0.9f));
                break;
            case 2:
                 seq.Append(ship_tr.DOMoveY(-1.2f * length + start, 0.9f)).Append(ship_tr.DOMoveY(-1.0f * length + start, 0.9f));
                break;

            case 3:
                seq.Append(ship_tr.DOMoveY(-1.7f * length + start, 0.9f)).Append(ship_tr.DOMoveY(-1.5f * length + start, 0.9f));
                break;
            
            case 4:
                seq.Append(ship_tr.DOMoveY(-2.2f * length + start, 0.9f)).Append(ship_tr.DOMoveY(-2.0f * length + start, 0.9f));
                break;
            
            case -1:
                seq.Append(ship_tr.DOMoveY(0.7f * length + start, 0.9f)).Append(ship_tr.DOMoveY(0.5f * length + start, 0.9f));
                break;

            case -2:
                seq.Append(ship_tr.DOMoveY(1.2f * length + start, 0.9f)).Append(ship_tr.DOMoveY(1.0f * length + start, 0.9f));
                break;

            case -3:
                seq.Append(ship_tr.DOMoveY(1.7f * length + start, 0.9f)).Append(ship_tr.DOMoveY(1.5f * length + start, 0.9f));
                break;

            case -4:
                seq.Append(ship_tr.DOMoveY(2.2f * length + start, 0.9f)).Append(ship_tr.DOMoveY(2.0f * length + start, 0.9f));
                break;

            default:
                break;
        }
    }
}
