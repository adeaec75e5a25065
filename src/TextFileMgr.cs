/*
 * Saves and restores route data in route.dat as one comma-separated line passed through TGEncode.
 * The line holds the version, then for each port pair i<j the point count and each point's x and
 * y, then each pair's distance. Both sides walk the pairs in the same nested order. Numbers use
 * the invariant culture so a decimal comma cannot split a value.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using GalroVo;

public static class TextFileMgr
{
    public static bool SaveRouteInfo(int version)
    {
        if(g.gl == null)
        {
            return false;
        }
        string filePath = Global.GetLocalFilePath();
        filePath = filePath + "/route.dat";

        try
        {
            StringBuilder strStream = new StringBuilder();
            strStream.Append(version);

            // Only pairs with i < j are written; for example, PortNum 4 gives 6 pairs.
            for (int i = 0; i < Global.PortNum - 1; i++)
            {
                for (int j = i + 1; j < Global.PortNum; j++)
                {
                    int count = g.gl.RoutePoints[i, j].Count;
                    strStream.Append(",");
                    strStream.Append(count);

                    for (int k = 0; k < count; k++)
                    {
                        strStream.Append(",");
                        strStream.Append(g.gl.RoutePoints[i, j][k].x.ToString(CultureInfo.InvariantCulture));
                        strStream.Append(",");
                        strStream.Append(g.gl.RoutePoints[i, j][k].y.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }

            for (int i = 0; i < Global.PortNum - 1; i++)
            {
                for (int j = i + 1; j < Global.PortNum; j++)
                {
                    strStream.Append(",");
                    strStream.Append(g.gl.RouteDistance[i, j].ToString(CultureInfo.InvariantCulture));
                }
            }

            string file = TGEncode.Encode(strStream.ToString());
            File.WriteAllText(filePath, file);

            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the stored version, or -1 when g.gl is missing, the file is absent, the version is
    /// negative, or any read, decode or parse step throws.
    /// </summary>
    public static int LoadRouteInfo()
    {
        if(g.gl == null)
        {
            return -1;
        }
        string filePath = Global.GetLocalFilePath();
        filePath = filePath + "/route.dat";

        if (File.Exists(filePath))
        {
            try
            {
                string fileLoadStr = File.ReadAllText(filePath);
                fileLoadStr = TGEncode.Decode(fileLoadStr);

                int index = 0;
                string[] file = Regex.Split(fileLoadStr, ",");
                int version = int.Parse(file[index++]);

                if (version >= 0)
                {
                    for (int i = 0; i < Global.PortNum - 1; i++)
                    {
                        for (int j = i + 1; j < Global.PortNum; j++)
                        {
                            int routePointCount = int.Parse(file[index++]);
                            // Each pair is cleared just before it is refilled. A parse failure
                            // partway through leaves earlier pairs replaced and later ones as they
                            // were.
                            g.gl.RoutePoints[i, j].Clear();
                            for (int k = 0; k < routePointCount; k++)
                            {
                                Vector2 route;
                                route.x = float.Parse(file[index++], CultureInfo.InvariantCulture);
                                route.y = float.Parse(file[index++], CultureInfo.InvariantCulture);
                                g.gl.RoutePoints[i, j].Add(route);
                            }
                        }
                    }

                    for (int i = 0; i < Global.PortNum - 1; i++)
                    {
                        for (int j = i + 1; j < Global.PortNum; j++)
                        {
                            g.gl.RouteDistance[i, j] = float.Parse(file[index++], CultureInfo.InvariantCulture);
                            // Distances are mirrored into [j, i]; the route points are not.
                            g.gl.RouteDistance[j, i] = g.gl.RouteDistance[i, j];
                        }
                    }

                    return version;
                }
                else
                {
                    return -1;
                }
            }
            catch (System.Exception)
            {
                return -1;
            }
        }
        else
        {
            Debug.Log("RoutePoints file isn't exist");
            return -1;
        }
    }
}
