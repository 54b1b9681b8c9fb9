/*
 * An Image that packs gradient parameters into every vertex of its mesh: the lightest color goes
 * into the vertex color, the darkest into the tangent, and the brightness into uv1.x. Values can
 * be set directly, or copied from a shared GradientMappedImageSettings asset. While the image is
 * enabled it listens to that asset, so an edit to the asset updates every image that uses it. Each
 * update marks the vertices dirty, and the next rebuild runs OnPopulateMesh to write the new
 * values.
 */
using PirateKings.Assets.Scripts.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Components.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Game Studio/UI/Gradient Mapped Image")]
    public class GradientMappedImage : Image
    {
        /// <summary>
        /// Optional. When it is set, its values overwrite the three fields below at Start, on
        /// SetSettings, and whenever it raises SettingsChanged.
        /// </summary>
        public GradientMappedImageSettings Settings;
        public Color LightestColor;
        public Color DarkestColor;

        public float Brightness = 0.2f;

        protected override void Start()
        {
            base.Start();

            if (Settings != null)
            {
                SetSettings();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribing here and unsubscribing in OnDisable keeps a disabled image from reacting
            // to edits of the shared asset.
            SubscribeToSettingsChange();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            UnsubscribeFromSettingsChange();
        }

        private void SubscribeToSettingsChange()
        {
            if (Settings != null)
            {
                Settings.SettingsChanged += SetSettings;
            }
        }

        private void UnsubscribeFromSettingsChange()
        {
            if (Settings != null)
            {
                Settings.SettingsChanged -= SetSettings;
            }
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);

            // The base class builds the normal Image quad first. Each vertex is then read back,
            // overwritten and written back by index, which replaces the Image's own tint color.
            UIVertex[] vertices = new UIVertex[toFill.currentVertCount];
            for (int i = 0; i < toFill.currentVertCount; ++i)
            {
                toFill.PopulateUIVertex(ref vertices[i], i);

                var vertex = vertices[i];
                vertex.color = LightestColor;
                // The Color converts to the tangent's Vector4 as (r, g, b, a).
                vertex.tangent = DarkestColor;
                vertex.uv1.x = Brightness;

                toFill.SetUIVertex(vertex, i);
            }
        }

        public void UpdateBrightness(float brightness)
        {
            Brightness = brightness;
            // This schedules a mesh rebuild, so the new brightness reaches the vertices through
            // OnPopulateMesh.
            SetVerticesDirty();
        }


        public void UpdateVertexColorGradient(Color lightest, Color darkest)
        {
            LightestColor = lightest;
            DarkestColor = darkest;
            SetVerticesDirty();
        }

        public void SetSettings(GradientMappedImageSettings newSettings)
        {
            // Returning early on the same asset stops the handler from being added twice.
            if (Settings == newSettings)
            {
                return;
            }

            // This must run before Settings is replaced so the handler is removed from the old
            // asset, not the new one.
            UnsubscribeFromSettingsChange();

            Settings = newSettings;
            SubscribeToSettingsChange();

            if (Settings != null)
            {
                SetSettings();
            }
        }

        private void SetSettings()
        {
            UpdateVertexColorGradient(Settings.LightestColor, Settings.DarkestColor);
            UpdateBrightness(Settings.Brightness);
        }

        public void SetVertexColorMaterial(Material vertexColorMaterial)
        {
            material = vertexColorMaterial;
            SetMaterialDirty();
        }

        public bool HasSettings(GradientMappedImageSettings settings)
        {
            if (settings == null)
            {
                return true;
            }

            // Returns true for a null asset. Brightness matches within 0.001, so 0.2 against
            // 0.2005 passes.
            return System.Math.Abs(Brightness - settings.Brightness) < 0.001f
                && LightestColor == settings.LightestColor
                && DarkestColor == settings.DarkestColor;
        }
    }
}
