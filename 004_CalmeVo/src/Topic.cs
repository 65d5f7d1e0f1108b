/*
 * Parses a positional string array into a subscription topic. Element 0 is the topic type, 1 a
 * field number, 2 an account, 3 a one-based index, 4 a symbol and 5 a side. Order topics with
 * certain side markers are rewritten into tag or order-id lookups. Identity comes only from Key,
 * the colon-joined raw elements, and the Is properties sort topic types into groups.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CalmeVo
{
    [ComVisible(false)]
    public class Topic
    {
        public enum TTopicType
        {
            Unknown = 0,
            Count = 1,
            Pos = 2,
            PosSorted = 3,
            PosHist = 4,
            PosAddOrder = 5,
            Ord = 6,
            OrdHist = 7,
            OrdById = 8,
            Balance = 9,
            Trade = 10,
            OrdByTag = 11,
            OrdByUniqueId = 12,
            OrdByTagSymbol = 13
        }

        public int Id { get; set; }
        public TTopicType TopicType { get; private set; }
        public string Symbol { get; private set; }
        public int Field { get; private set; }
        public string Key { get; set; }
        public int Index { get; private set; }
        public string BuyOrSell { get; private set; }
        public string Account { get; private set; }
        public string Tag { get; private set; }
        public string OrderId { get; private set; }


        /// <summary>
        /// Joins the first n elements, each preceded by a colon, and skips positions past the
        /// array's end; for {"6","1","A"} with n 3 the result is ":6:1:A".
        /// </summary>
        public string MakeKey(Array strings, int n)
        {
            var sb = new StringBuilder();
            for (var iStr = 0; iStr < n; iStr++)
            {
                if (strings.Length <= iStr) continue;
                sb.Append(":");
                sb.Append((string)strings.GetValue(iStr));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Missing or non-numeric entries yield 0, which for the type position means Unknown.
        /// </summary>
        private int GetInt(Array strings, int idx)
        {
            int i;
            return int.TryParse(GetString(strings, idx).ToString(), out i) ? i : 0;
        }

        private string GetString(Array strings, int idx)
        {
            // Out-of-range positions yield an empty string, so short arrays parse with defaults.
            if (idx < 0 || idx >= strings.Length) return "";
            return strings.GetValue(idx).ToString();
        }

        public Topic(Array strings)
        {
            try
            {
                TopicType = (TTopicType)GetInt(strings, 0);
            }
            catch
            {
                TopicType = TTopicType.Unknown;
            }
            Field = GetInt(strings, 1);
            Account = GetString(strings, 2);
            if (!string.IsNullOrEmpty(Account))
            {
                // Semicolons in the account are turned into commas.
                Account = Account.Replace(';', ',');
            }
            // Converts to zero-based; a missing or non-numeric entry gives -1.
            Index = GetInt(strings, 3) - 1;
            Symbol = GetString(strings, 4);
            BuyOrSell = GetString(strings, 5);

            // Built before the rewrites below, so it reflects the raw elements, not the adjusted
            // Tag, OrderId or TopicType.
            Key = MakeKey(strings, strings.Length);

            // For order topics the value in the symbol position is reinterpreted as a tag or an
            // order id, and symbol and account are cleared.
            if (TopicType == TTopicType.Ord && BuyOrSell == "ID")
            {
                Tag = Symbol;
                Symbol = "";
                Account = "";
                TopicType = TTopicType.OrdByTag;
            }
            else if (TopicType == TTopicType.Ord && BuyOrSell == "ORDER_ID")
            {
                OrderId = Symbol;
                Symbol = "";
                Account = "";
                TopicType = TTopicType.OrdByUniqueId;
            }
            else if (TopicType == TTopicType.Ord && BuyOrSell == "ID_SYMBOL")
            {
                Tag = Symbol;
                Symbol = "";
                Account = "";
                TopicType = TTopicType.OrdByTagSymbol;
            }
        }

        /// <summary>
        /// Equality rests on Key alone. Key has a public setter, so changing it while the topic
        /// sits in a hashed collection leaves the topic under its old hash.
        /// </summary>
        public bool Equals(Topic other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.Key, Key);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(Topic)) return false;
            return Equals((Topic)obj);
        }

        public override int GetHashCode()
        {
            return Key == null ? 0 : Key.GetHashCode();
        }

        /// <summary>
        /// Count and Unknown topics fall in none of these groups.
        /// </summary>
        public bool IsByKey =>
            TopicType == TTopicType.Balance
            || TopicType == TTopicType.Ord
            || TopicType == TTopicType.OrdByTag
            || TopicType == TTopicType.Pos
            || TopicType == TTopicType.OrdByUniqueId
            || TopicType == TTopicType.OrdByTagSymbol;
        public bool IsByOrderKeySorted => TopicType == TTopicType.PosSorted || TopicType == TTopicType.OrdById;

        public bool IsByOrderKeyAdded => TopicType == TTopicType.PosAddOrder;
        public bool IsByOrderItemAdded => TopicType == TTopicType.PosHist || TopicType == TTopicType.OrdHist || TopicType == TTopicType.Trade;
    }
}
