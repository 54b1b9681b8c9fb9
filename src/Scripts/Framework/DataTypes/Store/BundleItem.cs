/*
 * Pairs a player resource type with an amount and formats that amount for display according to its
 * type.
 */
using System;

namespace PirateKings.Framework.DataTypes.Store
{
    public class BundleItem
    {
        public PlayerResourceType Valuable;
        public long Amount;

        public String GetFormatedAmount()
        {
            switch (Valuable)
            {
                // Cash uses the KM formatter and spins use the period formatter; any other
                // resource, such as Shield, prints the raw number.
                case PlayerResourceType.Cash:
                    
                    return PirateKings.Assets.Scripts.Framework.Helpers.CashAmountFormatHelper.GetStringForAmountKM(Amount);
                   
                 case PlayerResourceType.Spins:
                    
                    return PirateKings.Assets.Scripts.Framework.Helpers.CashAmountFormatHelper.GetStringForAmountWithPeriod(Amount);
                 
                default:
                    
                    return Amount.ToString();
            }
        }

    }
}
