using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using Microsoft.Office.Interop.Excel;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using ApiProxy.Entry;

namespace ApiProxy.Rtd
{
    #region FieldId
    public enum FieldId //names to numeric ids used over RTD interface
    {
        /// <summary>
        /// Values of the state reported over RTD, as listed in the comment.
        /// </summary>
        OrderState = 1, // 0=starting up, 1=getting requests for orders to submit, 2=getting requests to change orders, 3=getting requests to cancel, 4 = awaiting data to initialize order store, 5=ready, 9=not live, -1=shutting down
        OrderReadyState = 2, // 0 or 1 based on whether or ready to send orders
        Live = 9, //0 unless the "OrderState" is "live"
        Account = 10, //BBCD of account to debug against
        Key = 11, //index value from original request
        Index = 12, //zero-based index value for elements from a {comma-delimited} list of string or numeric data values
        VolumeLeft = 13, //remaining volume for the order
        JohnVol = 14, //volume for the order as last requested by the user
        JohnShowSize = 15, //(visible) showsize for the order as last requested by the user
        JohnPrice = 16, //price order as last requested by the user
        PosSymbol = 1003,
        PosPos = 20797,
        PosAvgPrc = 8107,
        PosPosLong = 23140,
        PosAvgPrcLong = 23144,
        PosPosShort = 23141,
        PosAvgPrcShort = 23145,
        UserMessageAsInt = 17, //see rtapi/outcodes.h
        PosUpdTime = 5
    }
    #endregion

    #region Topic

    /// <summary>
    /// Class to subscribe to instrument topics
    /// </summary>
    [        System.Runtime.InteropServices.ComVisible(false)]
    public class Topic
    {
        #region Constructors

        /// <summary>
        /// Create a new topic
        /// Parameters are delimted by Excel Array Separator (,)
        /// </summary>
        /// <param name="strings"></param>
        public Topic(Array strings)
        {
            try
            {
                // Element 0 is the topic type; a non-number gives 0, which is Unknown, and any
                // other integer is cast without a range check.
                TopicType = (TopicTypeT)GetInt(strings, 0);
            }
            catch
            {
                TopicType = TopicTypeT.Unknown;
            }
            var sb = new StringBuilder();
            // Throws InvalidCastException if any element is not a string.
            foreach (string o in strings)
            {
                sb.AppendFormat("[{0}]", o);
            }
            // Equality and hashing depend only on this concatenation of every parameter, so topics
            // with identical strings are equal whatever their Id.
            Key = sb.ToString();
            NewTopicInit(strings);
        }
        #endregion

        #region NewTopicInit

        public readonly List<SortSpec> SortFields = new List<SortSpec>();
        public readonly List<FilterSpec> FilterFields = new List<FilterSpec>();
         private FieldInformation _DistinctField;
        public class SortSpec
        {
            public FieldInformation Field { get; set; }
            public bool Reverse { get; set; }
        }
        public class FilterSpec
        {
            public FieldInformation Field { get; set; }
            public string Value { get; set; }
            public bool Wildcard { get; set; }
        }

        private long _numUpdates;

        private void NewTopicInit(Array strings)
        {
            // Element layout: 1 fields, 2 row range, 3 sort, 4 filter; a missing element reads as
            // an empty string.
            Fields = GetIntArray(strings, 1);
            FieldInfo = Fields.Select(x => FieldInformation.GetFieldInformation(x, true)).ToArray();
            var indexes = GetString(strings, 2).Length == 0 ? new int[0] : GetIntArray(strings, 2);
            if (indexes.Length == 0)
            {
                Index = 0;
                IndexTo = 0;
            }
            else if (indexes.Length == 2)
            {
                // A range is entered 1-based and stored 0-based: "3-7" gives Index 2 and IndexTo
                // 6. An empty range gives 0 and 0, the same as "1".
                Index = indexes[0] - 1;
                IndexTo = indexes[1] - 1;
            }
            else
            {
                // Three or more numbers keep only the first. An empty range string is caught
                // before parsing and takes the zero-length branch.
                Index = IndexTo = indexes[0] - 1;
            }
            var sortFlds = GetString(strings, 3);
            ParseSortFields(sortFlds);

            var filter = GetString(strings, 4);
            ParseFilter(filter);

            Description = String.Format("[fields: {0}] [index: {1}] [sort: {2}] [filter: {3}]", GetString(strings, 1), GetString(strings, 2), sortFlds, filter);
            SetTags();
        }
        #endregion
        #region Tags
        /// <summary>
        /// Esoteric identifier for a publication that matches the subscription.
        /// Used for grouping a subscription by a  pre-identified publications.
        /// </summary>
        public string SortTag { get; private set; }

        /// <summary>
        /// Esoteric identifier for a publication that matches the subscription.
        /// Used for grouping a subscription to a previously identified publisher.
        /// </summary>
        public string FilterTag { get; private set; }

        public string FilterSortTag
        {
            get { return FilterTag + "::" + SortTag; }
        }

        private void SetTags()
        {
            // A sort tag lists fields in request order with "!" for reverse, e.g. "!1003,8107";
            // the order matters because it is the sort priority.
            SortTag = string.Join(",", SortFields.Select(x => string.Format("{0}{1}", x.Reverse ? "!" : "", x.Field.ID)));
            var sbParts = FilterFields.Select(x => string.Format("{0}={1}{2}", x.Field.ID, x.Value, x.Wildcard ? "*" : "")).ToList();
            // Filter parts are sorted so the same filters in any order produce the same tag.
            sbParts.Sort();
            FilterTag = string.Join(";", sbParts);
        }
        #endregion
        #region Parameter Parsing
        private void ParseSortFields(string flds)
        {
            // An empty sort string still adds one entry, for field 0, as does any non-numeric id.
            foreach (var fld in flds.Split(','))
            {
                var el = new SortSpec();
                string sFid = fld;
                if (fld.StartsWith("!"))
                {
                    el.Reverse = true;
                    sFid = fld.Substring(1);
                }
                int i;
                if (!Int32.TryParse(sFid, out i)) i = 0;
                el.Field = FieldInformation.GetFieldInformation(i, true);

                SortFields.Add(el);
            }
        }

        private void ParseFilter(string flds)
        {
            string[] distinct = null;
            // Text after '#' names the distinct field; only its first comma-separated number is
            // used, and an unparsable one leaves the field null.
            var parts = flds.Split('#'); //check if the distinct row type (extra) parameter is non-empty
            if (parts.Length > 1)
            {
                distinct = parts[1].Split(',');
            }

            foreach (var fld in parts[0].Split(';'))
            {
                var kvp = fld.Split('=');

                // Segments without exactly one '=' or with a non-numeric id are dropped silently.
                if (kvp.Length == 2)
                {
                    int i;
                    if (int.TryParse(kvp[0], out i))
                    {
                        var el = new FilterSpec { Field = FieldInformation.GetFieldInformation(i, true) };
                        var v = kvp[1];
                        if (v.EndsWith("*"))
                        {
                            el.Wildcard = true;
                            // All trailing '*' characters are removed; only the flag remembers the
                            // wildcard.
                            v = v.TrimEnd('*');
                        }
                        el.Value = v;
                        this.FilterFields.Add(el);
                    }
                }
            }
            
            int j;
            if (distinct != null)
            {
                if (Int32.TryParse(distinct[0], out j))
                    _DistinctField = FieldInformation.GetFieldInformation(j, true);
            }
        }
        #endregion

        public FieldInformation DistinctField
        {
            get { return _DistinctField; }
        }

        #region DataFlow tracing

        /// <summary>
        /// Counting the number of updates this topic has seen can help us debug
        /// how the coalescing of updates is working (possibly impacting the perceived
        /// performance of the .NET provider layer.)
        /// </summary>
        public long NumUpdates
        {
            get { return _numUpdates; }
        }

        /// <summary>
        /// Called on every process data thread emission for this topic;
        /// *only* called prior to value coalescing.
        /// </summary>
        public void NoteUpdate()
        {
            Interlocked.Increment(ref _numUpdates);
        }

        #endregion


        public override string ToString()
        {
            var rt = new StringBuilder();
            rt.AppendFormat("[Id: {0}] [Type: {1}] {2}", Id, TopicType, Description);
            return rt.ToString();
        }

        #region Parameter Parsing

        private int[] GetIntArray(Array strings, int idx)
        {
            var s = GetString(strings, idx);
            // Splits on both ',' and '-', so "1,5" and "1-5" parse the same and bad numbers become
            // 0.
            var parts = s.Split(',', '-');
            if (parts.Length == 0)
            {
                return new int[1];
            }

            return (from tt in parts
                    select Int32.TryParse(tt, out int x) ? x : 0).ToArray();
        }

        private int GetInt(Array strings, int idx)
        {
            var s = GetString(strings, idx);
            return Int32.TryParse(s, out int d) ? d : default;
        }

        private string GetString(Array strings, int idx)
        {
            if (idx < 0 || idx >= strings.Length) return "";
            var x = strings.GetValue(idx);
            // A null element throws NullReferenceException here.
            return x.ToString();
        }
        #endregion


        #region IEquitable

        private string Key { get; set; }


       private bool Equals(Topic other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.Key, Key);
            
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so a subclass never equals a Topic.
            if (obj.GetType() != typeof(Topic)) return false;
            return Equals((Topic)obj);
        }

        public override int GetHashCode()
        {
            return Key == null ? 0 : Key.GetHashCode();
        }
        #endregion
        #region Enum TopicTypeT

        public enum TopicTypeT
        {
            Unknown = 0,
            Ord2 = 20,
            Pos2 = 21,
            Dep2 = 22
        }
        #endregion

        #region Properties
        /// <summary>
        /// Servers can use topology fields like TopicId to allow for new instances
        /// of the same subscription to update correctly.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Datastore specific topic type
        /// </summary>
        public TopicTypeT TopicType { get; private set; }

        /// <summary>
        /// array of field ids
        /// </summary>
        public int[] Fields { get; private set; }

        /// <summary>
        /// open fidelity field inofmration
        /// </summary>
        public FieldInformation[] FieldInfo { get; private set; }

        public int Index { get; private set; }

        public int IndexTo { get; private set; }

        private string Description { get; set; }

        #endregion
    }
    #endregion
}
