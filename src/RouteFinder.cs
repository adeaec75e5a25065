/*
 * Builds sea routes between ports on a navigation mesh and draws port markers and route lines over
 * two copies of the world map. Start loads port coordinates from a text resource and places the
 * markers. CalcTotalRoutePoint finds a shortest path for every port pair with GetPathPoints,
 * stores it in route_points and uploads all of them in one comma-separated request, and
 * OnChangeRouteLine draws stored routes five origin ports at a time. GetPathPoints uses the
 * NavMeshAgent fetched in Start and moves that agent to each start point, so each call changes the
 * agent's position.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Vectrosity;
using System;
using System.Text.RegularExpressions;
using System.Globalization;

public class RouteFinder : NetworkObject
{
    struct port
    {
        public Vector3 position;
        public Vector3 position_for_route;
    };

    public Transform[] worldMaps;
    public Transform prefabTextPointer;
    public Transform prefabPortDot;
    public Transform trTextCanvas;

    NavMeshAgent nav_mesh_agent;
    port[] Port;
    /// <summary>
    /// Indexed [from, to]; only entries with from &lt; to are filled by CalcTotalRoutePoint and
    /// read by AddRouteLine.
    /// </summary>
    List<Vector3>[,] route_points;
    List<VectorLine> lines;
    /// <summary>
    /// The first origin port of the batch that OnChangeRouteLine draws next, kept between 0 and 85
    /// in steps of 5.
    /// </summary>
    int port_step;

    IEnumerator Start()
    {
        nav_mesh_agent = GetComponent<NavMeshAgent>();

        Port = new port[Global.PortNum];
        for(int i=0;i<Global.PortNum;i++) {
            Port[i] = new port();
        }
        route_points = new List<Vector3>[Global.PortNum, Global.PortNum];
        lines = new List<VectorLine>();

        LoadPortData();

        UpdatePortDots();

        yield return new WaitForSeconds(1);
    }

    void LoadPortData()
    {
        // Load port list
        TextAsset textPort = Resources.Load<TextAsset>("Data/port");
        // The last split element is skipped, so the file is read as ending in a newline. Columns 3
        // and 4 hold x and z in invariant-culture format, and row i fills Port[i], so the rows
        // must not exceed Global.PortNum.
        string[] line_Port = Regex.Split(textPort.text, "\n");
        for (int i = 0; i < line_Port.Length-1; i++)
        {
            string[] item = Regex.Split(line_Port[i], "\t");
            Vector3 position;
            position.x = float.Parse(item[3], CultureInfo.InvariantCulture);
            position.z = float.Parse(item[4], CultureInfo.InvariantCulture);
            position.y = 0;
            Port[i].position = position;
        }
    }

    private void CalcTotalRoutePoint()
    {
        StringBuilder s = new StringBuilder();
        int index = 0;
        s.Append("0");

        // Each unordered pair is visited once, N(N-1)/2 pairs in all, e.g. 6 for 4 ports; index
        // ends at that count and is sent with the data.
        for (int a = 0; a < Global.PortNum - 1; ++a)
        {
            for (int b = a+1; b < Global.PortNum; ++b)
            {
                ++index;
                List<Vector3> path_points = new List<Vector3>();
                float min_dist = float.MaxValue;

                for (int i = 0; i < 3; ++i)
                {
                    Vector3 pos_a = Port[a].position;
                    Vector3 pos_b = Port[b].position;
                    Vector3 switch_a = Port[a].position;
                    Vector3 switch_b = Port[b].position;

                    // Besides the direct path, the port further east is shifted 267.8 units west,
                    // the same offset UpdatePortDots uses for the worldMaps[0] copy, so a route
                    // can also cross that copy; the shortest successful attempt is kept.
                    if (i == 1)
                    {
                        if (pos_a.x < pos_b.x)
                        {
                            continue;
                        }

                        pos_a.x -= 267.8f;
                        switch_a.x -= 267.8f;
                    }
                    else if (i == 2)
                    {
                        if (pos_b.x < pos_a.x)
                        {
                            continue;
                        }

                        pos_b.x -= 267.8f;
                        switch_b.x -= 267.8f;
                    }

                    List<Vector3> pp = GetPathPoints(pos_a, pos_b);
                    // A failed attempt is logged and skipped; if all three attempts fail, the pair
                    // is still stored and sent, with zero points.
                    if (pp == null || pp.Count < 2)
                    {
                        Debug.Log(a + " : " + b);
                        continue;
                    }

                    float dist = Function.GetRouteDistance(pp);

                    if (dist < min_dist)
                    {
                        path_points = new List<Vector3>(pp);
                        min_dist = dist;
                    }
                }

                // Each pair appends ",a,b,count", then ",x,z" for each point (y is dropped), then
                // the total distance, all after a leading "0".
                s.Append(",");
                s.Append(a);
                s.Append(",");
                s.Append(b);
                s.Append(",");
                s.Append(path_points.Count);

                for (int i = 0; i < path_points.Count; ++i)
                {
                    s.Append(",");
                    s.Append(path_points[i].x.ToString(CultureInfo.InvariantCulture));
                    s.Append(",");
                    s.Append(path_points[i].z.ToString(CultureInfo.InvariantCulture));
                }

                route_points[a, b] = new List<Vector3>(path_points);
                float dist2 = Function.GetRouteDistance(path_points);
                s.Append(",");
                s.Append(dist2.ToString(CultureInfo.InvariantCulture));
            }
        }

        s.Append("` ");
        // The pair count follows the point data after a backtick separator.
        s.Append(index);
        s.Append("` ");
        s.Append("DEV_KEY_PLACEHOLDER");

        RequestToServer("development/register_route_points.php", s.ToString(), true, -1);

        Debug.Log("calculated route");
    }

    public List<Vector3> GetPathPoints(Vector3 start, Vector3 destination)
    {
        NavMeshPath path = new NavMeshPath();

        // Warp moves the agent without travel, so the path is computed from start; a missing or
        // incomplete path returns null.
        nav_mesh_agent.Warp(start);
        bool path_exist = nav_mesh_agent.CalculatePath(destination, path);
        if (!path_exist || path.status != NavMeshPathStatus.PathComplete)
        {
            Debug.Log("path not exist: " + start + " : " + destination);
            return null;
        }

        List<Vector3> pathPoints = new List<Vector3>();
        for (int i = 0; i < path.corners.Length; ++i)
        {
            Vector3 v = path.corners[i];
            pathPoints.Add(v);
        }

        // Check invisible points
        int[] visible = new int[pathPoints.Count];
        for (int i = 0; i < visible.Length; ++i)
        {
            visible[i] = 0;
        }

        // For each pair of corners with at least one corner between them, a clear segment adds 1
        // to every skipped corner and subtracts 1 from both ends; a corner is removed only when
        // its count ends positive. Example: corners P0, P1, P2 with P0–P2 clear give [-1, 1, -1],
        // so P1 goes. The first and last corners never lie between a pair, so they always stay.
        for (int a = 0; a < pathPoints.Count - 2; ++a)
        {
            for (int b = a + 2; b < pathPoints.Count; ++b)
            {
                if (CheckCollision(pathPoints[a], pathPoints[b]))
                {
                    for (int i = a + 1; i < b; ++i)
                    {
                        visible[i]++;
                    }

                    visible[a]--;
                    visible[b]--;
                }
            }
        }


        // Remove invisible points
        for (int i = pathPoints.Count - 1; i >= 0; --i)
        {
            if (visible[i] > 0)
            {
                pathPoints.RemoveAt(i);
            }
        }

        return pathPoints;
    }

    bool CheckCollision(Vector3 a, Vector3 b)
    {
        // Only colliders on the Terrain layer count; the result is true when the segment between
        // the two points is clear.
        int layerMask = 1 << (LayerMask.NameToLayer("Terrain"));

        Vector3 dir = b - a;
        float dist = Vector3.Distance(a, b);

        RaycastHit hit;

        // Check if the ray is colliding with anything
        if (Physics.Raycast(a, dir, out hit, dist, layerMask))
        {
            return false;
        }

        // Casting back from b catches terrain that the first ray starts inside, which
        // Physics.Raycast does not report.
        if (Physics.Raycast(b, -dir, out hit, dist, layerMask))
        {
            return false;
        }

        return true;
    }

    void AddRouteLine(int port_from, int port_to)
    {
        // Draws the stored points as a 0.3-wide continuous line in 3D; lines keeps it so the next
        // batch can destroy it.
        VectorLine vectorLine = new VectorLine("Route", route_points[port_from, port_to], null, 0.3f, LineType.Continuous);
        vectorLine.joins = Joins.None;
        vectorLine.Draw3D();
        lines.Add(vectorLine);
    }

    public void OnChangeRouteLine(int plus)
    {
        for (int i = lines.Count-1; i >= 0; --i) {
            Destroy(lines[i].rectTransform.gameObject);
        }
        lines.Clear();

        // The batch uses port_step as it is on entry, and the step then changes for the next call.
        // From 0 with plus 1, ports 0–4 are drawn and port_step becomes 5; past 85 it wraps to 0,
        // and below 0 it wraps to 85.
        for (int a = port_step; a < port_step + 5; ++a) {
            for (int b = a+1; b < Global.PortNum; ++b) {
                AddRouteLine(a, b);
            }
        }

        if (plus == 1) {
            port_step += 5;

            if (port_step > 85) {
                port_step = 0;
            }
        }
        else {
            port_step -= 5;

            if (port_step < 0) {
                port_step = 85;
            }
        }
    }

    public void UpdatePortDots()
    {
        // Both arrays are new on every call, so each call creates a complete new set of markers.
        TextPointer[] tp = new TextPointer[Global.PortNum];
        Transform[] tranDot = new Transform[Global.PortNum];

        // 항구 표시
        for (int i = 0; i < Global.PortNum; ++i) {
            if (tranDot[i] == null) {
                // Positions come from g.gl.PortInfo, not from the Port array loaded in Start.
                Vector3 pos = new Vector3(g.gl.PortInfo[i].position.x, 4f, g.gl.PortInfo[i].position.z);
                tranDot[i] = Instantiate(prefabPortDot);
                tranDot[i].name = i.ToString();
                tranDot[i].position = pos;
                // With worldPositionStays false, pos becomes the dot's local position inside the
                // map, as it does for the copy under worldMaps[0].
                tranDot[i].SetParent(worldMaps[1], false);

                // World space text pointer
                Transform tranPointer = Instantiate(prefabTextPointer);
                tranPointer.position = new Vector3(pos.x, 3f, pos.z + -0.8f);
                tranPointer.rotation = Quaternion.Euler(90f, 0f, 0f);
                tranPointer.localScale = Vector3.one * 0.03f;
                tranPointer.SetParent(trTextCanvas, false);

                tp[i] = tranPointer.GetComponent<TextPointer>();
                tp[i].textPortNmae.text = i.ToString();

                //Map01 - WorldMap - PointerBase
                Transform tranDotMap0 = Instantiate(prefabPortDot);
                tranDotMap0.name = i.ToString();
                tranDotMap0.position = pos;

                //Map01 - WorldMap - Pointer
                Transform tranPointerMap0 = Instantiate(prefabTextPointer);
                tranPointerMap0.rotation = tranPointer.rotation;
                tranPointerMap0.localScale = tranPointer.localScale;
                // This pointer is parented first and then placed, so its position is in world
                // space, shifted 267.8 units west to sit over the worldMaps[0] copy.
                tranPointerMap0.SetParent(tranPointer.parent, false);

                TextPointer tpMap0 =tranPointerMap0.GetComponent<TextPointer>();
                tpMap0.textPortNmae.text = i.ToString();

                tranDotMap0.SetParent(worldMaps[0], false);

                Vector3 posPointerMap0 = new Vector3(pos.x - 267.8f, 3f, pos.z + -0.8f);
                tranPointerMap0.position = posPointerMap0;
            }
        }
    }
};
