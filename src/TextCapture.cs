/*
 * Renders a name Text through a dedicated camera into a 512×512 image, writes it as PNG to
 * name_<key>.png under the persistent data path, and stores the text under the PlayerPrefs key
 * NAME_<key>. CaptureName and CaptureMultipleName set the text and run the capture coroutine once
 * per key. They then fire the done listeners and destroy this object, so each instance serves one
 * run. GetNameTexture and IsNameTextureExist read the same paths back.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class TextCapture : MonoBehaviour
{
	private const int Texture_Size = 512;

	public Camera _camera;
	public Text textName;

    /// <summary>
    /// Created in Awake, so listeners can be added only after Awake has run.
    /// </summary>
    private UnityEvent OnCaptureDone;

    private void Awake()
    {
        OnCaptureDone = new UnityEvent();
    }

    private void OnDestroy()
    {
        OnCaptureDone.RemoveAllListeners();
    }

    public IEnumerator CaptureName(int idx, string name)
    {
        textName.text = name;
        // Starts the capture by name with the index as its file key, and waits for it before the
        // listeners fire.
        yield return StartCoroutine("Capture_Coroutine", idx.ToString());
        OnCaptureDone.Invoke();
        Destroy(gameObject);
    }

    private IEnumerator Capture_Coroutine(string file_name)
    {
        yield return new WaitForEndOfFrame();

        RenderTexture currentRT = RenderTexture.active;
        RenderTexture rt = new RenderTexture(Texture_Size, Texture_Size, 0, RenderTextureFormat.ARGB32);
        Texture2D capture_texture = new Texture2D(Texture_Size, Texture_Size, TextureFormat.ARGB32, false);

        _camera.targetTexture = rt;
        _camera.Render();
        _camera.targetTexture = null;

        // ReadPixels copies from the active RenderTexture, so rt is made active here and the
        // earlier one is restored right after.
        RenderTexture.active = rt;

        capture_texture.ReadPixels(new Rect(0, 0, 512, 512), 0, 0, false);
        capture_texture.Apply();

        RenderTexture.active = currentRT;

        Destroy(rt);

        SaveTextureFile(capture_texture, file_name);

        // Stored even when the PNG write fails, since SaveTextureFile only logs errors.
        PlayerPrefs.SetString("NAME_"+file_name, textName.text);
    }

    public IEnumerator CaptureMultipleName(Dictionary<string, string> dict)
    {
        foreach(KeyValuePair<string, string> pair in dict)
        {
            textName.text = pair.Value;
            // Captures run one after another, with the text swapped in before each one.
            yield return StartCoroutine("Capture_Coroutine", pair.Key);
        }
        OnCaptureDone.Invoke();
        Destroy(gameObject);
    }

    void SaveTextureFile(Texture2D texture, string file_name)
    {
        try
        {
            byte[] convetTexture = texture.EncodeToPNG();
            File.WriteAllBytes(GetFilePath(file_name), convetTexture);
        }
        catch (Exception exception)
        {
            Debug.Log("error - " + exception);
        }
    }

    public void AddCaptureDoneListener(UnityAction func)
    {
        OnCaptureDone.AddListener(func);
    }

    public static Texture2D GetNameTexture(string file_name)
    {
        string file_path = GetFilePath(file_name);

        if (File.Exists(file_path) == false)
        {
            Debug.Log("File not exist");
            return null;
        }

        Texture2D returnTexture = null;

        try
        {
            byte[] mybyte = File.ReadAllBytes(file_path);
            returnTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);

            bool isSuccess = returnTexture.LoadImage(mybyte);

            // A failed decode or an image under 32 pixels on either side returns null, as does any
            // read error.
            if (isSuccess == false || returnTexture.width < 32 || returnTexture.height < 32)
            {
                returnTexture = null;
            }
        }
        catch (Exception exception)
        {
            Debug.Log("error - " + exception);
        }

        return returnTexture;
    }
    public static bool IsNameTextureExist(int idx)
    {
        string file_path = GetFilePath(idx.ToString());
        return File.Exists(file_path);
    }

	static string GetFilePath(string file_name)
	{
		string file_path = string.Format("{0}/name_{1}.png", Application.persistentDataPath, file_name);
		return file_path;
	}
}
