using PirateKings.Assets.Scripts.Framework.Helpers;
using PirateKings.Framework.Helpers;
using Xunit;

namespace Tests.Core
{
	public class FormatHelperTests
	{
		[Theory]
		[InlineData(999L, "999")]
		[InlineData(1000L, "1K")]
		[InlineData(1500L, "1.5K")]
		[InlineData(25300L, "25.3K")]
		[InlineData(2500000L, "2.5M")]
		public void CashIsShortenedToThousandsAndMillions(long amount, string expected)
		{
			Assert.Equal(expected, amount.GetStringForAmountKM());
		}

		[Theory]
		[InlineData(4 * 86400 + 3 * 3600, "4d 3h")]
		[InlineData(5 * 3600 + 7 * 60, "5h 7m")]
		[InlineData(12 * 60 + 5, "12m 5s")]
		[InlineData(42, "42s")]
		public void TimerShowsTheTwoLargestUnits(int seconds, string expected)
		{
			Assert.Equal(expected, TimersTimeDefaultFormatHelper.GetFormatedTime(seconds));
		}
	}
}
