/*
 * Debug panel that, once at Start, writes the operating system, device model, device name and
 * unique device identifier into a text field, one per line.
 */
using PirateKings.Debug.AdminPanel.Common;
using System.Text;
using MideRel.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Debug.AdminPanel.MainScene
{
    public class SystemInfoDebugPanel : BasicOpenPanel
    {
        [SerializeField]
        private Text _systemInfoText;

        protected void Start()
        {
            SetupSysInfoText();
        }

        private void SetupSysInfoText()
        {
            // Built once at Start; the text is not refreshed later.
            var builder = new StringBuilder();

            builder.AppendLine("OS: " + SystemInfo.operatingSystem);
            builder.AppendLine("Device Model: " + SystemInfo.deviceModel);
            builder.AppendLine("Device Name: " + SystemInfo.deviceName);
            builder.AppendLine("Device Id: " + JellyUniqueIdentifierUtil.GetUniqueIdentifier());
            _systemInfoText.text = builder.ToString();
        }
    }
}
