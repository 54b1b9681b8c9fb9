// Stand-in for TMPro.TextMeshProUGUI: a TextMesh Pro text in a UI canvas.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
