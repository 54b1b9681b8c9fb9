using System;
using System.Collections.Generic;

namespace Web_Service.ServerObjects.DataObjects
{
    public class GiftData : IComparable<GiftData>
    {
        public enum SourceType
        {
            Player,
            Tournament
        }

        public enum GiftStatusType
        {
            New,
            Seen
        }

        public string GiftId;
        public GiftPlayer From;
        public SourceType Source;
        public GiftStatusType Status;
        public int ExpiresInSecs;
        public bool IsClaimed;
        public List<ValuablesAmountData> Valuables;

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(GiftId) && Valuables != null && Valuables.Count > 0; }
        }

        /// <summary>The claim list's order (ClaimGiftsMediator sorts the gifts): the new gifts first.</summary>
        public int CompareTo(GiftData other)
        {
            return Status.CompareTo(other.Status);
        }

        public override string ToString()
        {
            return string.Format("GiftId = {0}, From = {1}, Source = {2}, Status = {3}, IsClaimed = {4}", GiftId, From, Source, Status, IsClaimed);
        }
    }
}
