// Stand-in for the publisher's SDK glue (analytics/ads): no SDK and no ad service here, so both
// calls do nothing.
public static class TalkingDataGA
{
	/// <summary>No ad is shown.</summary>
	public static void DoCallAD(string arg)
	{
	}

	/// <summary>No SDK quit screen; the game goes on as if the SDK had returned.</summary>
	public static void DoSDKCallQuit()
	{
	}
}
