// Stand-in for the framework's sound (bririlin.unity.ui): no audio. State 0 before playing or
// after Stop, 2 while playing, 3 once a non-looping sound's length in frames has passed (frames
// counted by SoundPlayer.Tick).
namespace bririlin.unity.ui
{
	public class SoundBase
	{
		private int frames_;
		private int loop_;
		private int soundType_;
		private int state_;
		private long startFrame_;

		public SoundBase(int frames)
		{
			frames_ = frames;
		}

		// -1 loops without end.
		public void SetLoop(int loop)
		{
			loop_ = loop;
		}

		// 0 music, 1 sound effect: the SoundPlayer channel it plays on.
		public void SetSoundType(int type)
		{
			soundType_ = type;
		}

		public int GetState()
		{
			if (state_ == 2 && loop_ != -1 && SoundPlayer.frame_ - startFrame_ >= frames_)
			{
				state_ = 3;
			}
			return state_;
		}

		public void Stop()
		{
			state_ = 0;
		}

		internal void Start()
		{
			state_ = 2;
			startFrame_ = SoundPlayer.frame_;
		}
	}
}
