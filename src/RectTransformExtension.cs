using UnityEngine;

public static class RectTransformExtension
{
    public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas)
    {
        // grab our corners in world coordinates
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);

        // create two new vectors to store out points
        Vector3[] points = new Vector3[2];

        // we have to make sure we use the right camera             
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.WorldSpace)
        {
            // Corners run bottom-left, top-left, top-right, bottom-right, so 1 and 3 are the
            // top-left and bottom-right.
            points[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[1]);
            points[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[3]);
        }
        else
        {
            // Overlay canvases map world to screen without a camera.
            points[0] = RectTransformUtility.WorldToScreenPoint(null, corners[1]);
            points[1] = RectTransformUtility.WorldToScreenPoint(null, corners[3]);
        }

        // Flips to a top-left origin. On a 1080 px screen y 900 becomes 180, so the rect's height
        // comes out positive.
        points[0].y = Screen.height - points[0].y;
        points[1].y = Screen.height - points[1].y;

        // create the rect and return it
        return new Rect(points[0], points[1] - points[0]);
    }
}
