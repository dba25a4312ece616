// Stand-in for the maker's BGC.Audio library. The audio device is not rebuilt: a tone stream only
// describes its tone, and the clip player counts as playing until Time.time passes the stream's length.
using UnityEngine;

namespace BGC.Audio
{
	public interface IBGCStream
	{
		/// <summary>Length in seconds.</summary>
		double Duration { get; }
	}

	public class ToneStream : IBGCStream
	{
		public readonly double frequency;
		public readonly double levelDB;

		public double Duration { get; }

		public ToneStream(double frequency, double levelDB, double duration)
		{
			this.frequency = frequency;
			this.levelDB = levelDB;
			Duration = duration;
		}
	}

	public class BGCClipPlayer : MonoBehaviour
	{
		private float endTime = -1f;

		public bool IsPlaying => Time.time < endTime;

		/// <param name="loop">Plays the stream until it is stopped.</param>
		public void PlayStream(IBGCStream stream, bool loop)
		{
			endTime = loop ? float.MaxValue : Time.time + (float)stream.Duration;
		}

		/// <param name="fade">Ignored: there is no audio device to fade.</param>
		public void Stop(bool fade = false)
		{
			endTime = -1f;
		}

		public void Clear() => Stop();
	}
}

namespace BGC.Audio.Visualization
{
	public struct PlotPoint { }
}
