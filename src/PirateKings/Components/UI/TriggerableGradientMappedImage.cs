/*
 * Extends the gradient-mapped image with a serialized on/off flag, written to each vertex's uv1.y
 * as 1 or 0 alongside the inherited values. SetEffectApplied changes the flag and marks the
 * vertices dirty, so the next rebuild writes it.
 */
using UnityEngine;
using UnityEngine.UI;
namespace PirateKings.Components.UI
{
	[AddComponentMenu("Game Studio/UI/Triggerable Gradient Mapped Image")]
	public class TriggerableGradientMappedImage : GradientMappedImage
	{
		[SerializeField]
		private bool _isEffectApplied = false;		
		protected override void OnPopulateMesh( VertexHelper toFill )
		{
			base.OnPopulateMesh( toFill );

			// The base pass has already written the color, tangent and uv1.x. This loop rewrites
			// them and adds uv1.y.
			UIVertex[] vertices = new UIVertex[ toFill.currentVertCount ];
			for ( int i = 0 ; i < toFill.currentVertCount ; ++i )
			{
				toFill.PopulateUIVertex( ref vertices[ i ], i );

				var vertex = vertices[ i ];
				vertex.color = LightestColor;
				vertex.tangent = DarkestColor;
				vertex.uv1.x = Brightness;
				// For example, SetEffectApplied(true) gives uv1 = (Brightness, 1) on every vertex.
				vertex.uv1.y = IsEffectApplied ? 1 : 0;
				toFill.SetUIVertex( vertex, i );
			}
		}
		public void SetEffectApplied( bool isEffectApplied )
		{
			_isEffectApplied = isEffectApplied;
			SetVerticesDirty();
		}
		public bool IsEffectApplied
		{
			get
			{
				return _isEffectApplied;
			}
		}
    }
}
