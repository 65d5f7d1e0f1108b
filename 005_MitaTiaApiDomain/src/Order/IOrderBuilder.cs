using System;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// For converting a class into a MitaTia Row.
    /// </summary>
    public interface IOrderBuilder
    {
        /// <summary>
        /// An ID which can correlate to an ORDER_ID in the future.
        /// </summary>
        string OrderTag { get; }

        /// <summary>
        /// The order cache this builder belongs to
        /// </summary>
        IOrderCache Cache { get; }
        
        /// <summary>
        /// Get the row given to this builder by the Toolkit
        /// </summary>
        Row Row { get; }

        /// <summary>
        /// Claim and order that was not submitted by this application, by way of VALIDATE_ID
        /// </summary>
        /// <param name="claimIsRequired"></param>
        void SetClaimRequired(bool claimIsRequired = false);

        /// <summary>
        /// Set the ticket
        /// </summary>
        /// <param name="stagedOrder"></param>
        void SetTicket(OrderRecord stagedOrder);

        /// <summary>
        /// Set in neutral mode, e.g. no symbol/side/volume/price
        /// </summary>
        /// <param name="stagedOrder"></param>
        void SetNeutralTicket(OrderRecord stagedOrder);

        /// <summary>
        /// Set the account from the preference variables, with the default type (usually demo)
        /// </summary>
        void SetAccount();

        /// <summary>
        /// Set the account explicitly, with the default type (usually demo)
        /// </summary>
        /// <param name="bank"></param>
        /// <param name="branch"></param>
        /// <param name="customer"></param>
        /// <param name="deposit"></param>
        void SetAccount(string bank, string branch, string customer, string deposit);

        /// <summary>
        /// Set the account explicitly
        /// </summary>
        /// <param name="bank"></param>
        /// <param name="branch"></param>
        /// <param name="customer"></param>
        /// <param name="deposit"></param>
        /// <param name="acctType"></param>
        void SetAccount(string bank, string branch, string customer, string deposit, OrderBuilder.AccountType acctType);

        /// <summary>
        /// Set the account explicitly
        /// </summary>
        /// <param name="bank"></param>
        /// <param name="branch"></param>
        /// <param name="customer"></param>
        /// <param name="deposit"></param>
        /// <param name="acctType"></param>
        void SetAccount(string bank, string branch, string customer, string deposit, int acctType);

        /// <summary>
        /// Set to market price
        /// </summary>
        void SetPriceMarket();

        /// <summary>
        /// Set the limit price
        /// </summary>
        /// <param name="prc"></param>
        void SetPriceLimit(Price prc);

        /// <summary>
        /// Set the volume
        /// </summary>
        /// <param name="volume"></param>
        void SetVolume(int volume);

        /// <summary>
        /// Set the volume (does not appear to be supported by MitaTia)
        /// </summary>
        /// <param name="volume"></param>
        void SetVolume(double volume);

        /// <summary>
        /// Set the side
        /// </summary>
        /// <param name="val"></param>
        void SetBuySell(OrderBuilder.BuySell val);

        /// <summary>
        /// Set the route
        /// </summary>
        /// <param name="route"></param>
        void SetRoute(string route);

        /// <summary>
        /// Set the symbol
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="exchange"></param>
        /// <param name="secType"></param>
        void SetSymbol(string symbol, string exchange, OrderBuilder.SecurityType secType);

        /// <summary>
        /// Set the symbol
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="secType"></param>
        void SetSymbol(string symbol, OrderBuilder.SecurityType secType);

        /// <summary>
        /// Set a good (active) from date
        /// </summary>
        /// <param name="dt"></param>
        void SetGoodFrom(DateTime dt);

        /// <summary>
        /// Set the expiry
        /// </summary>
        /// <param name="val"></param>
        void SetExpiration(OrderBuilder.Expiration val);

        /// <summary>
        /// Set the good until date/time
        /// </summary>
        /// <param name="dt"></param>
        void SetExpiration(DateTime dt);

        /// <summary>
        /// Set the parameters for a spread leg, for SET_MITATIA_SPREAD > SPREAD_UNITS (Neutrino) wish legs
        /// </summary>
        /// <param name="spreadLegPriceType"></param>
        /// <param name="leaningLeg"></param>
        /// <param name="legOutAction"></param>
        /// <param name="quoteAggressionLevel"></param>
        /// <param name="legRoute"></param>
        /// <param name="legTimeout"></param>
        /// <param name="legPayUpDelta"></param>
        /// <param name="fillTriggerPercent"></param>
        /// <param name="maxQuoteVolPct"></param>
        void SetMitaTiaSpreadLegParameters(OrderBuilder.SpreadLegPriceType? spreadLegPriceType = null, bool? leaningLeg = null,
                                            OrderBuilder.LegOutAction? legOutAction = null, OrderBuilder.QuoteAggressionLevel? quoteAggressionLevel = null, string legRoute = null,
                                            int? legTimeout = null, double? legPayUpDelta = null, double? fillTriggerPercent = null, double? maxQuoteVolPct = null);

        /// <summary>
        /// Set the parameters for a pair leg, for SET_MITATIA_PAIR > PAIR_UNITS (Gemini) wish legs
        /// </summary>
        /// <param name="spreadLegPriceType"></param>
        /// <param name="leaningLeg"></param>
        /// <param name="legOutAction"></param>
        /// <param name="quoteAggressionLevel"></param>
        /// <param name="legRoute"></param>
        /// <param name="legTimeout"></param>
        /// <param name="legPayUpDelta"></param>
        /// <param name="fillTriggerPercent"></param>
        /// <param name="maxQuoteVolPct"></param>
        void SetMitaTiaPairLegParameters(OrderBuilder.SpreadLegPriceType? spreadLegPriceType = null, bool? leaningLeg = null,
                                          OrderBuilder.LegOutAction? legOutAction = null, OrderBuilder.QuoteAggressionLevel? quoteAggressionLevel = null, string legRoute = null,
                                          int? legTimeout = null, double? legPayUpDelta = null, double? fillTriggerPercent = null, double? maxQuoteVolPct = null);

        /// <summary>
        /// Set the parameters for SET_MITATIA_SPREAD SPREAD_UNITS > SPREAD_LIMIT (Neutrino)
        /// </summary>
        /// <param name="spreadType"></param>
        /// <param name="clipType"></param>
        /// <param name="clipLimit"></param>
        /// <param name="numWaves"></param>
        /// <param name="flags"></param>
        /// <param name="wavePriceAdj"></param>
        /// <param name="spreadFormula"></param>
        void SetMitaTiaSpreadParameters(OrderBuilder.SpreadType spreadType, OrderBuilder.ClipType? clipType = null,
                                         double? clipLimit = null, int? numWaves = null,
                                         OrderBuilder.StrategyFlags? flags = null, double? wavePriceAdj = null, string spreadFormula = null);

        /// <summary>
        /// Set the parameters for SET_MITATIA_PAIR PAIR_UNITS > PAIR_LIMIT (Gemini)
        /// </summary>
        /// <param name="pairType"></param>
        /// <param name="ratio"></param>
        /// <param name="cash"></param>
        /// <param name="spreadLimit"></param>
        /// <param name="clipType"></param>
        /// <param name="clipLimit"></param>
        /// <param name="numWaves"></param>
        /// <param name="pairLeg1BenchmarkType"></param>
        /// <param name="pairLeg1Benchmark"></param>
        /// <param name="pairLeg2BenchmarkType"></param>
        /// <param name="pairLeg2Benchmark"></param>
        /// <param name="spreadFormula"></param>
        /// <param name="flags"></param>
        void SetMitaTiaPairParameters(OrderBuilder.PairType pairType,
                                       double? ratio = null, double? cash = null, double? spreadLimit = null, OrderBuilder.ClipType? clipType = null,
                                       double? clipLimit = null, int? numWaves = null, OrderBuilder.BenchmarkType? pairLeg1BenchmarkType = null,
                                       double? pairLeg1Benchmark = null, OrderBuilder.BenchmarkType? pairLeg2BenchmarkType = null,
                                       double? pairLeg2Benchmark = null, string spreadFormula = null, OrderBuilder.StrategyFlags? flags = null);
    }
}
