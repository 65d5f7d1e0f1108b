using System;
using System.Collections.Generic;

namespace LorvoRix
{
    /// <summary>
    /// The market data (quote or chain) settings, kept from one showing of SetupMarketData to the
    /// next, the way SetupHistoricDataCache keeps the historic ones.
    /// </summary>
    public class SetupMarketDataCache
    {
        /// <summary>
        /// "Quotes" for the symbols listed, or "Chains" for the symbols of a chain.
        /// </summary>
        public string mktType = "Quotes";
        public List<string> SymbolList = new List<string>();
        public List<string> FieldsList = new List<string>();
        public bool bUseCellReference = true;
        /// <summary>
        /// VERTICAL puts the symbols down the first column and the fields across the top row.
        /// </summary>
        public Orient OrientationType = Orient.VERTICAL;

        public string rootSymbol = "";
        /// <summary>
        /// "FUTURE", "OPTION" or "SYMBOL".
        /// </summary>
        public string chainType = "OPTION";
        public int nRows = 10;
        public string Filter1 = "";
        public string Filter2 = "";
        public string Filter3 = "";
    }
}
