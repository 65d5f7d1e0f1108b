/*
 * Holds one order row as nullable properties tied to column names through MapField, and turns the
 * status text plus several bit-flag columns into one readable "virtual status". GetVirtualStatus
 * maps CurrentStatus through GetState onto one of four state codes. It copies each flag column
 * into a local long, reading null as 0, then picks a label per state by testing bits with
 * FlagCheck and comparing Type, ClaimedByClerk, RemoteId, Reason and WorkingQty. Within a state,
 * later assignments overwrite earlier ones, so the order of the checks sets the precedence.
 * Nothing is cached, so the result follows the current property values on every call.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using System.Linq;
using System.Windows.Forms;

namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// Concrete class representing an order in the MitaTiaAdvance system.
    /// </summary>
    public class OrderRecord : ExtensibleRecord
    {
        // The statuses may sometimes be combined with a numeric flag.
        private const int STATE_NONE = 0;
        /// <summary>
        /// These int codes are distinct values, not bits. GetState maps the status text onto them
        /// and the switch in GetVirtualStatus branches on them; any other text gives STATE_NONE.
        /// </summary>
        private const int STATE_PENDING = 1;
        private const int STATE_LIVE = 2;
        private const int STATE_DELETED = 3;
        private const int STATE_COMPLETED = 4;

        /// <summary>
        /// The long masks below are each tested with FlagCheck against their own column. These two
        /// are tested against ExtendedStateFlags, so sharing the value 4 with STATE_COMPLETED or
        /// STF_BUNDLED causes no clash.
        /// </summary>
        private const long STATE_PENDING_CHANGE = 4;
        private const long STATE_PENDING_CANCEL = 8;
        /// <summary>
        /// The EA_ masks are tested against ExternalAcceptanceFlag. EA_APPROVAL_USER_ACK_PENDING is
        /// what GetVirtualStatus calls userAcknowledged. EA_APPROVAL_KEEP_ALIVE together with
        /// EA_APPROVAL_PENDING, without the ack bit, selects the Compliance Officer wording.
        /// </summary>
        private const long EA_APPROVAL_PENDING = 2;
        private const long EA_APPROVAL_OVERRIDE_PENDING = 64;
        private const long EA_APPROVAL_USER_ACK_PENDING = 128;
        private const long EA_APPROVAL_KEEP_ALIVE = 8192;

        /// <summary>
        /// Tested against FornexSourceFlags, which GetVirtualStatus reads only for ForeignExecution
        /// orders in the COMPLETED state.
        /// </summary>
        private const long FXSF_AUTO_CROSS = 8;

        /// <summary>
        /// Tested against ExtendedStateFlags2: hopper and cross in the PENDING state, cross and
        /// force-reclaim in the LIVE state.
        /// </summary>
        private const long STATE_PENDING_HOPPER = 1;
        private const long STATE_PENDING_CROSS = 32;
        private const long STATE_FORCE_RECLAIM = 512;

        // For orders in the STATE_COMPLETED state
        private const long OPF_CANCEL_COMPLETED = 2;

        /// <summary>
        /// OPF_DESK_STAGED_ORDER and the STF_ masks are tested against OrderFlags; OF2_DONE_FOR_DAY
        /// is tested against OrderFlags2.
        /// </summary>
        private const long OPF_DESK_STAGED_ORDER = 0x20000000;
        private const long OF2_DONE_FOR_DAY = 0x10000000;
        private const long STF_BUNDLED = 4;
        private const long STF_SUPER = 8;

        /// <summary>
        /// Hands the row to the base class, which fills the record from it.
        /// </summary>
        public OrderRecord(IRow row)
            : base(row)
        {
        }

        public OrderRecord()
            : base()
        {
        }

        /// <summary>
        /// Copies x through a round trip, x.ToRow() then InitFrom, instead of assigning the
        /// properties one by one. The parameterless base constructor runs first.
        /// </summary>
        public OrderRecord(OrderRecord x)
        {
            InitFrom(x.ToRow());
        }

        [MapField("ORDER_ID")]
        public string OrderId { get; set; }

        [MapField("CLIENT_ORDER_ID")]
        public string ClientOrderId { get; set; }

        [MapField("TICKET_ID")]
        public string TicketId { get; set; }

        [MapField("NEWS_DATE")]
        public DateTime? NewsDate { get; set; }

        [MapField("NEWS_TIME")]
        public TimeSpan? NewsTime { get; set; }

        /// <summary>
        /// Compared as exact text against UserSubmitOrder, UserSubmitCancel, UserSubmitStagedOrder,
        /// ForeignExecution and PairAggregate when the virtual status is chosen.
        /// </summary>
        [MapField("TYPE")]
        public string Type { get; set; }

        [MapField("TRADER_ID")]
        public string TraderId { get; set; }

        [MapField("ORIGINAL_TRADER_ID")]
        public string OriginalTraderId { get; set; }

        /// <summary>
        /// Orders don't have a single "STATUS" but instead have CURRENT_STATUS and "Virtual Status" that can be
        /// derived from both CURRENT_STATUS and the actions applied.
        /// </summary>
        [MapField("CURRENT_STATUS")]
        public string CurrentStatus { get; set; }

        [MapField("ORIGINAL_ORDER_ID")]
        public string OriginalOrderId { get; set; }

        [MapField("TBO_ACCOUNT_ID")]
        public int? TboAccountId { get; set; }

        [MapField("BOOK_ID")]
        public int? BookId { get; set; }

        [MapField("DATE_INDEX")]
        public int? DateIndex { get; set; }

        [MapField("GW_BOOK_SEQ_NO")]
        public int? GwBookSeqNo { get; set; }

        [MapField("RANK")]
        public int? Rank { get; set; }

        [MapField("BANK")]
        public string Bank { get; set; }

        [MapField("BRANCH")]
        public string Branch { get; set; }

        [MapField("CUSTOMER")]
        public string Customer { get; set; }

        [MapField("DEPOSIT")]
        public string Deposit { get; set; }

        [MapField("DISP_NAME")]
        public string DispName { get; set; }

        [MapField("CURRENCY")]
        public string Currency { get; set; }

        [MapField("ACCT_TYPE")]
        public int? AcctType { get; set; }

        /// <summary>
        /// In the DELETED branch, an exactly empty string here together with a zero CrossFlag gives
        /// Deleted or Clerk Rejected rather than Killed.
        /// </summary>
        [MapField("REMOTE_ID")]
        public string RemoteId { get; set; }

        [MapField("ROOT_ORDER_ID")]
        public string RootOrderId { get; set; }

        [MapField("NEW_REMOTE_ID")]
        public string NewRemoteId { get; set; }

        [MapField("REFERS_TO_ID")]
        public string RefersToId { get; set; }

        /// <summary>
        /// Null and empty mean different things to GetVirtualStatus. In PENDING, a non-empty name
        /// gives "Pending Clerk &lt;name&gt;", an empty one leaves the earlier label in place, and
        /// null falls through to the Reason check.
        /// </summary>
        [MapField("CLAIMED_BY_CLERK")]
        public string ClaimedByClerk { get; set; }

        [MapField("VOLUME")]
        public int? Volume { get; set; }

        [MapField("BUYORSELL")]
        public string Buyorsell { get; set; }

        [MapField("GOOD_UNTIL")]
        public string GoodUntil { get; set; }

        [MapField("VOLUME_TYPE")]
        public string VolumeType { get; set; }

        [MapField("PRICE_TYPE")]
        public string PriceType { get; set; }

        [MapField("PRICE")]
        public Price? Price { get; set; }

        [MapField("EXIT_VEHICLE")]
        public string ExitVehicle { get; set; }

        [MapField("TIME_STAMP")]
        public string TimeStamp { get; set; }

        [MapField("STOP_PRICE")]
        public Price? StopPrice { get; set; }

        [MapField("EXCHANGE")]
        public string Exchange { get; set; }

        [MapField("TRD_TIME")]
        public TimeSpan? TrdTime { get; set; }

        [MapField("STYP")]
        public int? Styp { get; set; }

        [MapField("BASISVALUE")]
        public double? Basisvalue { get; set; }

        [MapField("ORDER_TAG")]
        public string OrderTag { get; set; }

        [MapField("ORIGINAL_VOLUME")]
        public int? OriginalVolume { get; set; }

        [MapField("STRIKE_PRC")]
        public Price? StrikePrc { get; set; }

        [MapField("FIX_TRADER_ID")]
        public string FixTraderId { get; set; }

        [MapField("TRADER_CAPACITY")]
        public string TraderCapacity { get; set; }

        [MapField("ORIGINAL_PRICE")]
        public Price? OriginalPrice { get; set; }

        [MapField("TABLE")]
        public string Table { get; set; }

        [MapField("LATENCY_3")]
        public double? Latency3 { get; set; }

        [MapField("LATENCY_6")]
        public double? Latency6 { get; set; }

        [MapField("UTC_OFFSET")]
        public int? UtcOffset { get; set; }

        [MapField("OMS_CLIENT_TYPE")]
        public int? OmsClientType { get; set; }

        // ORDERS and ORDERS_ALLOC are mutually exclusive
        //  start ORDERS only fields
        [MapField("REASON")]
        public string Reason { get; set; }

        [MapField("GOOD_FROM")]
        public string GoodFrom { get; set; }

        [MapField("VOLUME_TRADED")]
        public int? VolumeTraded { get; set; }

        [MapField("ORDER_RESIDUAL")] 
        public int? OrderResidual { get; set; }

        [MapField("REMAINING_VOLUME")]
        public int? RemainingVolume { get; set; }

        [MapField("AVG_PRICE")]
        public double? AvgPrice { get; set; }

        [MapField("OPPOSITE_PARTY")]
        public string OppositeParty { get; set; }

        [MapField("USER_MESSAGE")]
        public string UserMessage { get; set; }
        //   END ORDERS only fields

        //   START ORDERS_ALLOC only fields
        [MapField("EXPIR_DATE")]
        public DateTime? ExpirDate { get; set; }

        [MapField("PUTCALLIND")]
        public string Putcallind { get; set; }

        [MapField("UNDERSYM")]
        public string Undersym { get; set; }

        [MapField("SHORT_LOCATE_ID")]
        public string ShortLocateId { get; set; }

        [MapField("MINMOVE")]
        public int? Minmove { get; set; }

        [MapField("BID")]
        public Price? Bid { get; set; }

        [MapField("ASK")]
        public Price? Ask { get; set; }

        [MapField("GENERAL_MSG")]
        public string GeneralMessage { get; set; }

        [MapField("USER_NET_PRICE")]
        public Price? NetPrice { get; set; }

        [MapField("ALLOC_DEST_ROUTE")]
        public string AllocationDestinationRoute { get; set; }

        [MapField("CONTRA_BROKER")]
        public string ContraBroker { get; set; }

        [MapField("COMMISSION")]
        public double? Commission { get; set; }

        [MapField("COMMISSION_CODE")]
        public string CommissionCode { get; set; }

        [MapField("COMMISSION_RATE")]
        public double? CommissionRate { get; set; }

        [MapField("COMMISSION_RATE_TYPE")]
        public int? CommissionRateType { get; set; }

        [MapField("LINKED_ORDER_ID")]
        public string LinkedOrderId { get; set; }

        [MapField("LINKED_ORDER_RELATIONSHIP")]
        public int? LinkedOrderRelationship { get; set; }

        [MapField("LINKED_ORDER_CANCELLATION")]
        public int? LinkedOrderCancellation { get; set; }

        [MapField("SPREAD_LEG_COUNT")]
        public int? SpreadLegCount { get; set; }

        [MapField("SPREAD_NUM_LEGS")]
        public int? SpreadNumLegs { get; set; }

        [MapField("SPREAD_LEG_NUMBER")]
        public int? SpreadLegNumber { get; set; }

        [MapField("SPREAD_LEG_PRICE_TYPE")]
        public int? SpreadLegPriceType { get; set; }

        [MapField("SPREAD_LEG_LEAN_PRIORITY")]
        public int? SpreadLegLeanPriority { get; set; }

        [MapField("PAIR_SPREAD")]
        public double? PairSpread { get; set; }

        [MapField("PAIR_SPREAD_TYPE")]
        public int? PairSpreadType { get; set; }

        [MapField("PAIR_RATIO")]
        public double? PairRatio { get; set; }

        [MapField("PAIR_CASH")]
        public double? PairCash { get; set; }

        [MapField("PAIR_IMBALANCE_LIMIT")]
        public double? PairImbalanceLimit { get; set; }

        [MapField("PAIR_IMBALANCE_LIMIT_TYPE")]
        public int? PairImbalanceLimitType { get; set; }

        [MapField("PAIR_LEG_1_BENCHMARK")]
        public double? PairLeg1Benchmark { get; set; }

        [MapField("PAIR_LEG_2_BENCHMARK")]
        public double? PairLeg2Benchmark { get; set; }

        [MapField("PAIR_TARGET")]
        public double? PairTarget { get; set; }

        [MapField("PAIR_LEG_1_BENCHMARK_TYPE")]
        public int? PairLeg1BenchmarkType { get; set; }

        [MapField("PAIR_LEG_2_BENCHMARK_TYPE")]
        public int? PairLeg2BenchmarkType { get; set; }

        [MapField("SPREAD_CLIP")]
        public double? SpreadClip { get; set; }

        [MapField("SPREAD_CLIP_TYPE")]
        public int? SpreadClipType { get; set; }

        [MapField("ECN_FEE")]
        public double? EcnFee { get; set; }

        [MapField("SHARES_ALLOCATED")]
        public int? SharesAllocated { get; set; }

        [MapField("ALLOCATED_VALUE")]
        public double? AllocatedValue { get; set; }

        /// <summary>
        /// Read as 0 when null. A zero or negative value is what lets a LIVE UserSubmitStagedOrder
        /// show as Staged, Grouped Staged, Pending Cross or Pending Reclaim.
        /// </summary>
        [MapField("WORKING_QTY")] 
        public int? WorkingQty { get; set; }
        //   END ORDERS_ALLOC only fields

        [MapField("INTERNAL_CROSS_FLAG")] // Named as INTERNAL_CROSS_FLAG in ORDERS, EXTENDED_STATE_FLAGS in ORDERS_ALLOC.
        public int? CrossFlag { get; set; }

        /// <summary>
        /// The LIVE branch checks this property itself for null and skips the cancel and change
        /// checks when it is null.
        /// </summary>
        [MapField("EXTENDED_STATE_FLAGS")] 
        public int? ExtendedStateFlags { get; set; }

        /// <summary>
        /// Carries the hopper, cross and force-reclaim bits that the PENDING and LIVE branches
        /// test.
        /// </summary>
        [MapField("EXTENDED_STATE_FLAGS_2")]
        public int? ExtendedStateFlags2 { get; set; }
        
        /// <summary>
        /// Carries the EA_ approval bits used by the PENDING, LIVE and COMPLETED branches.
        /// </summary>
        [MapField("EXTERNAL_ACCEPTANCE_FLAG")]
        public int? ExternalAcceptanceFlag { get; set; }

        /// <summary>
        /// Consulted only for ForeignExecution orders in the COMPLETED state, and only for the
        /// auto-cross bit.
        /// </summary>
        [MapField("FORNEX_SOURCE_FLAGS")]
        public int? FornexSourceFlags { get; set; }

        [MapField("ORDER_FLAGS")] // Only in ORDER_ALLOC table, ignored but parsed for "Virtual Status" determination.
        public int? OrderFlags { get; set; }

        [MapField("ORDER_FLAGS_2")] // Only in ORDER_ALLOC table, ignored but parsed for "Virtual Status" determination.
        public int? OrderFlags2 { get; set; }

        /// <summary>
        /// A value of exactly 2 shows as Paused for a LIVE order with no cancel or change pending.
        /// </summary>
        [MapField("EXECUTION_STATE")] // Only in ORDER_ALLOC table, ignored but parsed for "Virtual Status" determination.
        public int? ExecutionState { get; set; }

        /// <summary>
        /// Orders don't have a single "STATUS" but instead have CURRENT_STATUS and "Virtual Status" that can be
        /// derived from both CURRENT_STATUS and the actions applied.
        /// </summary>
        public string GetVirtualStatus()
        {
            // Starts empty and stays empty when no branch assigns a label, for example for a
            // PairAggregate order whose status is NONE.
            string virtualStatus = "";

            // Each flag column is widened to a long, and a null column reads as 0. A missing
            // column therefore behaves as if no bits were set, and FlagCheck never sees a null.
            long crossFlag = 0;
            long extendedStateFlags = 0;
            long extendedStateFlag2 = 0;
            long externalAcceptanceFlag = 0;
            long orderFlags = 0;
            long orderFlags2 = 0;
            
            string orderType = Type;
            string currentStatus = CurrentStatus;
            // Any status text other than the four known values, including null, maps to STATE_NONE
            // and lands in the default branch.
            int state = GetState(currentStatus);
            
            if (CrossFlag != null)
                crossFlag = CrossFlag.Value;
            if (ExtendedStateFlags != null)
                extendedStateFlags = ExtendedStateFlags.Value;
            if (ExtendedStateFlags2 != null)
                extendedStateFlag2 = ExtendedStateFlags2.Value;
            if (ExternalAcceptanceFlag != null)
                externalAcceptanceFlag = ExternalAcceptanceFlag.Value;
            if (OrderFlags != null) 
                orderFlags = OrderFlags.Value;
            if (OrderFlags2 != null)
                orderFlags2 = OrderFlags2.Value;

            // Within each case, later assignments replace earlier ones, so the order of the checks
            // is the precedence among the labels.
            switch (state)
            {
                case STATE_DELETED: // DELETED
                {
                    // Only UserSubmitOrder rows tell apart how the deletion happened; every other
                    // type is plain Deleted.
                    if (orderType == "UserSubmitOrder")
                    {
                        // Clerk Rejected needs three things: a clerk claim (any non-null value,
                        // even empty), an exactly empty RemoteId and no CrossFlag bits. The same
                        // without the claim gives Deleted, and a non-empty RemoteId or any cross
                        // bit gives Killed.
                        if (ClaimedByClerk != null && RemoteId == "" && crossFlag == 0)
                        {
                            virtualStatus = "Clerk Rejected";
                        } 
                        else if (RemoteId == "" && crossFlag == 0)
                        {
                            virtualStatus = "Deleted";
                        }
                        else
                        {
                            virtualStatus = "Killed";
                        }
                    }
                    else
                    {
                        virtualStatus = "Deleted";
                    }

                    // The reason goes after the label for every order type, e.g. Killed with
                    // Reason "X" becomes "Killed (X)".
                    if (Reason != "")
                    {
                        virtualStatus = virtualStatus + " (" + Reason + ")";
                    }
                }
                break;
                case STATE_COMPLETED: // COMPLETED
                {
                    // These three flag tests are made up front but matter only in the
                    // change-pending branch, which the type checks ahead of it can pre-empt.
                    bool pendingChange = FlagCheck(extendedStateFlags, STATE_PENDING_CHANGE);
                    bool approvalPending = FlagCheck(externalAcceptanceFlag, EA_APPROVAL_PENDING);
                    bool userAcknowledged = FlagCheck(externalAcceptanceFlag, EA_APPROVAL_USER_ACK_PENDING);
                    long sourceFlag = 0;
                    // The source flags are read only for ForeignExecution, so an auto-cross bit on
                    // any other type never yields Crossed.
                    if (orderType == "ForeignExecution" && FornexSourceFlags != null)
                    {
                        sourceFlag = FornexSourceFlags.Value;
                    }
                    bool crossed = FlagCheck(sourceFlag, FXSF_AUTO_CROSS);

                    // The precedence here is: UserSubmitOrder is always Executed, then an
                    // unfinished cancel, then a pending change, then an auto-cross, then plain
                    // Completed.
                    if (orderType == "UserSubmitOrder")
                    {
                        virtualStatus = "Executed";
                    }
                    else if (orderType == "UserSubmitCancel" && ((orderFlags & OPF_CANCEL_COMPLETED) == 0))
                    {
                        // A UserSubmitCancel stays Sent until OrderFlags carries
                        // OPF_CANCEL_COMPLETED. With that bit set it falls through to the checks
                        // below.
                        virtualStatus = "Sent";
                    }
                    else if (pendingChange)
                    {
                        virtualStatus = "Change Pending";
                        // Example: ExternalAcceptanceFlag 8194 (bits 2 and 8192, no 128) gives the
                        // Compliance Officer wording, while 8322 adds bit 128 and drops to the
                        // plain Compliance Approval label.
                        if (approvalPending && FlagCheck(externalAcceptanceFlag, EA_APPROVAL_KEEP_ALIVE) && !userAcknowledged)
                        {
                            virtualStatus = "Change Pending Compliance Officer Approval";
                        }
                        else if (approvalPending)
                        {
                            virtualStatus = "Change Pending Compliance Approval";
                        }
                        else if (FlagCheck(orderFlags, OPF_DESK_STAGED_ORDER) && ClaimedByClerk != null && ClaimedByClerk.Length > 0)
                        {
                            // With no approval bit, a desk-staged order claimed under a non-empty
                            // clerk name waits on acceptance; otherwise the label stays Change
                            // Pending.
                            virtualStatus = "Change Pending Acceptance";
                        }
                    }
                    else if (crossed)
                    {
                        virtualStatus = "Crossed";
                    }
                    else
                    {
                        virtualStatus = "Completed";
                    }
                    break;
                }
                case STATE_PENDING: // PENDING
                {
                    bool hopper = FlagCheck(extendedStateFlag2, STATE_PENDING_HOPPER);
                    bool cross = FlagCheck(extendedStateFlag2, STATE_PENDING_CROSS);
                    bool approvalPending = FlagCheck(externalAcceptanceFlag, EA_APPROVAL_PENDING);
                    bool userAcknowledged = FlagCheck(externalAcceptanceFlag, EA_APPROVAL_USER_ACK_PENDING);
                    bool pendingOverride = FlagCheck(externalAcceptanceFlag, EA_APPROVAL_OVERRIDE_PENDING);
                    string claimText = "";
                    // claimText is " Claim" when nobody has claimed the order and no approval is
                    // pending, or when a desk-staged order has an empty clerk name. Only the
                    // Reason label and the fallback label use it.
                    if ((!approvalPending && ClaimedByClerk == null) || (ClaimedByClerk == "" && FlagCheck(orderFlags, OPF_DESK_STAGED_ORDER)))
                    {
                        claimText = " Claim";
                    }

                    // The hopper and cross labels are provisional. They survive only when neither
                    // approval nor ack bit is set and either ClaimedByClerk is empty, or it is
                    // null and Reason is empty; otherwise the chain below overwrites them.
                    if (hopper)
                        virtualStatus = "Pending Hopper";
                    else if (cross)
                        virtualStatus = "Pending Cross";

                    // Approval wording is chosen the same way as in the change-pending case:
                    // keep-alive without the ack bit names the Compliance Officer.
                    if (approvalPending && FlagCheck(externalAcceptanceFlag, EA_APPROVAL_KEEP_ALIVE) && !userAcknowledged)
                    {
                        virtualStatus = "Pending Compliance Officer Approval";
                    }
                    else if (approvalPending)
                    {
                        virtualStatus = "Pending Compliance Approval";
                    }
                    else if (userAcknowledged)
                    {
                        // The ack bit alone, without EA_APPROVAL_PENDING, shows as Pending
                        // Compliance Ack.
                        virtualStatus = "Pending Compliance Ack";
                    }
                    else if (ClaimedByClerk != null)
                    {
                        if (ClaimedByClerk != "")
                        {
                            // A non-empty clerk name goes into the label, e.g. a clerk "C1" gives
                            // "Pending Clerk C1".
                            virtualStatus = "Pending Clerk " + ClaimedByClerk;
                        }
                    }
                    else if (Reason != null)
                    {
                        if (Reason.Length > 0)
                        {
                            // Example: no flags, ClaimedByClerk null and Reason "R" give claimText
                            // " Claim" and so "Pending Claim (R)".
                            virtualStatus = "Pending" + claimText + " (" + Reason + ")";
                        }
                    }
                    else
                    {
                        // With no flags, no claim and a null Reason this gives "Pending Claim".
                        virtualStatus = string.Format("Pending" + claimText);
                    }

                    // For UserSubmitOrder, the ack or override bit replaces whatever label was
                    // chosen above, the approval labels included.
                    if (orderType == "UserSubmitOrder" && (userAcknowledged || pendingOverride))
                    {
                        virtualStatus = "Pending Compliance Ack";
                    }
                    break;
                }
                case STATE_LIVE: // LIVE
                {
                    // Live is the starting label. A staged order with no working quantity starts
                    // as Staged instead, and the staged-order block at the end can still replace
                    // either.
                    virtualStatus = "Live";
                    int workingQty = 0;
                    if (WorkingQty != null)
                    {
                        workingQty = WorkingQty.Value;
                    }
                    if (workingQty <= 0 && orderType == "UserSubmitStagedOrder")
                    {
                        virtualStatus = "Staged";
                    }

                    bool isWorkingState = false;
                
                    // These approval and ack tests feed only the change-pending wording further
                    // down.
                    bool approvalPending = FlagCheck(externalAcceptanceFlag, EA_APPROVAL_PENDING);
                    bool userAcknowledged = FlagCheck(externalAcceptanceFlag, EA_APPROVAL_USER_ACK_PENDING);
                    bool cross = FlagCheck(extendedStateFlag2, STATE_PENDING_CROSS);
                    bool reclaim = FlagCheck(extendedStateFlag2, STATE_FORCE_RECLAIM);
                    // Cross and then reclaim are applied in turn, so with both bits set the label
                    // is Pending Reclaim.
                    if (cross)
                        virtualStatus = "Pending Cross";
                    if (reclaim)
                        virtualStatus = "Pending Reclaim";
                    if (ExtendedStateFlags != null)
                    {
                        // A pending cancel is checked before a pending change, so
                        // ExtendedStateFlags 12 (bits 4 and 8) shows Cancel Pending. Either one
                        // marks the order as working, which keeps Paused from replacing the label.
                        if (FlagCheck(extendedStateFlags, STATE_PENDING_CANCEL))
                        {
                            // Cancel pending
                            isWorkingState = true;
                            virtualStatus = "Cancel Pending";
                            if (FlagCheck(orderFlags, OPF_DESK_STAGED_ORDER) && ClaimedByClerk != null && ClaimedByClerk.Length > 0)
                            {
                                // Only a desk-staged order claimed under a non-empty clerk name
                                // gets the Acceptance wording.
                                virtualStatus = "Cancel Pending Acceptance";
                            }
                        }
                        else if (FlagCheck(extendedStateFlags, STATE_PENDING_CHANGE))
                        {
                            isWorkingState = true;
                            virtualStatus = "Change Pending";
                            if (approvalPending && FlagCheck(externalAcceptanceFlag, EA_APPROVAL_KEEP_ALIVE) && !userAcknowledged)
                            {
                                virtualStatus = "Change Pending Compliance Officer Approval";
                            }
                            else if (approvalPending)
                            {
                                virtualStatus = "Change Pending Compliance Approval";
                            }
                            else if (FlagCheck(orderFlags, OPF_DESK_STAGED_ORDER) && ClaimedByClerk != null && ClaimedByClerk.Length > 0)
                            {
                                virtualStatus = "Change Pending Acceptance";
                            }
                        }
                    }

                    // Paused applies only when neither cancel nor change is pending. It replaces
                    // Live, Staged, Pending Cross or Pending Reclaim.
                    if (!isWorkingState)
                    {
                        long executionState = 0;
                        if (ExecutionState != null)
                        {
                            executionState = ExecutionState.Value;
                        }
                        // Only the exact value 2 counts; a null ExecutionState reads as 0.
                        if (executionState == 2)
                        {
                            virtualStatus = "Paused";
                        }
                    }

                    // For UserSubmitStagedOrder these checks run last and beat every label above,
                    // cancel and change pending included, whenever one matches. The order is
                    // done-for-day first, then bundled, then the zero-quantity labels. If none
                    // matches, the earlier label stays.
                    if (orderType == "UserSubmitStagedOrder")
                    {
                        if (FlagCheck(orderFlags2, OF2_DONE_FOR_DAY))
                        {
                            virtualStatus = "Done for Day";
                        }
                        else if (FlagCheck(orderFlags, STF_BUNDLED))
                        {
                            virtualStatus = "Sub Grouped";
                        }
                        else if (workingQty <= 0)
                        {
                            // With no working quantity, the super bit beats cross and cross beats
                            // reclaim, the reverse of the earlier cross-then-reclaim order.
                            if (FlagCheck(orderFlags, STF_SUPER))
                            {
                                virtualStatus = "Grouped Staged";
                            }
                            else if (FlagCheck(extendedStateFlag2, STATE_PENDING_CROSS))
                            {
                                virtualStatus = "Pending Cross";
                            }
                            else if (FlagCheck(extendedStateFlag2, STATE_FORCE_RECLAIM))
                            {
                                virtualStatus = "Pending Reclaim";
                            }
                            else
                            {
                                virtualStatus = "Staged";
                            }
                        }
                    }
                    break;
                }
                // Reached for STATE_NONE, i.e. unknown or null status text, which is shown between
                // ?? markers, e.g. "??FOO??". The exception is a PairAggregate order with status
                // NONE, which returns the empty label.
                default:
                    // PairAggregate LIVE orders can have no status
                    if (orderType != "PairAggregate" || currentStatus != "NONE")
                    {
                        virtualStatus = string.Format("??" + CurrentStatus + "??");
                    }
                    break;
            }

            return virtualStatus;
        }

        /// <summary>
        /// True when any bit of flag is also set in flagSet. With the single-bit masks used here
        /// that is a plain bit test, e.g. 8194 against 8192 is true and against 128 is false.
        /// </summary>
        private bool FlagCheck(long flagSet, long flag)
        {
            if ((flagSet & flag) != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Uses exact, case-sensitive comparison, so "live" and null both give STATE_NONE.
        /// </summary>
        private int GetState(string sState)
        {
            int state = STATE_NONE;

            if (sState == "PENDING")
            {
                state = STATE_PENDING;
            }
            else if (sState == "LIVE")
            {
                state = STATE_LIVE;
            }
            else if (sState == "DELETED")
            {
                state = STATE_DELETED;
            }
            else if (sState == "COMPLETED")
            {
                state = STATE_COMPLETED;
            }

            return state;
        }
    }
}
