public class SelectableFlag : SelectableProfileItem
{
	protected override string IconPath
	{
		get { return "Flags/flag_{0}"; }
	}
}
