using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;

using MitaTia.Api.Data;
using MitaTia.Api.Application;

namespace ApiProxy.Rtd
{
    /// <summary>
    /// a single flattened record.
    /// </summary>
    [ComVisible(false)]
    public class DataCacheRecord
    {
        public string Key { get; private set; }
        public long UpdateIndex { get; private set; }
        public bool Live { get; private set; }

        readonly Dictionary<int, IField> _fields = new Dictionary<int, IField>();
        /// <summary>
        /// Set once per process and shared by every record; the first constructor call reads config
        /// and later calls skip it.
        /// </summary>
        static bool _fidsInitialized = false;
        /// <summary>
        /// Shared counter across all records; Interlocked.Increment makes the first record get 2
        /// and keeps values unique across threads.
        /// </summary>
        static long _updateIndex = 1;
        
        // first lets build a map of fids we want. we lock often over the life of the process
        // so try to look these guys up up rather than testing strings
        static readonly FieldInformation _fiLive = FieldInformation.GetFieldInformation(9, true);
        static readonly FieldInformation _fiAccount = FieldInformation.GetFieldInformation(10, true);
        static readonly FieldInformation _fiKey = FieldInformation.GetFieldInformation(11, true);
        static readonly FieldInformation _fiIndex = FieldInformation.GetFieldInformation(12, true);
        static readonly FieldInformation _fiDisp_Name = FieldInformation.GetFieldInformation("DISP_NAME");
        static readonly FieldInformation _fiVolume = FieldInformation.GetFieldInformation("VOLUME");
        static readonly FieldInformation _fiVolumeTraded = FieldInformation.GetFieldInformation("VOLUME_TRADED");
        static readonly FieldInformation _fiVolumeLeft = FieldInformation.GetFieldInformation(13, true);
        static readonly FieldInformation _fiReserveShowsize = FieldInformation.GetFieldInformation("RESERVE_SHOWSIZE", true);
        static readonly FieldInformation _fiJohnVol = FieldInformation.GetFieldInformation(14, true);
        static readonly FieldInformation _fiJohnShowSize = FieldInformation.GetFieldInformation(15, true);
        static readonly FieldInformation _fiJohnPrice = FieldInformation.GetFieldInformation(16, true);
        static readonly FieldInformation _fiPrice = FieldInformation.GetFieldInformation("PRICE", true);
        static readonly FieldInformation _fiUserMessage = FieldInformation.GetFieldInformation("USER_MESSAGE", true);
        static readonly FieldInformation _fiUserMessageAsInt = FieldInformation.GetFieldInformation(17, true);
        /// <summary>
        /// Empty means every field in a row is kept; non-empty means only these IDs are kept.
        /// </summary>
        static readonly ConcurrentDictionary<int, bool> _fieldsWanted = new ConcurrentDictionary<int, bool>();
        static readonly ConcurrentDictionary<int, bool> _nullFids = new ConcurrentDictionary<int, bool>();
        static string _nullFidValue;

        /// <summary>
        /// The flag is set before the config is read, so a second thread entering at the same
        /// moment may see a partly filled set.
        /// </summary>
        private void InitializeFidsWanted()
        {
            if (_fidsInitialized)
                return;
            _fidsInitialized = true;

            var cfg = new ConfigSection("ApiProxy");

            // which fields does the user actually need? Subscribe only to those fields
            // also need to include some minimum set of fields in order to ensure consistency
            var s = cfg.GetValue("RtdFields", "");
            // Entries that do not parse as integers, including an empty setting, are skipped, so a
            // blank RtdFields leaves the set empty and keeps all fields.
            foreach (var t in s.Split(','))
            {
                int fid;
                if (int.TryParse(t, out fid))
                    _fieldsWanted[fid] = true;
            }
            // The fixed fields below are added only when the user listed some; they are the ones
            // the derived values, status and account logic read.
            if (_fieldsWanted.Count > 0)
            {
                Log.Info("OrderRtd: RtdFields={0}", s);

                // key, index, live
                _fieldsWanted[_fiLive.ID] = true;
                _fieldsWanted[_fiAccount.ID] = true;
                _fieldsWanted[_fiKey.ID] = true;
                _fieldsWanted[_fiIndex.ID] = true;
                _fieldsWanted[_fiDisp_Name.ID] = true;

                // volumes
                _fieldsWanted[_fiVolume.ID] = true;
                _fieldsWanted[_fiVolumeTraded.ID] = true;
                _fieldsWanted[_fiVolumeLeft.ID] = true;
                _fieldsWanted[_fiReserveShowsize.ID] = true;

                // johns
                _fieldsWanted[_fiJohnVol.ID] = true;
                _fieldsWanted[_fiJohnShowSize.ID] = true;
                _fieldsWanted[_fiJohnPrice.ID] = true;

                _fieldsWanted[20001] = true;
                _fieldsWanted[20003] = true;
                _fieldsWanted[20008] = true;
                _fieldsWanted[20052] = true;
                _fieldsWanted[20683] = true;
                _fieldsWanted[1003] = true;
                _fieldsWanted[20404] = true;
                _fieldsWanted[20401] = true;
                _fieldsWanted[_fiPrice.ID] = true;
                _fieldsWanted[8107] = true;
                _fieldsWanted[20682] = true;
                _fieldsWanted[23066] = true;
                _fieldsWanted[23062] = true;
                _fieldsWanted[23059] = true;
                _fieldsWanted[23061] = true;
                _fieldsWanted[20200] = true;
                _fieldsWanted[20691] = true;

                // any other options values, please, thanks
                foreach (FieldId fid in Enum.GetValues(typeof(FieldId)))
                {
                    _fieldsWanted[(int)fid] = true;
                }
            }
            else
                Log.Info("OrderRtd: RtdFields=ALL", s);

            // Text written into any field from NullFidList that a row lacks.
            _nullFidValue = cfg.GetValue("NullFidValue", "???");

            foreach (var tt in cfg.GetValue("NullFidList", "").Split(','))
            {
                int fid;
                if (int.TryParse(tt, out fid))
                    _nullFids.TryAdd(fid, true);
            }
        }

        /// <summary>
        /// Copies the wanted fields from one row and then adds the derived fields; later steps read
        /// fields written by earlier ones.
        /// </summary>
        public DataCacheRecord(string key, IEnumerable<IField> row)
        {
            Key = key;
            // figure out which fids are interest (based on config settings or default)
            InitializeFidsWanted();

            // which of the fields in this row do we want to start building the cache for?
            if (_fieldsWanted.Count == 0)
            {
                foreach (var f in row)
                {
                    _fields[f.FieldInfo.ID] = f;
                }
            }
            else
            {
                foreach (var f in row)
                {
                    if (_fieldsWanted.ContainsKey(f.FieldInfo.ID))
                        _fields[f.FieldInfo.ID] = f;
                }
            }

            var stat = Val(_fields, 20683);
            // A record with no status value counts as live as well as PENDING, LIVE and COMPLETED.
            var live = string.IsNullOrEmpty(stat) || stat == "PENDING" || stat == "LIVE" || stat == "COMPLETED";
            Live = live;

            // a little trick to get around sort limitation
            // any other sort field must have unique values, and for that we need... unique values
            var idx = Interlocked.Increment(ref _updateIndex);
            UpdateIndex = idx;
            _fields[_fiIndex.ID] = new Field(_fiIndex, FieldType.StringScalar, String.Format("{0:000000000000000000000000}", idx));

            // specialize note does not seem to be coming from RT, so let's synthesize it
            // an internal Live flag also
            _fields[_fiLive.ID] = new Field(_fiLive, FieldType.IntScalar, (live ? 1 : 0));
            _fields[_fiKey.ID] = new Field(_fiKey, FieldType.StringScalar, Key);
            // A value that came from the row is kept; the joined value is built only when it is
            // absent.
            if (!_fields.ContainsKey(_fiAccount.ID))
            {
                // specialize has comma delimited string. odd, since fids are commas so custom field should work
                // at least as well once its in cache. simpler version is for users to say we need
                // to add specialize field if that's how they want to go
                var specialize =
                    string.Join(",",
                                  Val(_fields, 20001),
                                  Val(_fields, 20003),
                                  Val(_fields, 20008),
                                  Val(_fields, 20052)
                              );
                _fields[_fiAccount.ID] = new Field(_fiAccount, FieldType.StringScalar, specialize);
            }

            // calculate volume left in case we need it
            var vol = GetIntValue(_fiVolume.ID);
            var volTraded = GetIntValue(_fiVolumeTraded.ID);
            var volLeft = vol - volTraded;

            // Volume left can be negative when traded exceeds volume; it is stored as is.
            if (vol > 0 || volTraded > 0)
                _fields[_fiVolumeLeft.ID] = new Field(_fiVolumeLeft, FieldType.IntScalar, volLeft);

            // calculate johns if we needed it
            // NB: there is no fid for johnVol, so we make it up
            if (vol > 0)
            {
                IField v;
                // Uses the reserve show size when it is an integer, otherwise the full volume.
                if (_fields.TryGetValue(_fiReserveShowsize.ID, out v) && v.Type == FieldType.IntScalar)
                    _fields[_fiJohnVol.ID] = new Field(_fiJohnVol, FieldType.IntScalar, v.IntValue);
                else
                    _fields[_fiJohnVol.ID] = new Field(_fiJohnVol, FieldType.IntScalar, vol);
            }

            // NB: actual john's algo depends on SPOT_OFFER flag in, so we derive our own number
            if (vol > 0)
            {
                IField f1;
                var reserveShowsize = 0;
                if (_fields.TryGetValue(_fiReserveShowsize.ID, out f1) && f1.Type == FieldType.IntScalar)
                    reserveShowsize = f1.IntValue;
                // Shows the smaller of volume left and reserve show size, with 0 meaning no
                // reserve, e.g. volume 1000, traded 700, reserve 500 gives 300.
                if (reserveShowsize == 0 || volLeft < reserveShowsize)
                    _fields[_fiJohnShowSize.ID] = new Field(_fiJohnShowSize, FieldType.IntScalar, volLeft);
                else
                    _fields[_fiJohnShowSize.ID] = new Field(_fiJohnShowSize, FieldType.IntScalar, reserveShowsize);
            }

            // If we have a float value of 0.0 for our price field, RTD doesn't seem to emit that field at all.
            // Double.NaN isn't an option because if Excel doesn't think the topic is changing, it doesn't call Refresh
            // try to get a price, and if not, use smallest price possible (0)
            {
                var jprice = new Price(0, Basecode.Cents);
                IField f;
                if (_fields.TryGetValue(_fiPrice.ID, out f) && f.Type == FieldType.PriceScalar)
                {
                    jprice = f.PriceValue;
                }
                // Always written, so this field is present even when the price is missing or not
                // of price type.
                _fields[_fiJohnPrice.ID] = new Field(_fiJohnPrice, FieldType.PriceScalar, jprice);
            }

            // derive a numeric version of user message for sorting
            {
                IField f;
                if (_fields.TryGetValue(_fiUserMessage.ID, out f) && f.Type == FieldType.StringScalar)
                {
                    int val;
                    // Non-numeric messages sort as 0.
                    if (!int.TryParse(f.StringValue, out val))
                        val = 0;

                    _fields[_fiUserMessageAsInt.ID] = new Field(_fiUserMessageAsInt,
                                                                FieldType.IntScalar,
                                                                val);

                }
            }

            // fill in any fields (null)
            foreach (var fid in _nullFids.Keys)
            {
                if (!_fields.ContainsKey(fid))
                {
                    var fld = new Field(FieldInformation.GetFieldInformation(fid, true), FieldType.StringScalar, _nullFidValue);
                    _fields[fid] = fld;
                }
            }

            if (Log.TraceEnabled)
            {
                var l = new List<int>(_fields.Keys);
                l.Sort();
                var s = l.Select(id => string.Format("{0}={1}({2})", id, _fields[id], _fields[id].Type));
                Log.Trace("[DataCache] {0}", string.Join("", s));
            }

        }

        private int GetIntValue(int fieldId)
        {
            IField v;
            if (!_fields.TryGetValue(fieldId, out v))
                return 0;
            if (v.Type == FieldType.IntScalar)
                return v.IntValue;
            if (v.Type == FieldType.DoubleScalar)
                return (int)v.DoubleValue;
            // This shouldn't happen
            Log.Warn("UNEXPECTED TYPE {0} FOR FIELD {1}", v.Type, fieldId);
            return 0;
        }

        /// <summary>
        /// Uses the raw ToString form, not the formatted form returned by GetVal.
        /// </summary>
        private static string Val(Dictionary<int, IField> fields, int id, string def = "")
        {
            IField v;
            if (fields.TryGetValue(id, out v))
            {
                return v.ToString();
            }
            return def;
        }

        /// <summary>
        /// One field's value in the raw ToString form ("" when absent), or with fid -1 every field
        /// as "fid=value|fid=value".
        /// </summary>
        public string FieldData(int fid)
        {
            if (fid == -1)
                return string.Join("|", _fields.Select(f => f.Key + "=" + f.Value));
            return Val(_fields, fid);
        }

        public string GetVal(FieldInformation id)
        {
            IField val;
            _fields.TryGetValue(id.ID, out val);
            if (val != null)
                return DataCache.FormatVal(val);
            return DataCache.GetDefaultValue(id.ID);
        }

        /// <summary>
        /// Pads numbers so that ordinal string order matches numeric order for non-negative values;
        /// a negative value's minus sign breaks this.
        /// </summary>
        private string GetSortableVal(FieldInformation id)
        {
            IField val;
            _fields.TryGetValue(id.ID, out val);
            if (val == null) 
                return "";
            switch (val.Type)
            {
                case FieldType.IntScalar:
                    return String.Format("{0:000000000000}", val.IntValue);
                case FieldType.DoubleScalar:
                    return String.Format("{0:000000000000.000000000000}", val.DoubleValue);
                case FieldType.PriceScalar:
                    return String.Format("{0:000000000000.000000000000}", val.PriceValue.DecimalValue);
            }
            return val.ToString();
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// used to sort a list of records
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static int Compare(DataCacheRecord x, DataCacheRecord y, Topic t)
        {
            // Fields are compared in order; the first one that differs decides the result.
            foreach (var fs in t.SortFields)
            {
                var xs = x.GetSortableVal(fs.Field);
                var ys = y.GetSortableVal(fs.Field);
                var v = string.Compare(xs, ys, StringComparison.InvariantCulture);
                if (fs.Reverse)
                    v = -v;
                if (v != 0)
                    return v;
            }
            // always sort a unique key to the end in case there are other sort fields
            // with duplicate values
            return string.Compare(x.Key, y.Key, StringComparison.InvariantCulture);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// used to filter a list of records
        /// </summary>
        /// <param name="x"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool Filter(DataCacheRecord x, Topic t)
        {
            // All filter fields must match; a topic with no filter fields accepts every record.
            foreach (var fs in t.FilterFields)
            {
                var xs = x.GetVal(fs.Field);
                // in some cases (double firm) bloomberg concatenates to fields!name


                var f = xs.Split('!');
                // Only an exact two-part split is reduced; a value with more "!" separators is
                // compared whole.
                if (f.Length == 2)
                    // be sure to use last element if it was a double set
                    xs = f[1];

                if (xs != null)
                {
                    if (fs.Wildcard)
                    {
                        // A wildcard matches by prefix, with the culture-sensitive StartsWith
                        // overload.
                        if (xs.StartsWith(fs.Value))
                            continue;
                        return false;
                    }
                    if (!xs.Equals(fs.Value))
                        return false;
                }
            }
            return true;
        }

        public string DISP_NAME
        {
            get { return GetVal(_fiDisp_Name); }
        }
    }
}
