// Stand-in for the Moments GIF recorder component: no renderer gives it frames, so it records nothing; Save writes a placeholder GIF file and raises the progress and saved events with its path.
using System;
using System.IO;
using UnityEngine;

namespace Moments
{
	public class Recorder : MonoBehaviour
	{
		public Action<int, float> OnFileSaveProgress;
		public Action<int, string> OnFileSaved;

		static int workers;

		public void Record() { }
		public void Pause() { }

		// An empty 1x1 GIF (header, screen descriptor, trailer) in the temp folder, named as Moments names its files.
		public void Save()
		{
			int id = ++workers;
			string path = Path.Combine(Path.GetTempPath(), "GifCapture-" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".gif");
			File.WriteAllBytes(path, new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0, 0, 0, 0x3B });
			OnFileSaveProgress?.Invoke(id, 1f);
			OnFileSaved?.Invoke(id, path);
		}
	}
}
