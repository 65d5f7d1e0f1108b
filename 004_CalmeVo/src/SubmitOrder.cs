/*
 * Builds one order from a spreadsheet row, checks it and sends it through the
 * ComFactoryUtil.OrderRtd COM object. Init reads the row's cells into typed fields through
 * SetField. The first pass applies the defaults string from the column whose field id is 6, and
 * the second pass applies every cell, so cell values override defaults. Validate reports the first
 * missing field. Submit sends a new order and Update changes an existing one; both fill the COM
 * order through PopulateOrder and put any failure text in Error.
 */
using System;
using System.Collections.Generic;
using CalmeVo.Cache;

namespace CalmeVo
{
    public class SubmitOrder
    {
        /// <summary>
        /// Static, so every instance shares it; it translates raw cell text for a field id before
        /// that text is parsed or stored.
        /// </summary>
        private static readonly FieldValues _fieldValues = new FieldValues();
        private double _price;
        private int _priceType;
        private int _volumeType;
        private double _stopPrice;
        private int _timeInForce;
        private string _route;
        private int _showVolume;
        private string _timeInForceStr;
        private Dictionary<int, string> _extra;

        /// <summary>
        /// These values stand until a default or a cell replaces them. Price type 1 makes
        /// PopulateOrder send 0 as the price.
        /// </summary>
        public SubmitOrder()
        {
            _priceType = 1;
            _volumeType = 1;
            _timeInForce = 2;
            _extra = new Dictionary<int, string>();
        }

        /// <summary>
        /// Set by a failing Validate, Submit or Update; nothing here clears it on success.
        /// </summary>
        public string Error { get; private set; }

        public int OrderRow { get; private set; }

        /// <summary>
        /// Parses only the text before the first colon, so "2:abc" gives 2. Empty or unparsable
        /// text gives 0, which Validate and Submit treat as missing or inactive. A null argument
        /// throws on Split.
        /// </summary>
        internal static int ToInt(string st)
        {
            st = st.Split(':')[0];
            int val;
            if (int.TryParse(st, out val))
            {
                return val;
            }
            return 0;
        }

        /// <summary>
        /// Parses with the current culture. Unparsable text gives 0.0, which Validate reads as a
        /// missing price or stop price.
        /// </summary>
        internal static double ToDouble(string st)
        {
            double val;
            if (double.TryParse(st, out val))
            {
                return val;
            }
            return 0.0;
        }

        /// <summary>
        /// fids[i] is the field id for column firstCol + i. Cells for which IsRtdCell is true are
        /// skipped in both passes.
        /// </summary>
        public void Init(MySheet sh, int ordRow, int firstCol, List<int> fids)
        {
            OrderRow = ordRow;
            // defaults should come first, in case there is an embedded field that replaces a default
            // e.g. a symbol for an index or a route replacing AUTO
            for (int defpass = 0; defpass < 2; ++defpass)
            {
                for (int i = 0; i < fids.Count; ++i)
                {
                    int fid = fids[i];
                    int c = firstCol + i;
                    if (sh.IsRtdCell(ordRow, c))
                    {
                        continue;
                    }
                    string v = sh.Val(ordRow, c);
                    // The fid 6 cell is also passed to SetField in the second pass, but id 6 falls
                    // to the default branch there and is dropped because it is below 1000.
                    if (defpass == 0)
                    {
                        if (fid == 6)
                        {
                            SetDefaults(v);
                        }
                    }
                    else
                    {
                        SetField(fid, v);
                    }
                }
            }
        }

        /// <summary>
        /// Expects "fid=value|fid=value"; for example "20681=X|20401=100" sets route X and volume
        /// 100. An entry without exactly one '=' is skipped, so a value containing '=' is lost. An
        /// unparsable fid becomes 0, which SetField ignores.
        /// </summary>
        private void SetDefaults(string def)
        {
            string[] arr = def.Split('|');
            foreach (string s in arr)
            {
                string[] pair = s.Split('=');
                if (pair.Length != 2)
                {
                    continue;
                }
                int fid = ParseField(pair[0]);
                string val = pair[1];
                SetField(fid, val);
            }
        }

        private static int ParseField(string st)
        {
            // st is simply an integer
            int fid;
            if (int.TryParse(st, out fid))
            {
                // e.g. 1074
                return fid;
            }
            return 0;
        }

        /// <summary>
        /// A later call for the same id overwrites the earlier value. For id 20678 the raw text is
        /// kept for TimeInForce, while the int comes from the looked-up value.
        /// </summary>
        internal void SetField(int id, string val)
        {
            string origVal = val;
            val = _fieldValues.LookupValue(id, val);
            // need datetime handling for GTD orders: must convert to timestring
            // expiration time fields
            const int timeid = 20697;
            const int ageid = 20698;
            // Both expiration ids go through DateTimeHelper.ToMitaTia after the lookup.
            if (id == timeid || id == ageid)
            {
                val = DateTimeHelper.ToMitaTia(val);
            }
            switch (id)
            {
                case 3:
                    Active = ToInt(val);
                    break;
                case 20692:
                    Tag = val;
                    break;
                case 20677:
                    BuyOrSell = val;
                    break;
                case 20401:
                    Volume = ToInt(val);
                    break;
                case 1003:
                    Symbol = val;
                    break;
                case 20680:
                    _priceType = ToInt(val);
                    break;
                case 23052:
                    _stopPrice = ToDouble(val);
                    break;
                case 20678:
                    _timeInForceStr = origVal;
                    _timeInForce = ToInt(val);
                    break;
                case 20681:
                    _route = val;
                    break;
                case 23100:
                    _showVolume = ToInt(val);
                    break;
                case 20403:
                    _price = ToDouble(val);
                    break;
                case 20679:
                    _volumeType = ToInt(val);
                    break;
                case 7:
                    // Lets the account use ';' or ',' as separator, so "a;b;c;d" becomes "a,b,c,d"
                    // and passes the four-part check in Validate.
                    Account = val.Replace(';', ',');
                    break;
                default:
                    // Unrecognised ids of 1000 or more, except 2000, are kept and later sent as
                    // they are by PopulateOrder. Ids below 1000 are dropped.
                    if (id != 2000 && id >= 1000)
                    {
                        _extra[id] = val;
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. Tag and Account must be
        /// non-empty, but Symbol, Route and BuyOrSell only need to be non-null.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrEmpty(Tag))
            {
                Error = "Missing Tag";
                return false;
            }
            if (string.IsNullOrEmpty(Account))
            {
                Error = "Missing Account";
                return false;
            }
            if (Account.Split(',').Length != 4)
            {
                Error = "Account should have form B,B,C,D";
                return false;
            }
            if (Symbol == null)
            {
                Error = "Missing Symbol";
                return false;
            }
            if (_route == null)
            {
                Error = "Missing Route";
                return false;
            }
            if (BuyOrSell == null)
            {
                Error = "Missing BuyOrSell";
                return false;
            }
            // Price type 0 needs a price. Volume type 2 needs a show size instead of a volume.
            // Price type 3 needs a stop price.
            if (_priceType == 0 && _price == 0.0)
            {
                Error = "Missing Price";
                return false;
            }
            if (_volumeType != 2 && Volume == 0)
            {
                Error = "Missing Volume";
                return false;
            }
            if (_volumeType == 2 && _showVolume == 0)
            {
                Error = "Missing Show Size";
                return false;
            }
            if (_priceType == 3 && _stopPrice == 0.0)
            {
                Error = "Missing Stop Price";
                return false;
            }
            return true;
        }

        /// <summary>
        /// An order whose field 3 was missing or parsed to 0 is rejected. The tag is marked as sent
        /// before the order is built, so it stays marked even if creating or sending the order
        /// throws.
        /// </summary>
        public bool Submit(MyMitaTia rt, string pwd)
        {
            if (Active == 0)
            {
                Error = "Internal Error: attempt to send inactive order";
                return false;
            }
            try
            {
                DataCache.Instance.MyRt.SetOrderTagsSent(Tag);
                dynamic id = ComFactoryUtil.OrderRtd.CreateOrder();
                PopulateOrder(rt, id, false);
                ComFactoryUtil.OrderRtd.SendOrder(id, 1, pwd, 1);
            }
            catch (Exception)
            {
                // The exception is discarded; the message comes from order field 20684, read with
                // an empty key.
                dynamic errorStringObj = ComFactoryUtil.OrderRtd.GetOrderFieldData("", 20684, 0);
                Error = string.Format("Submission via Beltafen EMS failed: {0}.", errorStringObj);
                return false;
            }
            return true;
        }

        private void PopulateOrder(MyMitaTia rt, int id, bool change)
        {
            const int doNotSend = 0;
            // A change order skips account, side, route, symbol and tag, so only price, volume,
            // expiration and extra fields are set.
            if (!change)
            {
                ComFactoryUtil.OrderRtd.SetOrderAccount(id, Account);
                ComFactoryUtil.OrderRtd.SetOrderBuySell(id, BuyOrSell);
                ComFactoryUtil.OrderRtd.SetOrderRoute(id, _route);
                ComFactoryUtil.OrderRtd.SetOrderSymbol(id, Symbol);
                ComFactoryUtil.OrderRtd.SetOrderTag(id, Tag);
            }

            int pType = _priceType;
            ComFactoryUtil.OrderRtd.SetOrderPriceType(id, pType);
            // With price type 1, 0 is sent in place of _price.
            if (pType == 1)
            {
                ComFactoryUtil.OrderRtd.SetOrderPrice(id, doNotSend);
            }
            else
            {
                ComFactoryUtil.OrderRtd.SetOrderPrice(id, _price);
            }
            // A stop price is sent only when it is nonzero and the price type is neither 0 nor 1.
            if (_stopPrice != 0.0 && _priceType != 1 && _priceType != 0)
            {
                ComFactoryUtil.OrderRtd.SetOrderAuxPrice(id, _stopPrice);
            }
            ComFactoryUtil.OrderRtd.SetOrderVolType(id, _volumeType, _showVolume);
            ComFactoryUtil.OrderRtd.SetOrderVolume(id, Volume);
            ComFactoryUtil.OrderRtd.SetOrderExpiration(id, _timeInForce);
            // Extra fields are set after the standard ones, in dictionary enumeration order.
            foreach (KeyValuePair<int, string> kvp in _extra)
            {
                ComFactoryUtil.OrderRtd.SetOrderFieldData(id, kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// orderId names the order to change. Unlike Submit, this does not mark the tag as sent,
        /// and on failure it reports the exception's own message.
        /// </summary>
        public bool Update(MyMitaTia rt, string pwd, string orderId)
        {
            if (Active == 0)
            {
                Error = "Internal Error: attempt to send inactive order";
                return false;
            }
            try
            {
                dynamic id = ComFactoryUtil.OrderRtd.CreateChangeOrder(orderId);
                PopulateOrder(rt, id, true);
                ComFactoryUtil.OrderRtd.SendOrder(id, 1, pwd);
                return true;
            }
            catch (Exception ex)
            {
                Error = string.Format(
                    "Submission via Beltafen EMS failed with message {0}; see MIMEDOR Message Viewer for additional details", ex.Message);
                return false;
            }
        }

        public string Account { get; private set; }
        public string Symbol { get; private set; }
        public string BuyOrSell { get; private set; }
        public string Tag { get; private set; }

        public double Price {
            get {
                return _price;
            }
        }

        public string Route
        {
            get
            {
                return _route;
            }
        }

        public int Volume { get; private set; }
        public int Active { get; private set; }

        /// <summary>
        /// Returns the raw text as entered, before lookup. It is null if field 20678 was never set,
        /// although _timeInForce then still holds 2.
        /// </summary>
        public string TimeInForce
        {
            get
            {
                // time in force as sent in to MitaTia
                return _timeInForceStr;
            }
        }
    }
}
