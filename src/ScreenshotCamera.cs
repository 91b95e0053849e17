using UnityEngine;

public class ScreenshotCamera : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F9))
        {
            string shfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures, System.Environment.SpecialFolderOption.Create) + "/Phenomenon";

            if (!System.IO.Directory.Exists(shfolder)) { System.IO.Directory.CreateDirectory(shfolder); }

            // The file number is the count of files in the folder plus one, so deleting a file can
            // make the next shot overwrite an existing name.
            ScreenCapture.CaptureScreenshot(shfolder + string.Format("/screenshot{0}.png", System.IO.Directory.GetFiles(shfolder).Length + 1));
        }
    }
}
