// Stand-in for UnityEngine.UI.Text: a UI label keeping its string; its preferred width counts half an em a character.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField]
		private string _text = "";
		[SerializeField]
		private int _fontSize = 14;

		public virtual string text
		{
			get { return _text; }
			set
			{
				if (_text == value)
					return;
				_text = value ?? "";
				SetVerticesDirty();
			}
		}

		public float preferredWidth => _text.Length * _fontSize * 0.5f;
	}
}
