// Stand-in for the Moments GIF recorder component; for now it only compiles: it records nothing.
using System;
using UnityEngine;

namespace Moments
{
	public class Recorder : MonoBehaviour
	{
		public Action<int, float> OnFileSaveProgress;
		public Action<int, string> OnFileSaved;
	}
}
