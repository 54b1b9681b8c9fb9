// Stand-in for TMPro.TMP_Text: the base of TextMesh Pro's texts, keeping its string, alignment and outline.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		[SerializeField]
		private string _text = "";
		[SerializeField]
		private TextAlignmentOptions _alignment;
		[SerializeField]
		private Color32 _outlineColor = new Color32(0, 0, 0, 255);
		[SerializeField]
		private bool _isRightToLeftText;
		[SerializeField]
		private Material _fontMaterial;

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

		public TextAlignmentOptions alignment
		{
			get { return _alignment; }
			set { _alignment = value; }
		}

		public Color32 outlineColor
		{
			get { return _outlineColor; }
			set { _outlineColor = value; }
		}

		public Material fontMaterial
		{
			get { return _fontMaterial; }
			set
			{
				_fontMaterial = value;
				SetMaterialDirty();
			}
		}

		public bool isRightToLeftText
		{
			get { return _isRightToLeftText; }
			set { _isRightToLeftText = value; }
		}
	}
}
