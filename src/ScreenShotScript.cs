/*
 * Captures the assigned camera at a fixed resolution and writes the image as a PNG in the
 * Screenshots folder of the persistent data path. A capture is triggered by TakeHiResShot or by
 * Alt+P.
 */
using System.IO;
using UnityEngine;

public class ScreenShotScript : MonoBehaviour
{
    public int resWidth = 3840;
    public int resHeight = 2160;
    bool takeHiResShot = false;
    [SerializeField]
    Camera camera;
    public static string ScreenShotName(int width, int height)
    {
        // Creates the folder on first use. The name holds width, height and a timestamp to the
        // second, so two shots taken in the same second get the same path.
        if(!Directory.Exists(string.Format("{0}/Screenshots", Application.persistentDataPath)))
        {
            Directory.CreateDirectory(string.Format("{0}/Screenshots", Application.persistentDataPath));
        }

        return string.Format("{0}/Screenshots/screen_{1}x{2}_{3}.png",
                             Application.persistentDataPath,
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public void TakeHiResShot()
    {
        takeHiResShot = true;
    }

    void LateUpdate()
    {
        takeHiResShot |= (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.P));
        if (takeHiResShot)
        {
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            // Rendering into this texture instead of the screen lets the shot exceed the window
            // size, for example 3840 by 2160 from a smaller window.
            camera.targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            camera.Render();
            // ReadPixels copies from the active render texture, so it must be set before reading.
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            // Clearing both lets the camera draw to the screen again.
            camera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename = ScreenShotName(resWidth, resHeight);
            System.IO.File.WriteAllBytes(filename, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
            takeHiResShot = false;
        }
    }
}
