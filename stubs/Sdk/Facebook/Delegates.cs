// Stand-in for the Facebook SDK: the callback delegates of Facebook.Unity.
namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);
}
