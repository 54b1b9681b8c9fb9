/*
 * Base component for anything that can show a cash amount.
 */
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay
{
	public abstract class CashDisplayer : MonoBehaviour
	{
		public abstract void DisplayCash(long cash);
	}
}
