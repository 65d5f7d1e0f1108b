using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Deposit
{
    /// <summary>
    /// DEPOSIT record
    /// </summary>
    public class DepositRecord : ExtensibleRecord
    {
        /// <summary>
        /// Construct a record from a row
        /// </summary>
        /// <param name="row">The row</param>
        public DepositRecord(IRow row)
            : base(row)
        {
        }

        /// <summary>
        /// Construct an empty record
        /// </summary>
        public DepositRecord()
        {
        }

        /// <summary>
        /// Account ID of TBO Account
        /// </summary>
        [MapField("TBO_ACCOUNT_ID")]
        public int? TboAccountId { get; set; }

        /// <summary>
        /// Bank
        /// </summary>
        [MapField("BANK")]
        public string Bank { get; set; }

        /// <summary>
        /// Branch
        /// </summary>
        [MapField("BRANCH")]
        public string Branch { get; set; }

        /// <summary>
        /// Customer
        /// </summary>
        [MapField("CUSTOMER")]
        public string Customer { get; set; }

        /// <summary>
        /// Account number
        /// </summary>
        [MapField("DEPOSIT")]
        public string Deposit { get; set; }

        /// <summary>
        /// Currency
        /// </summary>
        [MapField("CURRENCY")]
        public string Currency { get; set; }

        /// <summary>
        /// Account ranking
        /// </summary>
        [MapField("RANK")]
        public int? Rank { get; set; }

        /// <summary>
        /// Market Value @ CALC_TIME
        /// </summary>
        [MapField("MARKETVALUE_0")]
        public double? Marketvalue0 { get; set; }

        /// <summary>
        /// Cash Balance
        /// </summary>
        [MapField("CASH_BALANCE")]
        public double? CashBalance { get; set; }

        /// <summary>
        /// Equity Balance
        /// </summary>
        [MapField("EQUITY_BALANCE")]
        public double? EquityBalance { get; set; }

        /// <summary>
        /// Available Extra CBP (credit buying power)
        /// </summary>
        [MapField("EXTRA_CBP")]
        public double? ExtraCbp { get; set; }

        /// <summary>
        /// Minimum Balance
        /// </summary>
        [MapField("MIN_BALANCE")]
        public double? MinBalance { get; set; }

        /// <summary>
        /// Maximium Order Size
        /// </summary>
        [MapField("MAX_ORDER_SIZE")]
        public double? MaxOrderSize { get; set; }

        /// <summary>
        /// Excess Equity @ CALC_TIME
        /// </summary>
        [MapField("EXCESS_EQ_0")]
        public double? ExcessEq0 { get; set; }

        /// <summary>
        /// Exceess Equity
        /// </summary>
        [MapField("EXCESS_EQ")]
        public double? ExcessEq { get; set; }

        /// <summary>
        /// Minimum Margin Requirement @ CALC_TIME
        /// </summary>
        [MapField("MMR_0")]
        public double? Mmr0 { get; set; }

        /// <summary>
        /// Minimum Margin Requirement
        /// </summary>
        [MapField("MMR")]
        public double? Mmr { get; set; }

        /// <summary>
        /// Scalped Profit
        /// </summary>
        [MapField("SCALPED_PROFIT")]
        public double? ScalpedProfit { get; set; }

        /// <summary>
        /// Cash Balance Adjustment
        /// </summary>
        [MapField("CASH_BALANCE_ADJ")]
        public double? CashBalanceAdj { get; set; }

        /// <summary>
        /// MMR @ CALC_TIME Adjustment
        /// </summary>
        [MapField("MMR_0_ADJ")]
        public double? Mmr0Adj { get; set; }

        /// <summary>
        /// Special Memo Account @ CALC_TIME
        /// </summary>
        [MapField("SMA_0")]
        public double? Sma0 { get; set; }

        /// <summary>
        /// SMA @ CALC_TIME Adjustment
        /// </summary>
        [MapField("SMA_0_ADJ")]
        public double? Sma0Adj { get; set; }

        /// <summary>
        /// House Excess @ CALC_TIME
        /// </summary>
        [MapField("HOUSE_EXCESS_0")]
        public double? HouseExcess0 { get; set; }

        /// <summary>
        /// Overnight Requirements Quadient @ CALC_TIME
        /// </summary>
        [MapField("ORQ_0")]
        public double? Orq0 { get; set; }

        /// <summary>
        /// Calculation Time
        /// </summary>
        [MapField("CALC_TIME")]
        public string CalcTime { get; set; }

        /// <summary>
        /// Days back in history to which this request pertains
        /// </summary>
        [MapField("DAYS_BACK")]
        public int? DaysBack { get; set; }

        /// <summary>
        /// Total etb cost
        /// </summary>
        [MapField("COST")]
        public double? Cost { get; set; }

        /// <summary>
        /// Minimum day trade margin requirement @ CALC_TIME
        /// </summary>
        [MapField("MMR_0_NON_DAYTRADE_ADJ")]
        public double? Mmr0NonDaytradeAdj { get; set; }

        /// <summary>
        /// One year margin requirement for pending securities held in firm vaults.
        /// </summary>
        [MapField("SRV_PENDING_MARGIN")]
        public double? SrvPendingMargin { get; set; }
        
        /// <summary>
        /// Total commission.
        /// </summary>
        [MapField("COMMISSION")]
        public double? Commission { get; set; }
        
        /// <summary>
        /// Total fees net of commission.
        /// </summary>
        [MapField("NET_FEES")]
        public double? NetFees { get; set; }

        /// <summary>
        /// Historical scalped profit
        /// </summary>
        [MapField("HIST_SCALPED_PROFIT")]
        public double? HistScalpedProfit { get; set; }
        
        /// <summary>
        /// Table
        /// </summary>
        [MapField("TABLE")]
        public string Table { get; set; }

        /// <summary>
        /// Initial margin requirement for the pending long position as of the most recent 
        /// trade date adjusted for any FX net gain/loss.
        /// </summary>
        [MapField("PENDING_MARGIN")]
        public double? PendingMargin { get; set; }
        
        /// <summary>
        /// PPBP amount that can be used to buy pending securities.
        /// </summary>
        [MapField("CBP_REMAINING")]
        public double? CbpRemaining { get; set; }


    }

    /// <summary>
    /// Request-only access to table DEPOSIT
    /// </summary>
    /// <remarks>
    /// This table supports request-only.
    /// </remarks>
    public class DepositTable : MimedorTable
    {
        /// <summary>
        /// Eventhandler to receive updated data from this table.
        /// </summary>
        public event EventHandler<DataEventArgs<DepositRecord>> OnDeposit;

        /// <summary>
        /// Deposits come from ACCOUNT_GATEWAY on the ORDER topic, not from the TA_SRV quote service
        /// that the market data tables use. A null machine leaves it to the base table to choose
        /// the host.
        /// </summary>
        public DepositTable(ToolkitApp app, string machine = null)
            : base(app, "ACCOUNT_GATEWAY", "ORDER", machine)
        {
        }

        /// <summary>
        /// Construct a TQL string for account info searches
        /// </summary>
        /// <returns>TQL string</returns>
        public string TqlForDeposits()
        {
            // A fixed query with a * where clause asks for every deposit record the gateway gives
            // to this user. It takes no account filter, so callers must pick the account they want
            // from the returned records themselves.
            return "DEPOSIT;*;";
        }

        /// <summary>
        /// Raise OnDeposit event handlers
        /// </summary>
        /// <param name="item">Item (the tql string)</param>
        /// <param name="block">The data block to parse for DepositRecords</param>
        /// <param name="isRequestData">True if results result from a request, false if items are updates (never true)</param>
        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            // Each block is raised as DepositRecord data together with its tql item. All the
            // balance fields are nullable, so a handler must expect any of them to be missing from
            // a row.
            OnDeposit.Raise(this, new DataEventArgs<DepositRecord>(block, isRequestData, item));
        }
    }
}
