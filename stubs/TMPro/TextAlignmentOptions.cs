// Stand-in for TMPro.TextAlignmentOptions: how a TextMesh Pro text is aligned.
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		Left,
		Center,
		Right
	}
}
