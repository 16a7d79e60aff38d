/*
 * Saves six 90-degree camera views as square PNG cubemap faces when "Capture Skybox" is chosen
 * from the context menu. Capture sets up a render texture and a readback texture, rotates the
 * camera to each axis and calls TakeScreenShot for each, then restores the camera and frees both
 * textures.
 */
using UnityEngine;
using System.IO;

[ExecuteInEditMode]
public class SkyboxCapture : MonoBehaviour 
{
    [SerializeField]
    string skyboxName;
    enum eRes
    {
        _512,
        _1024,
        _2048,
        _4096,
    }
    [SerializeField]
    eRes resolution;
    int res;

    Camera cam;
    RenderTexture rt;
    Texture2D screenshot;

    [ContextMenu("Capture Skybox")]
    void Capture()
    {
        // Maps the enum to a pixel size; every eRes value is covered.
        if (resolution == eRes._512)
            res = 512;
        if (resolution == eRes._1024)
            res = 1024;
        if (resolution == eRes._2048)
            res = 2048;
        if (resolution == eRes._4096)
            res = 4096;

        cam = GetComponent<Camera>();
        // A 90-degree field of view on a square target covers exactly one cube face.
        cam.fieldOfView = 90;
        rt = new RenderTexture(res, res, 24);
        screenshot = new Texture2D(res, res, TextureFormat.RGB24, false);

        cam.targetTexture = rt;
        // ReadPixels copies from the active render texture, so it must be rt here.
        RenderTexture.active = rt;

        cam.transform.rotation = Quaternion.Euler(0, 0, 0);
        // The number prefixes sort the files as +z, -z, +x, -x, +y, -y.
        TakeScreenShot("1 ", " +z.png");

        cam.transform.rotation = Quaternion.Euler(0, 90, 0);
        TakeScreenShot("3 ", " +x.png");

        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        TakeScreenShot("2 ", " -z.png");

        cam.transform.rotation = Quaternion.Euler(0, 270, 0);
        TakeScreenShot("4 ", " -x.png");

        // A pitch of 270 tilts the camera up for +y; 90 tilts it down for -y.
        cam.transform.rotation = Quaternion.Euler(270, 0, 0);
        TakeScreenShot("5 ", " +y.png");

        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        TakeScreenShot("6 ", " -y.png");

        // Clearing targetTexture and the active texture before destroying rt leaves the camera
        // rendering normally again.
        cam.transform.rotation = Quaternion.identity;
        cam.targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(rt);
        DestroyImmediate(screenshot);
        Debug.Log("Skybox Captured");


    }

    void TakeScreenShot(string prefix, string suffix)
    {
        cam.Render();
        screenshot.ReadPixels(new Rect(0, 0, res, res), 0, 0);
        byte[] bytes = screenshot.EncodeToPNG();
        // The path is relative, so files go to the process's current directory.
        File.WriteAllBytes(prefix + skyboxName + suffix, bytes);
    }
}
