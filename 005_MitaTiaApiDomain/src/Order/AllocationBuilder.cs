using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Order
{

    /// <summary>
    /// this is a builder class for preparing a SendOrder() call. You use this to build the kind
    /// of order you want, and then call the Build() method to get the string to send.
    /// </summary>
    public class AllocationBuilder : OrderBuilder
    {
        /// <summary>
        /// Source order fields and all four target account parts are required, and any missing
        /// value throws before a field is set.
        /// </summary>
        public AllocationBuilder(
            OrderCache cache, 
            OrderRecord source,                             //order to allocate from
            string tgtBank, string tgtBranch, string tgtCustomer, string tgtDeposit,    //target account
            int shares,                                     //how many shares to allocate
            Price price,                                    //execution price
            bool allocEx,
            OrderRecord bulkOrderTarget = null ) : base( cache )
        {

            // Bulk orders are accepted too, although the error message lists only two source
            // types.
            if (source.Type == null ||
                (source.Type != "UserSubmitOrder" &&
                    source.Type != "ForeignExecution" &&
                    source.Type != "UserCreateBulkOrder"
                    )
                )
                throw new ArgumentException("Can only build allocation from UserSubmitOrder or ForeignExectuion");
            if (string.IsNullOrEmpty(source.DispName)) throw new ArgumentException("missing DispName");
            if (string.IsNullOrEmpty(source.Exchange)) throw new ArgumentException("missing Exchange");
            if (string.IsNullOrEmpty(source.Bank)) throw new ArgumentException("missing Bank");
            if (string.IsNullOrEmpty(source.Branch)) throw new ArgumentException("missing Branch");
            if (string.IsNullOrEmpty(source.Customer)) throw new ArgumentException("missing Customer");
            if (string.IsNullOrEmpty(source.Deposit)) throw new ArgumentException("missing Deposit");
            if (string.IsNullOrEmpty(source.OrderId)) throw new ArgumentException("missing OrderId");

            if (string.IsNullOrEmpty(tgtBank)) throw new ArgumentException("missing tgtBank");
            if (string.IsNullOrEmpty(tgtBranch)) throw new ArgumentException("missing tgtBranch");
            if (string.IsNullOrEmpty(tgtCustomer)) throw new ArgumentException("missing tgtCustomer");
            if (string.IsNullOrEmpty(tgtDeposit)) throw new ArgumentException("missing tgtDeposit");

            // The order stays on the source account; the target account travels separately in
            // ALLOC_BBCD.
            Set("BANK", FieldType.StringScalar, source.Bank);
            Set("BRANCH", FieldType.StringScalar, source.Branch);
            Set("CUSTOMER", FieldType.StringScalar, source.Customer);
            Set("DEPOSIT", FieldType.StringScalar, source.Deposit);
            Set("REFERS_TO_ID", FieldType.StringScalar, source.OrderId);
            Set("DISP_NAME", FieldType.StringScalar, source.DispName);
            Set("EXCHANGE", FieldType.StringScalar, source.Exchange);

            Set("TYPE", FieldType.StringScalar, allocEx ? "UserSubmitAllocationEx" : "UserSubmitAllocation");
            // Target account sent as "bank,branch,customer,deposit", in that order.
            Set("ALLOC_BBCD", FieldType.StringScalar, string.Join(",", new[] { tgtBank, tgtBranch, tgtCustomer, tgtDeposit }));
            Set("VOLUME", FieldType.IntScalar, shares);
            Set("PRICE", FieldType.PriceScalar, price);

            // With a bulk order target its id goes in REMOTE_ID and ORDER_FLAGS is set to 8;
            // otherwise neither field is sent.
            if (bulkOrderTarget != null)
            {
                Set("REMOTE_ID", FieldType.StringScalar, bulkOrderTarget.OrderId);
                Set("ORDER_FLAGS", FieldType.IntScalar, 8);
            }

        }

        /// <summary>
        /// this method gets called right before the call to Build() to prepare the row.
        /// sub-classes can implement this method to set any last minute fields
        /// </summary>

        protected override void PrepareRow()
        {
        }
    }
}
