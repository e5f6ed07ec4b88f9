// Stand-in for the publisher's SDK glue: the distribution channel. No channel here.
public static class ThirdPartyPlatform
{
	public static string ChannelId = string.Empty;
}
