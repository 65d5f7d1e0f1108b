/*
 * Lists the order record TYPE values as string constants, each identical to its own name. Names
 * starting with UserSubmit/User cover requests from users, Clerk covers clerk responses and
 * Exchange covers exchange reports. The rest cover positions, child orders and steps on staged
 * orders.
 */
namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// The TYPE values of order records.
    /// </summary>
    public static class OrderRecordTypes
    {
        /// <summary>
        /// These are const, so the compiler copies each value into every assembly that uses it;
        /// changing one requires recompiling all callers.
        /// </summary>
        public const string UserSubmitCompoundOrder = "UserSubmitCompoundOrder";
        public const string UserSubmitStagedOrder = "UserSubmitStagedOrder";
        public const string UserSubmitTradeReport = "UserSubmitTradeReport";
        public const string UserSubmitOrder = "UserSubmitOrder";
        public const string ForeignExecution = "ForeignExecution";
        public const string UserSubmitChange = "UserSubmitChange";
        public const string UserSubmitCancel = "UserSubmitCancel";
        /// <summary>
        /// ClerkAccept and ClerkReject are the two clerk outcomes for a submitted record.
        /// </summary>
        public const string ClerkAccept = "ClerkAccept";
        public const string ExchangeAcceptOrder = "ExchangeAcceptOrder";
        public const string ExchangeTradeOrder = "ExchangeTradeOrder";
        public const string ClerkReject = "ClerkReject";
        public const string ExchangeKillOrder = "ExchangeKillOrder";
        public const string UserSubmitAllocation = "UserSubmitAllocation";
        public const string UserSubmitAllocationEx = "UserSubmitAllocationEx";
        public const string UserSubmitBust = "UserSubmitBust";
        /// <summary>
        /// Unlike the others, this type starts with neither User, Clerk nor Exchange.
        /// </summary>
        public const string OvernightPosition = "OvernightPosition";
        public const string UserSubmitStatus = "UserSubmitStatus";
        public const string ExchangeReportStatus = "ExchangeReportStatus";
        public const string UserCreateBulkOrder = "UserCreateBulkOrder";
        /// <summary>
        /// AddChildOrder and RemoveChildOrder form a matching pair for child orders.
        /// </summary>
        public const string AddChildOrder = "AddChildOrder";
        public const string RemoveChildOrder = "RemoveChildOrder";
        public const string UserClaimStagedOrder = "UserClaimStagedOrder";
        public const string UserSubmitRFQ = "UserSubmitRFQ";
        public const string ExchangeQuote = "ExchangeQuote";
        public const string UserCancelRFQ = "UserCancelRFQ";
        public const string UserSubmitShortVolume = "UserSubmitShortVolume";
        public const string UserSubmitIndicationOfInterest = "UserSubmitIndicationOfInterest";
        public const string ExchangeBustOrder = "ExchangeBustOrder";
        public const string StagedOrderStepout = "StagedOrderStepout";
        /// <summary>
        /// Comparisons against these values must match exactly, including case.
        /// </summary>
        public const string UserSubmitCancelAll = "UserSubmitCancelAll";
    }
}
