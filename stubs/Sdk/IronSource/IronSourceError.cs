// Stand-in for the IronSource ads SDK: an error that an ad call reports.
public class IronSourceError
{
	private readonly int _code;
	private readonly string _description;

	public IronSourceError(int errorCode, string errorDescription)
	{
		_code = errorCode;
		_description = errorDescription;
	}

	public string getDescription()
	{
		return _description;
	}

	public override string ToString()
	{
		return _code + " : " + _description;
	}
}
