/*
 * Shows a cash amount in the attached TextMeshPro text, formatted by the formatter that the
 * serialized format type selects.
 */
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class CashDisplayHelper : CashDisplayer
    {
        [SerializeField]
        private CashFormatType _cashFormatType;

        private ICashFormatter _cashFormatter;

        [SerializeField] private TextMeshProUGUI _textMeshPro;


        public override void DisplayCash(long cash)
        {
            // The formatter is fetched on every call; the factory hands back shared instances, so
            // nothing new is built.
            _cashFormatter = CashFormatterFactory.CreateCashFormatter(_cashFormatType);
            _textMeshPro.text = _cashFormatter.GetText(cash);
        }
    }
}
