/*
 * Reads and writes the pirate button's bloom amount and HSV adjustment on its renderer's material,
 * converting between the shader properties and PirateButtonShaderSetting.
 */
using UnityEngine;

namespace PirateKings.Game.Wheel.AutoSpin
{
    public class PirateButtonHSV: MonoBehaviour
    {
        [SerializeField]
        private Renderer _buttonHueRenderer;

        private Material _buttonHueMaterial;

        private Material ButtonHueMaterial
        {
            get
            {
                if (_buttonHueMaterial == null)
                {
                    // Renderer.material gives this renderer its own material instance, so changes
                    // here don't touch other renderers sharing the material; it is cached so the
                    // instance is fetched once.
                    _buttonHueMaterial = _buttonHueRenderer.material;
                }
                return _buttonHueMaterial;
            }
        }

        public void SetShaderSetting(PirateButtonShaderSetting value)
        {
            ButtonHueMaterial.SetFloat("_IllumAmount", value.bloom);
            ButtonHueMaterial.SetVector("_HSVAAdjust", value.hsvColor.ToVector4());
        }

        public PirateButtonShaderSetting GetShaderSetting()
        {
            float bloom = ButtonHueMaterial.GetFloat("_IllumAmount");
            Vector4 hsvValue = ButtonHueMaterial.GetVector("_HSVAAdjust");
            // Only x, y and z of the stored vector become the HSV color, so any fourth component
            // is not read back.
            return new PirateButtonShaderSetting
            {
                bloom = bloom,
                hsvColor = new HSVColor(hsvValue.x, hsvValue.y, hsvValue.z)
            };
        }
    }
}
