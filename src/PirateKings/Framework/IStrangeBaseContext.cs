namespace PirateKings.Framework
{
	public interface IStrangeBaseContext
	{
		T GetInstance<T>();

		T GetInstance<T>(object name);
	}
}
