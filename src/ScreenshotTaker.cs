using UnityEngine;

public class ScreenshotTaker : MonoBehaviour
{
    private int _screenshotsCount;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Pre-increment numbers the files from 1, so each capture gets a new name.
            ScreenCapture.CaptureScreenshot("screenshot" + ++_screenshotsCount + ".png");
        }
    }
}
