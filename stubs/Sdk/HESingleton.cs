// Stand-in for the publisher's HE game library: HESingleton<T>, a plain holder of one instance.
public class HESingleton<T> where T : class, new()
{
	static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null) _instance = new T();
			return _instance;
		}
	}
}
