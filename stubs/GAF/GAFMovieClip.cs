// Stand-in for the GAF animation player (GAF.Core.GAFMovieClip): keeps sequence, frame and playing state; plays nothing.
using UnityEngine;

namespace GAF.Core
{
	[RequireComponent(typeof(MeshRenderer))]
	public class GAFMovieClip : MonoBehaviour
	{
		[SerializeField] string sequence = "";
		[SerializeField] uint frame = 1;
		[SerializeField] bool playing = true;
		[SerializeField] Color color = Color.white;

		// host-facing reads
		public string CurrentSequence => sequence;
		public uint CurrentFrame => frame;
		public bool IsPlaying => playing;

		public void setSequence(string sequenceName, bool playImmediately) { sequence = sequenceName; frame = 1; playing = playImmediately; }
		public void gotoAndStop(uint frameNumber) { frame = frameNumber; playing = false; }
		public void gotoAndPlay(uint frameNumber) { frame = frameNumber; playing = true; }
		/// <summary>
		/// The stub keeps only the multiplier and ignores the offset, which GAF also applies.
		/// </summary>
		public void setColorAndOffset(Color multiplier, Vector4 offset) { color = multiplier; }
	}
}
