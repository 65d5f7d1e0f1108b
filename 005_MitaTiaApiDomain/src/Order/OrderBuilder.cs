/*
 * Builds the field row for one order request: each setter writes named, typed fields through the
 * inherited Set and Get, and some setters also raise a flag that records a required setting. The
 * constructor gives every builder a fresh order tag and the plain order TYPE. Staged, ticket and
 * algorithm setters then rewrite or add fields. PrepareRow refuses to go on until account, volume,
 * price, side, expiration, route and symbol have all been supplied. Account lookup can match a
 * partly given bank, branch, customer and deposit against the cache's permission records. The
 * nested enums give the int values that the setters write into the row.
 */
using System;
using System.Collections.Generic;
using MitaTia.Api.Data;
using MitaTia.Api.Domain.XPerms;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Domain.Order
{
  /// <summary>
  /// Base for single-order requests; subclasses in the order-type builders reuse its fields and
  /// flags and may replace its PrepareRow checks.
  /// </summary>
  public class OrderBuilder : RowBuilder, IOrderBuilder
  {
    /// <summary>
    /// Shared by every builder in the process and only ever incremented through Interlocked, so
    /// each tag gets a distinct sequence number even when builders are created on several threads.
    /// </summary>
    private static long _count;

    /// <summary>
    /// May be null; then SetAccount can only take the path where all four account parts are given
    /// outright.
    /// </summary>
    private IOrderCache _cache;

    /// <summary>
    /// These flags are read by PrepareRow and by subclasses that run their own checks, so a setter
    /// that writes a required field must also raise its flag.
    /// </summary>
    protected bool _accountSet;
    protected bool _volumeSet;
    protected bool _priceSet;
    protected bool _buyOrSellSet;
    protected bool _expirationSet;
    protected bool _routeSet;
    protected bool _symbolSet;
    private string _orderTag;
    /// <summary>
    /// Read only in PrepareRow, so the flag is written into the row at build time, whatever the
    /// order of the setter calls.
    /// </summary>
    private bool _isClaimRequired;


    private const int DEFAULT_ACCT_TYPE = 1;//AT_CASH

    /// <summary>
    /// Written as the whole ORDER_FLAGS value when a claim is required.
    /// </summary>
    private const int OPF_DESK_STAGED_ORDER = 0x20000000;


    /// <summary>
    /// Shares, Notional, Pct or Bps -- this is what will be used to determine how many shares of each leg
    /// will be traded in each "wave" of trading.
    /// </summary>
    public enum ClipType
    {
      /// <summary>
      /// No enforced limit.  The available quote size will determine how many shares are traded in a given wave.
      /// </summary>
      None = 0,

      /// <summary>
      /// Maximum number of shares to be traded in a given wave.
      /// </summary>
      Shares = 1,

      /// <summary>
      /// Maximum notional amount to be traded in a given wave.
      /// </summary>
      Notional = 2,

      /// <summary>
      /// Maximum percentage of total order to be traded in a given wave.
      /// </summary>
      Percent = 3,

      /// <summary>
      /// Maximum number of basis points (bps) to be traded in a given wave.
      /// </summary>
      Bps = 4,
    }

    /// <summary>
    /// Strategy flags.
    /// </summary>
    [Flags]
    public enum StrategyFlags
    {
      None = 0,
      Verbose = 1,
      RoundToNearestLot = 2,
      Suspended = 4,
    }
    /// <summary>
    /// Passive or Active leg pricing type.
    /// </summary>
    public enum SpreadLegPriceType
    {
      Market = 1,
      Limit = 2,
      BBO = 5
    }
    /// <summary>
    /// Action taken for a leg that was left unfilled.
    /// </summary>
    public enum LegOutAction
    {
      /// <summary>
      /// Not specified.
      /// </summary>
      Unspecified = 0,

      /// <summary>
      /// Get back in the wave on the next trade
      /// </summary>
      ContinueNextWave = 1,

      /// <summary>
      /// Change the active leg pricing type to Market
      /// </summary>
      ChangeToMkt = 2,

      /// <summary>
      /// Send new order to unwind the active leg filled shares
      /// </summary>
      ReversePosition = 3,

      /// <summary>
      /// If possible, on the sell leg send a taking limit order at the quote bid, hoping
      /// that the order will trade through all of the tighter stock orders
      /// </summary>
      LessCostly = 4
    }
    /// <summary>
    /// Limit price aggression level for the active leg
    /// </summary>
    public enum QuoteAggressionLevel
    {
      /// <summary>
      /// Not specified
      /// </summary>
      Unspecified = 0,

      /// <summary>
      /// take all available quote liquidity at limit price
      /// </summary>
      HitLift = 1,

      /// <summary>
      /// NBBO at limit price
      /// </summary>
      JoinPrice = 2,

      /// <summary>
      /// NBBO plus one tick at limit price
      /// </summary>
      JoinPricePlusTick = 3
    }
    /// <summary>
    /// Int values written to SYNTHETIC_SPREAD_TYPE; Formula is the only value that needs a spread
    /// formula.
    /// </summary>
    public enum SpreadType
    {
      Unknown = 0,
      Price = 1,
      Formula = 6
    }
    /// <summary>
    /// Stored in BUYORSELL by its enum name, not by its number, for example "SELLSHORT".
    /// </summary>
    public enum BuySell
    {
      NONE = 0,
      BUY = 1,
      SELL = 2,
      SELLSHORT = 3,
      SELLSHORTEXEMPT = 4,
      BUYMINUS = 5,
      SELLPLUS = 6,
      CROSS = 7,
      CROSSSHORT = 8,
      CROSSSHORTEXEMPT = 9
    }

    /// <summary>
    /// Written to ACCT_TYPE as an int; Cash uses the same constant as the default account type.
    /// </summary>
    public enum AccountType
    {
      Cash = DEFAULT_ACCT_TYPE,
      MarginLong = 2,
      MarginShort = 3,
      MarginAuto = 119,
    }

    /// <summary>
    /// Stored in GOOD_UNTIL by enum name; FOK also changes the volume type.
    /// </summary>
    public enum Expiration
    {
      DAY = 0,
      GTC = 1,
      GTX = 2,
      CLO = 3,
      OPG = 4,
      IOC = 5,
      FOK = 6,
      NOW = 7
    }

    /// <summary>
    /// Written as an int to STYP by SetSymbol.
    /// </summary>
    public enum SecurityType
    {
      STOCK = 1,
      STOCKOPT = 2,
      FUTURE = 3,
      FUTOPT = 4,
      SPOT = 5,
      WARRANT = 6,
      CORPBOND = 7,
      MUTFUND = 8,
      GOVTBOND = 9,
      INDEX = 10,
      MUNIBOND = 11,
      STATISTICS = 14,
      MMKTFUND = 15,
      UNSPECBOND = 16,
      UNSPECFUND = 17,
      MISC = 18,
      SINGLE_STOCK_FUTURE = 19,
      FOREX = 20,
      SYNTHETIC = 21,
      CHAIN = 22,
    }

    public IOrderCache Cache
    {
      get { return _cache; }
    }

    /// <summary>
    /// Both constructors go through Init, so a concrete OrderCache and any other IOrderCache give
    /// the same starting row.
    /// </summary>
    public OrderBuilder(OrderCache cache)
    {
      Init(cache);
    }

    public OrderBuilder(IOrderCache cache)
    {
      Init(cache);
    }

    /// <summary>
    /// Runs once per builder and writes ORDER_TAG and TYPE before any setter runs; subclasses and
    /// later setters may overwrite both fields.
    /// </summary>
    private void Init(IOrderCache cache)
    {
      _cache = cache;

      var count = System.Threading.Interlocked.Increment(ref _count);
      var now = DateTime.Now;
      // The tag has the shape yyyyMMdd-HHmm-NNNNNN in local time. A builder created as the 7th in
      // the process ends in "-000007". Counts above 999999 add digits instead of wrapping.
      _orderTag = string.Format("{0:0000}{1:00}{2:00}-{3:00}{4:00}-{5:000000}", now.Year, now.Month, now.Day, now.Hour, now.Minute, count);

      Set("ORDER_TAG", FieldType.StringScalar, _orderTag);

      // Default request type; SetStagedOrder and the subclasses replace it.
      Set("TYPE", FieldType.StringScalar, "UserSubmitOrder");
    }

    public string OrderTag
    {
      get { return _orderTag; }
    }

    /// <summary>
    /// Changes the request type to a staged order and records whether a claim is required; the
    /// default argument turns the claim requirement off.
    /// </summary>
    public void SetStagedOrder(bool claimIsRequired = false)
    {
      Set("TYPE", FieldType.StringScalar, "UserSubmitStagedOrder");
      _isClaimRequired = claimIsRequired;
    }

    /// <summary>
    /// Changes only the claim flag, so it can be used after SetStagedOrder without touching TYPE.
    /// </summary>
    public void SetClaimRequired(bool claimIsRequired = false)
    {
      _isClaimRequired = claimIsRequired;
    }

    /// <summary>
    /// Links this order to an existing staged order. The source must be a staged record and must
    /// have an OrderId, otherwise ArgumentException is thrown before anything is written.
    /// </summary>
    public void SetTicket(OrderRecord stagedOrder)
    {
      if (stagedOrder.Type != "UserSubmitStagedOrder")
      {
        throw new ArgumentException("Ticket must be staged order");
      }
      if (string.IsNullOrEmpty(stagedOrder.OrderId))
      {
        throw new ArgumentException("Missing OrderId");
      }
      Set("TICKET_ID", FieldType.StringScalar, stagedOrder.OrderId);
    }

    /// <summary>
    /// Moves the order onto the staged order's account while keeping the account set earlier in
    /// ROUTING_BBCD. The current BANK, BRANCH, CUSTOMER and DEPOSIT must already be string fields,
    /// or ToolkitException is thrown.
    /// </summary>
    public void SetNeutralTicket(OrderRecord stagedOrder)
    {
      if (stagedOrder.Type != "UserSubmitStagedOrder")
      {
        throw new ArgumentException("Ticket must be staged order");
      }
      if (string.IsNullOrEmpty(stagedOrder.OrderId))
      {
        throw new ArgumentException("Missing OrderId");
      }

      // These are read before SetAccount below overwrites the same fields; reading them afterwards
      // would yield the staged order's account instead.
      string bank = null;
      string branch = null;
      string customer = null;
      string deposit = null;

      Field field;

      Get("BANK", out field);
      if (field != null && field.Type == FieldType.StringScalar)
      {
        bank = field.StringValue;
      }

      Get("BRANCH", out field);
      if (field != null && field.Type == FieldType.StringScalar)
      {
        branch = field.StringValue;
      }

      Get("CUSTOMER", out field);
      if (field != null && field.Type == FieldType.StringScalar)
      {
        customer = field.StringValue;
      }

      Get("DEPOSIT", out field);
      if (field != null && field.Type == FieldType.StringScalar)
      {
        deposit = field.StringValue;
      }

      // A missing or non-string part counts as unset; with any part missing nothing is changed.
      if (bank == null || branch == null || customer == null || deposit == null)
      {
        throw new ToolkitException("Set BBCD with SetAccount() before setting neutral ticket");
      }

      // Goes through the five-argument overload with the default account type, so empty or "*"
      // parts on the staged record become wildcards resolved from the cache.
      SetAccount(stagedOrder.Bank, stagedOrder.Branch, stagedOrder.Customer, stagedOrder.Deposit);

      Set("TICKET_ID", FieldType.StringScalar, stagedOrder.OrderId);
      // Stored as "bank,branch,customer,deposit", for example "B1,BR2,C3,D4".
      Set("ROUTING_BBCD", FieldType.StringScalar, string.Join(",", new string[] { bank, branch, customer, deposit }));
    }

    // Sets to first account available
    // sets account into order
    public void SetAccount()
    {
      // With all four parts null, the cache lookup takes the first permission record, and throws
      // if the cache is null or has no records.
      SetAccount(null, null, null, null);
    }

    /// <summary>
    /// Compares the first n positions and skips any position where either side is null, so a null
    /// pattern part or a null record part matches anything. For example, (B1, null, C9) against
    /// (B1, X, C9) returns true, while (B2, null, C9) returns false.
    /// </summary>
    private bool Match(string[] ar, string[] br, int n)
    {
      for (int i = 0; i < n; i++)
      {
        if (ar[i] != null && br[i] != null)
        {
          if (ar[i] != br[i])
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Uses the cash account type.
    /// </summary>
    public void SetAccount(string bank, string branch, string customer, string deposit)
    {
      SetAccount(bank, branch, customer, deposit, DEFAULT_ACCT_TYPE);
    }

    /// <summary>
    /// Writes the enum's int value, for example 119 for MarginAuto.
    /// </summary>
    public void SetAccount(string bank, string branch, string customer, string deposit, AccountType acctType)
    {
      SetAccount(bank, branch, customer, deposit, (int)acctType);
    }

    // This routine looks in Xperms and the location given, selects the first
    //
    // null will wild-card, so:
    //    (null, X, Y, Z)   where X,Y,Z are non-null strings will select the first transaction that matches X,Y,Z regardless of the Bank (BANK)
    //    (null, null, Y, Z) will select the first transaction that matches Y,Z regardless of the Bank nor Branch (BRANCH)
    // etc.
    //
    // Product DEFAULT acct type is 1
    public void SetAccount(string bank, string branch, string customer, string deposit, int acctType)
    {
      // Fast path: with all four parts non-empty and not "*", the fields are written as given
      // without consulting the cache, so the account is not checked against permissions here.
      if (!string.IsNullOrEmpty(bank) && bank != "*" &&
          !string.IsNullOrEmpty(branch) && branch != "*" &&
          !string.IsNullOrEmpty(customer) && customer != "*" &&
          !string.IsNullOrEmpty(deposit) && deposit != "*")
      {
        Set("BANK", FieldType.StringScalar, bank);
        Set("BRANCH", FieldType.StringScalar, branch);
        Set("CUSTOMER", FieldType.StringScalar, customer);
        Set("DEPOSIT", FieldType.StringScalar, deposit);
        Set("ACCT_TYPE", FieldType.IntScalar, acctType);

        _accountSet = true;
      }
      else
      {
        // Any empty, "*" or null part leads here, and the cache's permission records are searched
        // in order.
        if (_cache != null)
        {
          // For example, ("B1", null, "C9", "*") becomes [B1, null, C9, null] and selects the
          // first record whose bank is B1 and whose customer is C9.
          List<XPermsAccountsRecord> xPermsAccts = _cache.GetXPermsAccountsRecords();
          // An empty or "*" part is a wild card like null.
          string[] values = Array.ConvertAll(new string[4] { bank, branch, customer, deposit }, v => v == "" || v == "*" ? null : v);

          //
          // This is used to locate "the first account that matches the pattern provided" in all four parts.
          //
          {
            foreach (XPermsAccountsRecord record in xPermsAccts)
            {
              string[] sa = new string[4] { record.Bank, record.Branch, record.Customer, record.Deposit };

              // The record's own values are written, not the pattern, so wildcard positions end up
              // filled with the matched record's parts.
              if (Match(values, sa, 4))
              {
                Set("BANK", FieldType.StringScalar, record.Bank);
                Set("BRANCH", FieldType.StringScalar, record.Branch);
                Set("CUSTOMER", FieldType.StringScalar, record.Customer);
                Set("DEPOSIT", FieldType.StringScalar, record.Deposit);
                Set("ACCT_TYPE", FieldType.IntScalar, acctType);

                _accountSet = true;
                return;
              }
            }
          }
        }

        // Reached when there is no cache or no record matches.
        throw new OrderBuilderException("no account found");
      }
    }

    /// <summary>
    /// Written unchecked and not required by PrepareRow.
    /// </summary>
    public void SetMRURoutingBBCD(String MRU_Routing_BBCD)
    {
      Set("MRU_ROUTING_BBCD", FieldType.StringScalar, MRU_Routing_BBCD);
    }

    /// <summary>
    /// Writes the whole ORDER_FLAGS field with this value alone.
    /// </summary>
    public void SetEPF_BOOK_TRADE()
    {
      // Built orders that require a claim get ORDER_FLAGS written again in PrepareRow with the
      // staged constant alone.
      Set("ORDER_FLAGS", FieldType.IntScalar, (int)64);
    }

    /// <summary>
    /// Replaces the generated tag in the row only; the OrderTag property still returns the value
    /// made in Init.
    /// </summary>
    public void SetOrderTag(String Order_Tag)
    {
      Set("ORDER_TAG", FieldType.StringScalar, Order_Tag);
    }

    /// <summary>
    /// Stores the side text as given; pair validation later treats any value whose capitalised form
    /// starts with "S" as a sell.
    /// </summary>
    public void SetBuySell(String val)
    {
      Set("BUYORSELL", FieldType.StringScalar, val);
      _buyOrSellSet = true;
    }

    /// <summary>
    /// Writes the exit vehicle without raising the route flag, so PrepareRow still requires
    /// SetRoute.
    /// </summary>
    public void SetExitVehicle()
    {
      Set("EXIT_VEHICLE", FieldType.StringScalar, "NONE");
    }

    public void SetBasisValue()
    {
      Set("BASISVALUE", FieldType.DoubleScalar, 1.0);
    }

    /// <summary>
    /// Either this or SetPriceLimit satisfies the price requirement.
    /// </summary>
    public void SetPriceMarket()
    {
      Set("PRICE_TYPE", FieldType.StringScalar, "Market");
      _priceSet = true;
    }

    /// <summary>
    /// "AsEntered" marks the supplied limit price as the one to use.
    /// </summary>
    public void SetPriceLimit(Price prc)
    {
      Set("PRICE_TYPE", FieldType.StringScalar, "AsEntered");
      Set("PRICE", FieldType.PriceScalar, prc);
      _priceSet = true;
    }

    /// <summary>
    /// Whole-share volume goes to VOLUME; zero or negative input throws before any field or flag is
    /// changed.
    /// </summary>
    public void SetVolume(int volume)
    {
      if (volume <= 0)
      {
        throw new OrderBuilderException("Must provide positive volume");
      }

      _volumeSet = true;
      Set("VOLUME", FieldType.IntScalar, volume);
      Set("VOLUME_TYPE", FieldType.StringScalar, "AsEntered");
    }

    /// <summary>
    /// Fractional quantity goes to ORDER_QTY instead of VOLUME, under the same positive-only rule.
    /// </summary>
    public void SetVolume(double volume)
    {
      if (volume <= 0)
      {
        throw new OrderBuilderException("Must provide positive volume");
      }

      _volumeSet = true;
      Set("ORDER_QTY", FieldType.DoubleScalar, volume);
      Set("VOLUME_TYPE", FieldType.StringScalar, "AsEntered");
    }

    public void SetBuySell(BuySell val)
    {
      Set("BUYORSELL", FieldType.StringScalar, val.ToString());
      _buyOrSellSet = true;
    }

    /// <summary>
    /// Validation runs in a fixed order, so the first missing setting is the one reported; for
    /// example, with neither account nor symbol set, the message is "Account not set".
    /// </summary>
    protected override void PrepareRow()
    {
      if (!_accountSet)
      {
        throw new OrderBuilderException("Account not set");
      }
      if (!_volumeSet)
      {
        throw new OrderBuilderException("Volume not set");
      }
      if (!_priceSet)
      {
        throw new OrderBuilderException("Price not set");
      }
      if (!_buyOrSellSet)
      {
        throw new OrderBuilderException("BuyOrSell not set");
      }
      if (!_expirationSet)
      {
        throw new OrderBuilderException("Expiration not set");
      }
      if (!_routeSet)
      {
        throw new OrderBuilderException("Route not set");
      }
      if (!_symbolSet)
      {
        throw new OrderBuilderException("Symbol not set");
      }

      // The value written is the staged constant alone, with no earlier flag value combined into
      // it.
      if (_isClaimRequired)
      {
        Set("ORDER_FLAGS", FieldType.IntScalar, OPF_DESK_STAGED_ORDER);
      }
    }

    /// <summary>
    /// The only setter that raises the route flag; it writes the same EXIT_VEHICLE field as
    /// SetExitVehicle.
    /// </summary>
    public void SetRoute(string route)
    {
      Set("EXIT_VEHICLE", FieldType.StringScalar, route);
      _routeSet = true;
    }

    /// <summary>
    /// EXCHANGE is written only when one is supplied, so a null or empty exchange leaves any
    /// earlier value in place.
    /// </summary>
    public void SetSymbol(string symbol, string exchange, SecurityType secType)
    {
      Set("DISP_NAME", FieldType.StringScalar, symbol);
      if (!string.IsNullOrEmpty(exchange))
      {
        Set("EXCHANGE", FieldType.StringScalar, exchange);
      }
      Set("STYP", FieldType.IntScalar, (int)secType);
      _symbolSet = true;
    }

    public void SetSymbol(string symbol, SecurityType secType)
    {
      SetSymbol(symbol, null, secType);
    }

    /// <summary>
    /// Local-time fields formatted as yyyyMMddHHmmss, down to the second; this is not required by
    /// PrepareRow.
    /// </summary>
    public void SetGoodFrom(DateTime dt)
    {
      String val = String.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}",
                                  dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);

      Set("GOOD_FROM", FieldType.StringScalar, val);
    }

    /// <summary>
    /// FOK also fulfils the volume requirement by setting an all-or-none volume type. A later
    /// SetVolume call writes "AsEntered" over it, so call order matters.
    /// </summary>
    public void SetExpiration(Expiration val)
    {
      Set("GOOD_UNTIL", FieldType.StringScalar, val.ToString());
      _expirationSet = true;

      if (val == Expiration.FOK)
      {
        Set("VOLUME_TYPE", FieldType.StringScalar, "AON");
        _volumeSet = true;
      }
    }

    /// <summary>
    /// Formats to minute precision as yyyyMMddHHmm, unlike SetGoodFrom, which includes seconds.
    /// </summary>
    public void SetExpiration(DateTime dt)
    {
      String val = String.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}",
                                  dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);

      Set("GOOD_UNTIL", FieldType.StringScalar, val);
      _expirationSet = true;
    }

    public enum BenchmarkType
    {
      Unknown = 0,
      Close = 1,
      Open = 2,
      Last = 3,
      Custom = 4,
      VWAP = 5
    }

    /// <summary>
    /// Writes only the arguments that were supplied. The four options that depend on the leg's role
    /// are checked against leaningLeg: timeout and pay-up are rejected when leaningLeg is true, and
    /// aggression and fill trigger are rejected unless it is true. Fields written before a failing
    /// check stay set on the builder.
    /// </summary>
    public void SetMitaTiaSpreadLegParameters(SpreadLegPriceType? spreadLegPriceType = null,
                                               bool? leaningLeg = null,
                                               LegOutAction? legOutAction = null,
                                               QuoteAggressionLevel? quoteAggressionLevel = null,
                                               string legRoute = null,
                                               int? legTimeout = null,
                                               double? legPayUpDelta = null,
                                               double? fillTriggerPercent = null,
                                               double? maxQuoteVolPct = null)
    {
      if (spreadLegPriceType != null)
      {
        Set("SPREAD_LEG_PRICE_TYPE", FieldType.IntScalar, (int)spreadLegPriceType.Value);
      }

      if (leaningLeg != null)
      {
        Set("SPREAD_LEG_LEAN_PRIORITY", FieldType.IntScalar, leaningLeg.Value ? 1 : 0);
      }

      if (legOutAction != null)
      {
        Set("SPREAD_LEG_OUT_ACTION", FieldType.IntScalar, (int)legOutAction.Value);
      }

      if (legRoute != null)
      {
        Set("SPREAD_LEG_ROUTE", FieldType.StringScalar, legRoute);
      }

      if (maxQuoteVolPct != null)
      {
        Set("STRAT_PERCENT_1", FieldType.DoubleScalar, maxQuoteVolPct.Value);
      }

      // A null leaningLeg counts as passive here, so a timeout is accepted when leaningLeg is
      // omitted.
      if (legTimeout != null)
      {
        if (leaningLeg != null && leaningLeg.Value)
        {
          throw new OrderBuilderException("legTimeout only applies to passive legs");
        }
        else
        {
          Set("SPREAD_NON_LEAN_CANCEL_DURATION", FieldType.IntScalar, legTimeout.Value);
        }
      }

      if (legPayUpDelta != null)
      {
        if (leaningLeg != null && leaningLeg.Value)
        {
          throw new OrderBuilderException("legPayUpDelta only applies to passive legs");
        }
        else
        {
          Set("SPREAD_LIQ_LEG_PAY_UP_DELTA", FieldType.DoubleScalar, legPayUpDelta.Value);
        }
      }

      // Here a null leaningLeg is not enough: active-only options need leaningLeg set explicitly
      // to true.
      if (quoteAggressionLevel != null)
      {
        if (leaningLeg == null || !leaningLeg.Value)
        {
          throw new OrderBuilderException("quoteAggressionLevel only applies to active legs");
        }
        else
        {
          Set("SPREAD_LEG_QUOTE_MAX_AGGRESSION", FieldType.IntScalar, (int)quoteAggressionLevel.Value);
        }
      }

      if (fillTriggerPercent != null)
      {
        if (leaningLeg == null || !leaningLeg.Value)
        {
          throw new OrderBuilderException("fillTriggerPercent only applies to active legs");
        }
        else
        {
          Set("SPREAD_LEG_FILL_TRIG_PCT", FieldType.DoubleScalar, fillTriggerPercent.Value);
        }
      }
    }

    /// <summary>
    /// Pair legs use exactly the same fields and rules as spread legs.
    /// </summary>
    public void SetMitaTiaPairLegParameters(SpreadLegPriceType? spreadLegPriceType = null,
                                             bool? leaningLeg = null,
                                             LegOutAction? legOutAction = null,
                                             QuoteAggressionLevel? quoteAggressionLevel = null,
                                             string legRoute = null,
                                             int? legTimeout = null,
                                             double? legPayUpDelta = null,
                                             double? fillTriggerPercent = null,
                                             double? maxQuoteVolPct = null)
    {
      SetMitaTiaSpreadLegParameters(spreadLegPriceType, leaningLeg, legOutAction, quoteAggressionLevel, legRoute, legTimeout, legPayUpDelta, fillTriggerPercent, maxQuoteVolPct);
    }
    /// <summary>
    /// Writes the spread type and any supplied tuning fields. A formula must be given exactly when
    /// the type is Formula, and clipType and numWaves cannot both be given. The clipType and
    /// numWaves check throws before anything is written; the formula checks run last.
    /// </summary>
    public void SetMitaTiaSpreadParameters(SpreadType spreadType,
                                            ClipType? clipType = null, double? clipLimit = null, int? numWaves = null,
                                            StrategyFlags? flags = null, double? wavePriceAdj = null, string spreadFormula = null)
    {
      if (clipType != null && numWaves != null)
      {
        throw new ArgumentException("clipType and numWaves cannot both be specified.");
      }

      Set("SYNTHETIC_SPREAD_TYPE", FieldType.IntScalar, (int)spreadType);

      if (clipType != null)
      {
        Set("SPREAD_CLIP_TYPE", FieldType.IntScalar, (int)clipType);
      }

      if (clipLimit != null)
      {
        Set("SPREAD_CLIP", FieldType.DoubleScalar, (double)clipLimit);
      }

      if (numWaves != null)
      {
        Set("SPREAD_NUM_WAVES", FieldType.IntScalar, (int)numWaves);
      }

      if (flags != null)
      {
        Set("STRAT_FLAGS", FieldType.IntScalar, (int)flags);
      }

      if (wavePriceAdj != null)
      {
        Set("SPREAD_WAVE_PRICE_ADJ", FieldType.DoubleScalar, (double)wavePriceAdj);
      }

      if (spreadType == SpreadType.Formula)
      {
        if (!string.IsNullOrEmpty(spreadFormula))
        {
          Set("SPREAD_FORMULA", FieldType.StringScalar, spreadFormula);
        }
        else
        {
          throw new ArgumentException("Must specify spreadFormula for spread type " + spreadType.ToString());
        }
      }
      else if (!string.IsNullOrEmpty(spreadFormula))
      {
        throw new ArgumentException("Should not specify spreadFormula for spread type " + spreadType.ToString());
      }
    }


    /// <summary>
    /// Writes the pair type and the supplied tuning fields. For a compound builder it also derives
    /// PAIR_DIRECTION from its two legs' sides. The formula rule matches
    /// SetMitaTiaSpreadParameters, but it is checked only after all other fields have been written.
    /// </summary>
    public void SetMitaTiaPairParameters(PairType pairType, double? ratio = null, double? cash = null, double? spreadLimit = null,
                                          ClipType? clipType = null, double? clipLimit = null, int? numWaves = null,
                                          BenchmarkType? pairLeg1BenchmarkType = null, double? pairLeg1Benchmark = null,
                                          BenchmarkType? pairLeg2BenchmarkType = null, double? pairLeg2Benchmark = null,
                                          string spreadFormula = null, StrategyFlags? flags = null)
    {
      if (clipType != null && numWaves != null)
      {
        throw new ArgumentException("clipType and numWaves cannot both be specified.");
      }

      Set("PAIR_SPREAD_TYPE", FieldType.IntScalar, (int)pairType);

      if (spreadLimit != null)
      {
        Set("PAIR_SPREAD", FieldType.DoubleScalar, (double)spreadLimit);
      }

      if (clipType != null)
      {
        Set("PAIR_IMBALANCE_LIMIT_TYPE", FieldType.IntScalar, (int)clipType);
      }

      if (clipLimit != null)
      {
        Set("PAIR_IMBALANCE_LIMIT", FieldType.DoubleScalar, (double)clipLimit);
      }

      if (numWaves != null)
      {
        Set("SPREAD_NUM_WAVES", FieldType.IntScalar, (int)numWaves);
      }

      if (ratio != null)
      {
        Set("PAIR_RATIO", FieldType.DoubleScalar, (double)ratio);
      }

      if (cash != null)
      {
        Set("PAIR_CASH", FieldType.DoubleScalar, (double)cash);
      }

      if (pairLeg1BenchmarkType != null)
      {
        Set("PAIR_LEG1_BENCHMARK_TYPE", FieldType.IntScalar, (int)pairLeg1BenchmarkType);
      }

      if (pairLeg2BenchmarkType != null)
      {
        Set("PAIR_LEG2_BENCHMARK_TYPE", FieldType.IntScalar, (int)pairLeg2BenchmarkType);
      }

      if (pairLeg1Benchmark != null)
      {
        Set("PAIR_LEG1_BENCHMARK", FieldType.DoubleScalar, (double)pairLeg1Benchmark);
      }

      if (pairLeg2Benchmark != null)
      {
        Set("PAIR_LEG2_BENCHMARK", FieldType.DoubleScalar, (double)pairLeg2Benchmark);
      }

      if (flags != null)
      {
        Set("STRAT_FLAGS", FieldType.IntScalar, (int)flags);
      }

      // If pair order insert pair buy/sell flag
      CompoundOrderBuilder pairOrder = this as CompoundOrderBuilder;
      // Only a compound builder passes this cast; a plain OrderBuilder skips the leg checks and
      // never gets PAIR_DIRECTION.
      if (pairOrder != null)
      {
        // The legs must already have BUYORSELL set before this call, since their sides are read
        // here.
        OrderBuilder[] orderLegs = pairOrder.Legs;
        if (orderLegs.Length != 2)
        {
          throw new ArgumentException("Pair order should have two legs");
        }

        Field frFirstSide;
        orderLegs[0].Get("BUYORSELL", out frFirstSide);
        if (frFirstSide == null || frFirstSide.Type != FieldType.StringScalar)
        {
          throw new ArgumentException("First pair leg must have BUYORSELL");
        }

        Field frSecondSide;
        orderLegs[1].Get("BUYORSELL", out frSecondSide);
        if (frSecondSide == null || frSecondSide.Type != FieldType.StringScalar)
        {
          throw new ArgumentException("Second pair leg must have BUYORSELL");
        }

        // Any side whose capitalised text does not start with "S" counts as a buy, so "SELLSHORT"
        // and "SELLPLUS" are sells while "BUYMINUS" and "CROSS" are buys.
        bool firstSideBuy = !frFirstSide.StringValue.ToUpper().StartsWith("S");
        bool secondSideBuy = !frSecondSide.StringValue.ToUpper().StartsWith("S");

        if (firstSideBuy == secondSideBuy)
        {
          throw new ArgumentException("Legs of pair must be BUY/SELL or SELL/BUY");
        }

        // BUY then SELL gives "O"; SELL then BUY gives "C"; two buys or two sells were rejected
        // just above.
        Set("PAIR_DIRECTION", FieldType.StringScalar, firstSideBuy ? "O" : "C");
      }

      if (pairType == PairType.Formula)
      {
        if (!string.IsNullOrEmpty(spreadFormula))
        {
          Set("SPREAD_FORMULA", FieldType.StringScalar, spreadFormula);
        }
        else
        {
          throw new ArgumentException("Must specify spreadFormula for pair type " + pairType.ToString());
        }
      }
      else if (!string.IsNullOrEmpty(spreadFormula))
      {
        throw new ArgumentException("Should not specify spreadFormula for pair type " + pairType.ToString());
      }
    }

    /// <summary>
    /// Int values written to PAIR_SPREAD_TYPE; Formula requires a spread formula.
    /// </summary>
    public enum PairType
    {
      Unknown = 0,
      DollarPrem = 1,
      PctPrem = 2,
      PctDiscount = 3,
      Ratio = 4,
      RelReturn = 5,
      Formula = 6
    }
  }

  public class OrderBuilderException : Exception
  {
    /// <summary>
    /// The message is built with string.Format, so the first argument is a composite format and
    /// args fill its placeholders.
    /// </summary>
    public OrderBuilderException(string stFmt, params object[] args) : base(string.Format(stFmt, args)) { }
  }
}
