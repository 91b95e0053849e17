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

            // The file number starts at the count of files in the folder plus one and skips names
            // that are taken, so a deleted file never makes the next shot overwrite another.
            int shot = System.IO.Directory.GetFiles(shfolder).Length + 1;
            while (System.IO.File.Exists(shfolder + string.Format("/screenshot{0}.png", shot))) { shot++; }
            ScreenCapture.CaptureScreenshot(shfolder + string.Format("/screenshot{0}.png", shot));
        }
    }
}
