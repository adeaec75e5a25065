using UnityEngine;
using UnityEngine.UI;

public class ScreenCapture : MonoBehaviour
{
    /// <summary>
    /// Renders Camera.main into a 512x512 texture whatever the screen aspect. The caller owns the
    /// returned Texture2D.
    /// </summary>
    public Texture2D Capture() {
        Camera camera = Camera.main;

        RenderTexture currentRT = RenderTexture.active;

        // Make a new texture and read the active Render Texture into it.
        RenderTexture renderTexture = new RenderTexture(512, 512, 24);
        Texture2D image = new Texture2D(512, 512, TextureFormat.RGB24, false);
        camera.targetTexture = renderTexture;
        camera.Render();
        camera.targetTexture = null;

        // ReadPixels reads from the active render texture, so it is swapped in here and the
        // previous one restored after.
        RenderTexture.active = renderTexture;
        image.ReadPixels(new Rect(0, 0, 512, 512), 0, 0, false);
        image.Apply(false);

        // Replace the original active Render Texture.
        RenderTexture.active = currentRT;
        // The camera is left enabled, whatever its state before.
        camera.enabled = true;
        Destroy(renderTexture);
        return image;
    }
};
