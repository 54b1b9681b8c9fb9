// Replacement for UniRx.BoolReactiveProperty (UniRx): a ReactiveProperty of bool.
namespace UniRx
{
	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty(bool initialValue) : base(initialValue)
		{
		}
	}
}
