/*
 * Builds the rows for order-related requests other than a plain new order: allocation or bulk book
 * trades, bulk orders, busts, cancels, cancel-alls, changes, claims and compound orders. Each
 * builder checks its source record or arguments, then writes a TYPE and the reference fields.
 * Those derived from OrderBuilder start from its generated tag and cache. Most write their fields
 * in the constructor and override PrepareRow with an empty body, which skips OrderBuilder's
 * required-setting checks. The compound builders hand back the parent row first and each leg's row
 * after it.
 */
using MitaTia.Api;
using MitaTia.Api.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MitaTia.Api.Domain.Order {
    public class BookTradeBuilder : OrderBuilder {
        /// <summary>
        /// Every check runs before any field is written. The target account parts are required only
        /// when the source has no RemoteId, because only then is the trade allocated to that
        /// account.
        /// </summary>
        public BookTradeBuilder(OrderCache cache, OrderRecord source,
            string tgtBank, string tgtBranch, string tgtCustomer, string tgtDeposit,
            int shares, Price price, OrderRecord bulkOrderTarget = null)
            : base(cache) {
            #region check vars
            if (String.IsNullOrEmpty(source.Bank)) {
                throw new ArgumentException("missing Bank");
            }
            if (String.IsNullOrEmpty(source.Branch)) {
                throw new ArgumentException("missing Branch");
            }
            if (String.IsNullOrEmpty(source.Customer)) {
                throw new ArgumentException("missing Customer");
            }
            if (String.IsNullOrEmpty(source.Deposit)) {
                throw new ArgumentException("missing Deposit");
            }
            if (String.IsNullOrEmpty(source.OrderId)) {
                throw new ArgumentException("missing OrderId");
            }
            if (String.IsNullOrEmpty(source.OrderTag)) {
                throw new ArgumentException("missing OrderTag");
            }
            // A source with a RemoteId adds to an existing bulk order instead, so an empty target
            // account is allowed.
            if (String.IsNullOrEmpty(source.RemoteId)) {
                if (String.IsNullOrEmpty(tgtBank)) {
                    throw new ArgumentException("missing tgtBank");
                }
                if (String.IsNullOrEmpty(tgtBranch)) {
                    throw new ArgumentException("missing tgtBranch");
                }
                if (String.IsNullOrEmpty(tgtCustomer)) {
                    throw new ArgumentException("missing tgtCustomer");
                }
                if (String.IsNullOrEmpty(tgtDeposit)) {
                    throw new ArgumentException("missing tgtDeposit");
                }
            }
            #endregion

            #region Set Key Fields
            // from the Remote:
            this.Set("BANK", FieldType.StringScalar, source.Bank);
            // The account always comes from the source order, not from the target parts.
            this.Set("BRANCH", FieldType.StringScalar, source.Branch);
            this.Set("CUSTOMER", FieldType.StringScalar, source.Customer);
            this.Set("DEPOSIT", FieldType.StringScalar, source.Deposit);

            // from you:
            if (String.IsNullOrEmpty(source.RemoteId) && !String.IsNullOrEmpty(source.RefersToId)) {
                // This branch runs only when the source has no RemoteId but refers to another
                // order. If both RemoteId and RefersToId are empty, neither branch runs and only
                // the common fields below are written.
                this.Set("REFERS_TO_ID", FieldType.StringScalar, source.RefersToId);
                this.Set("ORDER_FLAGS", FieldType.IntScalar, 0x40);
                this.Set("ORDER_FLAGS_2", FieldType.IntScalar, 0x800000);
                this.Set("PRICE", FieldType.PriceScalar, price);
                if (source.CommissionRate.HasValue) {
                    this.Set("COMMISSION_RATE", FieldType.DoubleScalar, source.CommissionRate);
                }
                if (source.CommissionRateType.HasValue) {
                    this.Set("COMMISSION_RATE_TYPE", FieldType.IntScalar, source.CommissionRateType);
                }
                if (!String.IsNullOrEmpty(source.GeneralMessage)) {
                    this.Set("GENERAL_MSG", FieldType.StringScalar, source.GeneralMessage);
                }
                if (source.NetPrice.HasValue) {
                    this.Set("USER_NET_PRICE", FieldType.PriceScalar, source.NetPrice.Value);
                }
                if (!String.IsNullOrEmpty(source.AllocationDestinationRoute)) {
                    this.Set("ALLOC_DEST_ROUTE", FieldType.StringScalar, source.AllocationDestinationRoute);
                }
                this.Set("USER_MESSAGE", FieldType.StringScalar, "Allocate to " + String.Join(",", tgtBank, tgtBranch, tgtCustomer, tgtDeposit));
            } else if (!String.IsNullOrEmpty(source.RemoteId)) {
                this.Set("REMOTE_ID", FieldType.StringScalar, source.RemoteId);
                this.Set("REFERS_TO_ID", FieldType.StringScalar, source.OrderId);
                this.Set("ORDER_FLAGS", FieldType.IntScalar, 0x48);
                this.Set("USER_MESSAGE", FieldType.StringScalar, "Add to Bulk Order" + source.RemoteId);
                this.Set("EXIT_VEHICLE", FieldType.StringScalar, "NONE");
                this.Set("BASISVALUE", FieldType.DoubleScalar, 1.0);
            }
            // Overwrites the generated tag with the source's tag, and TYPE below replaces the
            // base's UserSubmitOrder.
            this.Set("ORDER_TAG", FieldType.StringScalar, source.OrderTag);
            this.Set("BUYORSELL", FieldType.StringScalar, source.Buyorsell);
            this.Set("DISP_NAME", FieldType.StringScalar, source.DispName);
            this.Set("EXCHANGE", FieldType.StringScalar, source.Exchange);

            this.Set("TYPE", FieldType.StringScalar, "UserSubmitAllocationEx");
            // Written in both branches as the joined target parts; with null target parts the
            // joined text has empty items.
            this.Set("ALLOC_BBCD", FieldType.StringScalar, String.Join(",", tgtBank, tgtBranch, tgtCustomer, tgtDeposit));
            this.Set("VOLUME", FieldType.IntScalar, shares);
            // Comes after both branches, so a bulk target overrides any REMOTE_ID and ORDER_FLAGS
            // they wrote.
            if (bulkOrderTarget != null) {
                this.Set("REMOTE_ID", FieldType.StringScalar, bulkOrderTarget.OrderId);
                this.Set("ORDER_FLAGS", FieldType.IntScalar, 8);
            }
            #endregion
        }

        /// <summary>
        /// Empty on purpose, because every field is set in the constructor; the base checks for
        /// route, price and the other settings would otherwise reject this request.
        /// </summary>
        protected override void PrepareRow() {
        }
    }

    public class BulkOrderBuilder : OrderBuilder {
        public BulkOrderBuilder(OrderCache cache) : base(cache) { }

        /// <summary>
        /// Needs only account, symbol and side, unlike the seven settings a plain order requires.
        /// TYPE is written here, at build time, which replaces the base's UserSubmitOrder.
        /// </summary>
        protected override void PrepareRow() {
            #region check for presence of required settings
            if (!_accountSet)
                throw new OrderBuilderException("Account not set");
            if (!_symbolSet)
                throw new OrderBuilderException("Symbol not set");
            if (!_buyOrSellSet)
                throw new OrderBuilderException("BuyOrSell not set");
            #endregion

            #region Set Key Fields
            Set("TYPE", FieldType.StringScalar, "UserCreateBulkOrder");
            #endregion
        }
    }

    public class BustBuilder : OrderBuilder {
        /// <summary>
        /// Sets the account and reference fields from a filled or allocation record and marks the
        /// row as a bust.
        /// </summary>
        public BustBuilder(OrderCache cache, OrderRecord source) : base(cache) {
            #region check vars
            // Exactly three source types are accepted; a null type is rejected before the
            // comparisons.
            if (source.Type == null ||
                (source.Type != "ExchangeTradeOrder" && source.Type != "ForeignExecution" && source.Type != "UserSubmitAllocation")) {
                throw new ArgumentException("Can only build bust from ExchangeTradeOrder or ForeignExectuion");
            }
            if (String.IsNullOrEmpty(source.DispName)) {
                throw new ArgumentException("missing DispName");
            }
            if (String.IsNullOrEmpty(source.Exchange)) {
                throw new ArgumentException("missing Exchange");
            }
            if (String.IsNullOrEmpty(source.Bank)) {
                throw new ArgumentException("missing Bank");
            }
            if (String.IsNullOrEmpty(source.Branch)) {
                throw new ArgumentException("missing Branch");
            }
            if (String.IsNullOrEmpty(source.Customer)) {
                throw new ArgumentException("missing Customer");
            }
            if (String.IsNullOrEmpty(source.Deposit)) {
                throw new ArgumentException("missing Deposit");
            }
            if (String.IsNullOrEmpty(source.OrderId)) {
                throw new ArgumentException("missing OrderId");
            }
            #endregion

            #region Set Key Fields
            // from the Remote:
            this.Set("BANK", FieldType.StringScalar, source.Bank);
            this.Set("BRANCH", FieldType.StringScalar, source.Branch);
            this.Set("CUSTOMER", FieldType.StringScalar, source.Customer);
            this.Set("DEPOSIT", FieldType.StringScalar, source.Deposit);

            // from you:
            this.Set("REFERS_TO_ID", FieldType.StringScalar, source.OrderId);
            this.Set("DISP_NAME", FieldType.StringScalar, source.DispName);
            this.Set("EXCHANGE", FieldType.StringScalar, source.Exchange);
            this.Set("TYPE", FieldType.StringScalar, "UserSubmitBust");
            #endregion
        }

        /// <summary>
        /// All fields are written in the constructor, so nothing is checked or added here.
        /// </summary>
        protected override void PrepareRow() {
        }
    }
    /// <summary>
    /// Derives from RowBuilder directly, so it gets no generated order tag or cache.
    /// </summary>
    public class CancelBuilder : RowBuilder {
        private readonly OrderRecord _refersTo;
        private readonly bool isXAPI;
        public CancelBuilder(OrderRecord refersTo, bool isXAPI = false) {
            // In non-XAPI mode the record must carry what PrepareRow copies out of it. In XAPI
            // mode these checks are skipped and only the reference and tag are written later.
            if (!isXAPI) {
                if (String.IsNullOrEmpty(refersTo.DispName)) {
                    throw new ArgumentException("missing DispName");
                }
                if (!refersTo.Styp.HasValue) {
                    throw new ArgumentException("missing Styp");
                }
                if (String.IsNullOrEmpty(refersTo.ExitVehicle)) {
                    throw new ArgumentException("missing ExitVehicle");
                }
                if (String.IsNullOrEmpty(refersTo.OriginalOrderId)) {
                    throw new ArgumentException("missing OriginalOrderId");
                }
            } else
                this.isXAPI = isXAPI;
            // Fields are written from this new record in PrepareRow, not from the caller's record
            // at that later time.
            _refersTo = new OrderRecord(refersTo);
        }

        protected override void PrepareRow() {
            if (!isXAPI) {
                this.Set("DISP_NAME", FieldType.StringScalar, _refersTo.DispName);
                this.Set("STYP", FieldType.IntScalar, _refersTo.Styp);
                this.Set("EXIT_VEHICLE", FieldType.StringScalar, _refersTo.ExitVehicle);
            }

            this.Set("TYPE", FieldType.StringScalar, "UserSubmitCancel");
            // The cancel refers to OriginalOrderId, not OrderId.
            this.Set("REFERS_TO_ID", FieldType.StringScalar, _refersTo.OriginalOrderId);
            if (!String.IsNullOrEmpty(_refersTo.OrderTag)) {
                this.Set("ORDER_TAG", FieldType.StringScalar, _refersTo.OrderTag);
            }
        }
    }

    /// <summary>
    /// Cancels the open orders of one account, filtered by symbol and side. All fields are written
    /// at build time from values captured in the constructor.
    /// </summary>
    public class CancelAllBuilder : RowBuilder {
        // org fields
        private string _bank;
        private string _branch;
        private string _customer;
        private string _deposit;

        // filter fields
        private string _symbol;
        private string _side;

        /// <summary>
        /// The four account parts must be non-empty, but symbol and side may be null.
        /// </summary>
        public CancelAllBuilder(string bank, string branch, string customer, string deposit,
            string symbol, string side) {
            #region check fields
            if (String.IsNullOrEmpty(bank)) {
                throw new ArgumentException("missing bank");
            }
            if (String.IsNullOrEmpty(branch)) {
                throw new ArgumentException("missing branch");
            }
            if (String.IsNullOrEmpty(customer)) {
                throw new ArgumentException("missing customer");
            }
            if (String.IsNullOrEmpty(deposit)) {
                throw new ArgumentException("missing deposit");
            }
            #endregion

            _bank = bank;
            _branch = branch;
            _customer = customer;
            _deposit = deposit;

            // A null symbol or side becomes an empty string, so the field is always sent; the side
            // is sent in capitals, as the other builders send it.
            _symbol = symbol == null ? "" : symbol;
            _side = side == null ? "" : side.ToUpper();
        }

        protected override void PrepareRow() {
            // set ORG
            this.Set("BANK", FieldType.StringScalar, _bank);
            this.Set("BRANCH", FieldType.StringScalar, _branch);
            this.Set("CUSTOMER", FieldType.StringScalar, _customer);
            this.Set("DEPOSIT", FieldType.StringScalar, _deposit);

            // set type and filters
            this.Set("DISP_NAME", FieldType.StringScalar, _symbol);

            this.Set("TYPE", FieldType.StringScalar, "UserSubmitCancelAll");
            this.Set("BUYORSELL", FieldType.StringScalar, _side);
        }
    }

    /// <summary>
    /// Builds a change request by carrying over the referenced order's fields. The caller then
    /// adjusts what should change before the row is built.
    /// </summary>
    public class ChangeBuilder : OrderBuilder {
        protected OrderRecord _refersTo;

        public ChangeBuilder(OrderCache cache, OrderRecord refersTo) : base(cache) {
            _refersTo = new OrderRecord(refersTo);
            // Each field is copied except identity, status, type and news fields. The copied
            // ORDER_TAG, if the source has one, replaces the newly generated tag.
            foreach (IField f in refersTo.ToRow()) {
                string n = f.FieldInfo.Name;
                if (n == "ORDER_ID" || n == "ORIGINAL_ORDER_ID" || n == "TYPE" ||
                    n == "LINKED_ORDER_ID" || n == "CURRENT_STATUS" || n == "NEWS_DATE" || n == "NEWS_TIME")
                    continue;
                this.Set(f as Field);
            }
            // The type check runs after copying, so an unsupported source throws only once its
            // fields have been read.
            switch (refersTo.Type) {
                case "UserSubmitOrder":
                case "UserSubmitCompoundOrder":
                case "UserSubmitStagedOrder":
                    break;
                default:
                    throw new OrderBuilderException("Can only build change from UserSubmitOrder record");
            }
            string OrderId;
            if ((OrderId = refersTo.OrderId) == null)
                throw new OrderBuilderException("Can only build change from order");

            // The change refers to the order's OrderId; a null id was rejected just above.
            this.Set("REFERS_TO_ID", FieldType.StringScalar, OrderId);
        }

        /// <summary>
        /// TYPE is set only here because it was skipped during copying; until the row is built it
        /// still reads UserSubmitOrder from the base.
        /// </summary>
        protected override void PrepareRow() {
            this.Set("TYPE", FieldType.StringScalar, "UserSubmitChange");
        }
    }

    public class ClaimBuilder : OrderBuilder {
        /// <summary>
        /// Claims a staged order for its own account. The id and all four account parts must be
        /// present, and each check throws ArgumentException before any field is written.
        /// </summary>
        public ClaimBuilder(OrderCache cache, OrderRecord stagedOrdertoClaim) : base(cache) {
            if (cache == null) throw new ArgumentNullException("cache");
            if (stagedOrdertoClaim == null) throw new ArgumentException("stagedOrderToClaim");
            if (String.IsNullOrEmpty(stagedOrdertoClaim.OrderId)) throw new ArgumentException("OrderId required");
            if (String.IsNullOrEmpty(stagedOrdertoClaim.Bank)) throw new ArgumentException("Bank required");
            if (String.IsNullOrEmpty(stagedOrdertoClaim.Branch)) throw new ArgumentException("Branch required");
            if (String.IsNullOrEmpty(stagedOrdertoClaim.Customer)) throw new ArgumentException("Customer required");
            if (String.IsNullOrEmpty(stagedOrdertoClaim.Deposit)) throw new ArgumentException("Deposit required");
            this.Set("TYPE", FieldType.StringScalar, "UserClaimStagedOrder");
            this.Set("REFERS_TO_ID", FieldType.StringScalar, stagedOrdertoClaim.OrderId);
            this.Set("BANK", FieldType.StringScalar, stagedOrdertoClaim.Bank);
            this.Set("BRANCH", FieldType.StringScalar, stagedOrdertoClaim.Branch);
            this.Set("CUSTOMER", FieldType.StringScalar, stagedOrdertoClaim.Customer);
            this.Set("DEPOSIT", FieldType.StringScalar, stagedOrdertoClaim.Deposit);
        }

        /// <summary>
        /// Nothing is required beyond what the constructor checked.
        /// </summary>
        protected override void PrepareRow() {
        }
    }

    /// <summary>
    /// Changes a compound order and its legs together. The parent change comes from the base
    /// constructor, and each leg gets its own ChangeBuilder.
    /// </summary>
    public class CompoundChangeBuilder : ChangeBuilder {
        private readonly ChangeBuilder[] _legs;
        public CompoundChangeBuilder(OrderCache cache, OrderRecord refersTo, params OrderRecord[] legs)
            : base(cache, refersTo) {
            if (refersTo.Type != "UserSubmitCompoundOrder")
                throw new OrderBuilderException("Parent order must be compound");
            // The leg count is checked only when the parent has no pair spread type; for pairs any
            // number of legs passes here.
            if (!refersTo.PairSpreadType.HasValue) {
                if (!refersTo.SpreadLegCount.HasValue) {
                    throw new OrderBuilderException("Parent order does not have SpreadLegCount");
                } else if (legs.Length != refersTo.SpreadLegCount) {
                    throw new OrderBuilderException("Incorrect number of legs");
                }
            }

            _legs = new ChangeBuilder[legs.Length];
            // The legs must be passed in leg-number order: the first must have SpreadLegNumber 1,
            // the second 2, and so on. Each must link to the parent's OrderId.
            for (int i = 0; i < legs.Length; i++) {
                if (legs[i].LinkedOrderId == null ||
                    legs[i].LinkedOrderId != refersTo.OrderId) {
                    throw new OrderBuilderException("Leg not linked to parent");
                }

                if (!legs[i].SpreadLegNumber.HasValue || legs[i].SpreadLegNumber != (i + 1)) {
                    throw new OrderBuilderException("Incorrect leg number");
                }

                _legs[i] = new ChangeBuilder(cache, legs[i]);
            }
        }

        /// <summary>
        /// Index i is zero-based, so Legs(0) is leg number 1. Indexes past the end throw
        /// OrderBuilderException; negative ones fail on the array access itself.
        /// </summary>
        public ChangeBuilder Legs(int i) {
            if (i >= _legs.Length) {
                throw new OrderBuilderException("Array Bounds Error - Attempting to access Leg that doesn't exist");
            }
            return _legs[i];
        }

        /// <summary>
        /// Sets the type field
        /// </summary>
        protected override void PrepareRow() {
            this.Set("TYPE", FieldType.StringScalar, "UserSubmitChange");
        }

        /// <summary>
        /// Index 0 holds the parent's row and index i+1 holds leg i's row; for two legs the array
        /// has three rows.
        /// </summary>
        public Row[] Rows {
            get {
                Row[] result = new Row[_legs.Length + 1];
                result[0] = this.Row;
                for (int i = 0; i < _legs.Length; i++) {
                    result[i + 1] = _legs[i].Row;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Builds a parent order with linked legs. The constructor stamps the relationship, leg count
    /// and 1-based leg number on each leg.
    /// </summary>
    public class CompoundOrderBuilder : OrderBuilder {
        public enum CompoundCancellationType {
            Atomic = 1,
            AllOrNone = 2,
            AutonomousState = 3,
        }

        public enum CompoundOrderType {
            OrderCancelOrder = 0,
            OrderSendOrder = 1,
            Spread = 2,
            CoveredCall = 3,
            Basket = 4,
            Abstract = 5,
            SyntheticSpread = 6,
            Allocation = 7,
            SmartRouterChild = 8,
            Pair = 9,
            DeltaHedge = 10,
            ClientStagedOrderId = 11,
            List = 12,
            TicketList = 13,
            StagedSpread = 14,
            BracketOrder = 15,
            Cross = 16,
            DarkWheel = 17,
            StagedPair = 18,
            ServerManagedSpread = 19
        }

        /// <summary>
        /// The same array passed to the constructor is stored and shared with
        /// SetMitaTiaPairParameters through Legs.
        /// </summary>
        private readonly OrderBuilder[] _legs;
        internal OrderBuilder[] Legs {
            get { return _legs; }
        }

        /// <summary>
        /// Writes the same cancellation type to the parent and to every leg, including StagedPair
        /// legs that had none set in the constructor.
        /// </summary>
        public void SetCompoundCancellationType(CompoundCancellationType cancelType) {
            this.Set("LINKED_ORDER_CANCELLATION", FieldType.IntScalar, (int)cancelType);
            foreach (OrderBuilder leg in this.Legs) {
                leg.Set("LINKED_ORDER_CANCELLATION", FieldType.IntScalar, (int)cancelType);
            }
        }

        /// <summary>
        /// For example, a Pair with two legs gets SPREAD_NUM_LEGS 2 on the parent, and its legs get
        /// SPREAD_LEG_NUMBER 1 and 2, each with SPREAD_LEG_COUNT 2.
        /// </summary>
        public CompoundOrderBuilder(OrderCache cache, CompoundOrderType type, params OrderBuilder[] legs) : base(cache) {
            _legs = legs;

            int num_legs = legs.Length;

            this.Set("TYPE", FieldType.StringScalar, "UserSubmitCompoundOrder");
            this.Set("LINKED_ORDER_RELATIONSHIP", FieldType.IntScalar, (int)type);
            this.Set("LINKED_ORDER_CANCELLATION", FieldType.IntScalar, (int)CompoundCancellationType.AllOrNone);
            this.Set("SPREAD_NUM_LEGS", FieldType.IntScalar, num_legs);
            // StagedPair parents get no SPREAD_LEG_COUNT, and their legs get neither a
            // cancellation type nor SPREAD_NUM_LEGS.
            if (type != CompoundOrderType.StagedPair) {
                this.Set("SPREAD_LEG_COUNT", FieldType.IntScalar, num_legs);
            }

            for (int i = 0; i < num_legs; i++) {
                legs[i].Set("LINKED_ORDER_RELATIONSHIP", FieldType.IntScalar, (int)type);
                legs[i].Set("SPREAD_LEG_COUNT", FieldType.IntScalar, num_legs);
                legs[i].Set("SPREAD_LEG_NUMBER", FieldType.IntScalar, i + 1);
                if (type != CompoundOrderType.StagedPair) {
                    legs[i].Set("LINKED_ORDER_CANCELLATION", FieldType.IntScalar, (int)CompoundCancellationType.AllOrNone);
                    legs[i].Set("SPREAD_NUM_LEGS", FieldType.IntScalar, num_legs);
                }
            }
        }

        /// <summary>
        /// Same layout as CompoundChangeBuilder.Rows: the parent row first, then each leg's row in
        /// the order the legs were passed.
        /// </summary>
        public Row[] Rows {
            get {
                Row[] result = new Row[_legs.Length + 1];
                result[0] = this.Row;
                for (int i = 0; i < _legs.Length; i++) {
                    result[i + 1] = _legs[i].Row;
                }
                return result;
            }
        }
    }
}
