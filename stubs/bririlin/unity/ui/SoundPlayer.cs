// Stand-in for the framework's sound device (bririlin.unity.ui): no audio, so volume and mute
// (0 music, 1 sound effects) are not kept. It keeps the frame count that sound lengths are measured
// in; the host calls Tick once a frame.
namespace bririlin.unity.ui
{
	public class SoundPlayer
	{
		private static SoundPlayer instance_ = new SoundPlayer();
		internal static long frame_;

		public static SoundPlayer GetInstance()
		{
			return instance_;
		}

		// Host side: one frame has passed.
		public static void Tick()
		{
			frame_++;
		}

		public void SetVolume(int channel, int volume)
		{
		}

		public void SetMute(int channel, bool mute)
		{
		}

		// Would hand the volumes to the device; there is none.
		public void ReflectVolumeAndMute()
		{
		}

		public void Play(SoundBase sound)
		{
			sound.Start();
		}
	}
}
