// Stand-in for the framework's sound device (bririlin.unity.ui): no audio. It keeps each
// channel's volume and mute (0 music, 1 sound effects) and the frame count that sound lengths are
// measured in; the host calls Tick once a frame.
namespace bririlin.unity.ui
{
	public class SoundPlayer
	{
		private static SoundPlayer instance_ = new SoundPlayer();
		internal static long frame_;

		private int[] volume_ = new int[] { 255, 255 };
		private bool[] mute_ = new bool[2];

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
			volume_[channel] = volume;
		}

		public int GetVolume(int channel)
		{
			return volume_[channel];
		}

		public void SetMute(int channel, bool mute)
		{
			mute_[channel] = mute;
		}

		public bool IsMute(int channel)
		{
			return mute_[channel];
		}

		// Would hand the kept volumes to the device; there is none.
		public void ReflectVolumeAndMute()
		{
		}

		public void Play(SoundBase sound)
		{
			sound.Start();
		}
	}
}
