using UnityEngine;

/// <summary>
/// Letterboxes the camera to 4:3 by narrowing its viewport and centring it horizontally, or, in a
/// window narrower than 4:3, by shortening it and centring it vertically.
/// </summary>
public class camFix : MonoBehaviour
{
    Camera cam;

    void Update()
    {
        cam = GetComponent<Camera>();  // get the camera

        float targetaspect = 4f / 3f;  // set the desired aspect ratio

        float windowaspect = (float)Screen.width / (float)Screen.height;  // determine the game window's current aspect ratio

        // For a 16:9 window: 1.778 / 1.333 = 1.333, so scalewidth = 0.75 and the viewport starts
        // at x = 0.125.
        float scaleheight = windowaspect / targetaspect;  // current viewport height should be scaled by this amount

        float scalewidth = 1f / scaleheight;  // obtain scaled width

        if (scaleheight < 1f)
        {
            cam.rect = new Rect(0, (1f - scaleheight) / 2, 1, scaleheight);  // bars above and below
        }
        else
        {
            cam.rect = new Rect((1f - scalewidth) / 2, 0, scalewidth, 1);  // set the camera's position and size
        }
    }
}
