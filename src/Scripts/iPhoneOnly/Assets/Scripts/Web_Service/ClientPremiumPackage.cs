using System.Collections.Generic;

/// <summary>
/// Container for web data of a premium package
/// </summary>
public class ClientPremiumPackage
{
	public string ID;
	public List<PremiumItem> Items; //Contains the items of the package
	public int BestValueIndex;
	public int BestSellerIndex;

	public void PopulateExtraData()
	{
		if (Items == null)
			return;
		
		if(BestValueIndex >=0 && BestValueIndex < Items.Count)
			Items[BestValueIndex].IsItemBestValue = true;
		if(BestSellerIndex >= 0 && BestSellerIndex < Items.Count)
			Items[BestSellerIndex].IsItemBestSeller = true;
	}
}
