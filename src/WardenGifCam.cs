/*
 * Keeps a rolling buffer of the last ten seconds of 320x240 frames, rendered by a child camera,
 * and writes them as an animated GIF when O is pressed. BeginCapture starts the coroutine on the
 * instance that Start stored. StopCapture clears the shared flag, and when the loop ends it
 * destroys the buffered textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Uses Warden resolution/frame rate and the string path is the .GIFs folder. This will record for 10 seconds back when you press O.
/// </summary>
public class WardenGifCam : MonoBehaviour {
    static WardenGifCam instance;

    const int width = 320;
    const int height = 240;
    const int fps = 15;
    /// <summary>
    /// fps times secs sets the buffer capacity: 15 × 10 = 150 frames.
    /// </summary>
    const float secs = 10;

    static bool capturing;
    RenderTexture renTex;
    Camera cam;
    List<Texture2D> recentFrames;

    void Start() {
        instance = this;
        renTex = new RenderTexture(width, height, 24);
        cam = GetComponentInChildren<Camera>();
        cam.targetTexture = renTex;
        // The camera is disabled so it renders only when Capture calls Render, at the capture
        // rate.
        cam.enabled = false;
    }

    public static void BeginCapture() {
        instance.StartCoroutine(instance.Capture());
    }

    public static void StopCapture() {
        capturing = false;
    }

    void Update() {
        if (capturing && Input.GetKeyDown(KeyCode.O)) {
            Encode();
        }
    }

    IEnumerator Capture() {
        capturing = true;
        // The capacity is fixed at 150 here. Because the count is trimmed before each add, the
        // list never grows past it.
        recentFrames = new List<Texture2D>(fps * (int)secs);

        while (capturing) {
            cam.Render();
            // ReadPixels reads from the active render texture, so this must be set before reading.
            RenderTexture.active = renTex;
            // RGB24 stores no alpha, and each frame is a new texture owned by this buffer.
            Texture2D frameTex = new Texture2D(renTex.width, renTex.height, TextureFormat.RGB24, false);
            frameTex.ReadPixels(new Rect(0, 0, renTex.width, renTex.height), 0, 0);

            // Once full, the oldest frame is destroyed and removed before the newest is added, so
            // the buffer holds the latest 150 frames.
            if (recentFrames.Count >= recentFrames.Capacity) {
                Destroy(recentFrames[0]);
                recentFrames.RemoveAt(0);
            }
            recentFrames.Add(frameTex);

            // Waits 1/15 s between frames. StopCapture takes effect only on the next loop check
            // after this wait.
            yield return new WaitForSeconds(1f / fps);
        }

        // Frames are destroyed only after capture stops, so Encode must run while capturing.
        foreach (Texture2D frameTex in recentFrames) {
            Destroy(frameTex);
        }
        recentFrames.Clear();
    }

    void Encode() {
        System.IO.Directory.CreateDirectory(Application.dataPath + "/.GIFs/");
        // The folder is created first so the encoder can write into it. The name carries the
        // month, day and time of the save.
        var encoder = new GifEncoder.AnimatedGifEncoder(Application.dataPath + "/.GIFs/Warden" + DateTime.Now.ToString("-MMM-dd_hh-mm-ss") + ".gif");
        // The delay is integer milliseconds: 1000 / 15 = 66.
        encoder.SetDelay(1000 / fps);

        foreach (Texture2D frameTex in recentFrames) {
            encoder.AddFrame(frameTex);
        }
        encoder.Finish();
    }
}
