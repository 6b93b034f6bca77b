/*
 * Drives a Moments Recorder taken from the assigned camera: Start hooks up progress logging,
 * StartRecord records, and StopRecord pauses and, when save is true, writes the GIF.
 */
using Moments;
using UnityEngine;

public class GifRecorderController : MonoBehaviour
{
    public Camera cam;
    public Recorder recorder;
    public string gifPath;

    // Use this for initialization
    void Start()
    {
        recorder = cam.GetComponent<Recorder>();
        recorder.OnFileSaveProgress += OnFileSaveProgress;
    }

    public void StartRecord()
    {
        recorder.Record();
    }

    public void StopRecord(bool save = false)
    {
        recorder.Pause();
        if (save)
        {
            recorder.OnFileSaved += OnFileSaved;
            recorder.Save();
        }
    }

    void OnFileSaveProgress(int id, float percent)
    {
        // The progress value is multiplied by 100 before it is logged.
        Debug.Log(percent * 100);
    }

    void OnFileSaved(int id, string path)
    {
        // The handler removes itself first, so each subscription made in StopRecord answers one
        // save.
        recorder.OnFileSaved -= OnFileSaved;
        Debug.Log("GIF: " + path);

        // Get file size
        System.IO.FileInfo info = new System.IO.FileInfo(path);
        Debug.Log(info.Length);
    }
}
