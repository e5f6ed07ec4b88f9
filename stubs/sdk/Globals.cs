// Stand-in for the publisher's SDK glue: the Singleton<Globals> chain that holds the signed-in
// player's id. No sign-in service here, so the id is empty.
public class Singleton<T> where T : new()
{
	private static T instance_;

	public static T Instance
	{
		get
		{
			lock (typeof(Singleton<T>))
			{
				if (instance_ == null)
				{
					instance_ = new T();
				}
				return instance_;
			}
		}
	}
}

public class Globals
{
	public GameDataManager MGameDataManager = new GameDataManager();
}

public class GameDataManager
{
	public ActorData MActorData = new ActorData();
}

public class ActorData
{
	public string PlayerID = string.Empty;
}
