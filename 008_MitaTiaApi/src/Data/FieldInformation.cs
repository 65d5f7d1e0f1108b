using System;
using System.IO;
using System.Collections.Concurrent;
using System.Threading;
using System.Net;
using System.Runtime.Serialization.Json;
using MitaTia.Api.Application;

namespace MitaTia.Api.Data
{
    /// <summary>
    /// A global registry of field definitions keyed by both ID and name, filled from the embedded
    /// definition table and extendable at run time.
    /// </summary>
    public class FieldInformation
    {
        #region Private Data

        private static ConcurrentDictionary<int, FieldInformation> _pFieldIDMap;
		private static ConcurrentDictionary<string, FieldInformation> _pFieldNameMap;

        private static int s_nNextCustomField;

        private string m_pstnFieldName;
        private string m_pstnFieldDescription;
        private int m_nFieldID;
        private FieldType m_type = FieldType.EmptyScalar;
        private bool m_bShort;
        private bool m_bLong;
        #endregion

        #region Static methods

        static FieldInformation()
        {
            _pFieldNameMap = new ConcurrentDictionary<string, FieldInformation>();
            _pFieldIDMap = new ConcurrentDictionary<int, FieldInformation>();
            // custom field IDs must be larger than the largest MIMEDOR Field ID
            s_nNextCustomField = 65536;
            // Runs once at type load; if the embedded table is bad, lines are skipped rather than
            // failing the type.
            ParseFiddefFileData(Properties.Resources.FidDef);
        }

        private static void ParseFiddefFileData(string fidDef)
        {
            // Splitting on both CR and LF leaves empty lines for CRLF text; these have fewer than
            // 4 tokens and are skipped.
            var lines = fidDef.Split(new [] {'\r', '\n'});
            foreach (var ln in lines)
            {
                // Format of input file is
                // {FieldName},{FieldID},{FieldType},{Description}
                // Ex: CHANGE,3,PRICE,$(CHANGE) change from prior close
                var tokens = ln.Trim().Split(new[]{','});
                // Descriptions containing commas are cut at the first one, since only tokens[3] is
                // kept.
                if (tokens.Length >= 4)
                {
                    var fldName = tokens[0]?.Trim();

                    int fldId;
                    if (!int.TryParse(tokens[1], out fldId))
                    {
                        // Invalid field id, skip this entry
                        continue;
                    }

                    var fldTypTxt = tokens[2];
                    var fldDesc = tokens[3];
                    
                    FieldType fldTyp;
                    bool isShort;
                    bool isLong;
                    if (!TryParseType(fldTypTxt, out fldTyp, out isShort, out isLong))
                    {
                        // Invalid data type, skip this entry.
                        continue;
                    }

                    AddFieldEntry(fldName, fldDesc, fldId, fldTyp, isShort, isLong);
                }
            }
        }

        private static FieldInformation AddFieldEntry(string name, string desc, int id, FieldType type, bool isShort, bool isLong)
        {
            FieldInformation entry = new FieldInformation
            {
                m_pstnFieldName = name,
                m_pstnFieldDescription = desc,
                m_nFieldID = id,
                m_type = type,
                m_bShort = isShort,
                m_bLong = isLong
            };

            // TryAdd keeps the first entry, so a later file or URL load cannot replace a name or
            // ID already registered.
            _pFieldNameMap.TryAdd(entry.Name, entry);
            _pFieldIDMap.TryAdd(entry.ID, entry);
            return entry;
        }

        private static bool TryParseType(string typText, out FieldType type, out bool isShort, out bool isLong)
        {
            isShort = false;
            isLong = false;

            switch (typText)
            {
                // In this table SHORT and INT both mean 16-bit, while LONG means 32-bit; only
                // INT64 gives 64-bit.
                case "SHORT":
                case "INT":
                    type = FieldType.IntScalar;
                    isShort = true;
                    return true;
                    
                case "LONG":
                    type = FieldType.IntScalar;
                    return true;
                    
                case "INT64":
                    type = FieldType.LongScalar;
                    isLong = true;
                    return true;

                case "PRICE":
                case "LPACK":
                case "DPACK":
                    type = FieldType.PriceScalar;
                    return true;

                case "DATE":
                    type = FieldType.DateScalar;
                    return true;

                case "TIME":
                    type = FieldType.TimeScalar;
                    return true;

                case "DOUBLE":
                    type = FieldType.DoubleScalar;
                    return true;

                case "STRING":
                    type = FieldType.StringScalar;
                    return true;

                case "ERROR":
                    type = FieldType.ErrorScalar;
                    return true;

                case "EMPTY":
                    type = FieldType.EmptyScalar;
                    return true;

                case "SHORT_VECTOR":
                case "VECTOR_SHORT":
                case "INT_VECTOR":
                case "VECTOR_INT":
                    type = FieldType.IntVec;
                    isShort = true;
                    return true;

                case "LONG_VECTOR":
                case "VECTOR_LONG":
                    type = FieldType.IntVec;
                    return true;

                case "INT64_VECTOR":
                case "VECTOR_INT64":
                    type = FieldType.LongVec;
                    isLong = true;
                    return true;

                case "PRICE_VECTOR":
                case "VECTOR_PRICE":
                case "LPACK_VECTOR":
                case "VECTOR_LPACK":
                    type = FieldType.PriceVec;
                    return true;

                case "DATE_VECTOR":
                case "VECTOR_DATE":
                    type = FieldType.DateVec;
                    return true;

                case "TIME_VECTOR":
                case "VECTOR_TIME":
                    type = FieldType.TimeVec;
                    return true;

                case "DOUBLE_VECTOR":
                case "VECTOR_DOUBLE":
                    type = FieldType.DoubleVec;
                    return true;

                case "STRING_VECTOR":
                case "VECTOR_STRING":
                    type = FieldType.StringVec;
                    return true;

                case "BLOB":
                    type = FieldType.BlobScalar;
                    return true;
            }

            type = FieldType.EmptyScalar;
            return false;
        }

        internal static void ClearFieldInformation()
        {
            _pFieldIDMap.Clear();
            _pFieldNameMap.Clear();
        }

        /// <summary>
        /// Get field information object from name.
        /// Will return a temporary information object if none is found.
        /// </summary>
        /// <param name="fieldName">The name of the field for which to get the information.</param>
        /// <returns>The field information object on success, null on failure.</returns>
        public static FieldInformation GetFieldInformation(string fieldName)
        {
            return GetFieldInformation(fieldName, true);
        }

        // Get field information object from name.
        // <param name="createTempField">
        // When true, this function will return a temporary information object if none is found.
        // When false, this function will return a null value if information does not exist yet.
        // </param>
        // <returns>
        // The field information object on success, null on failure.
        // </returns>
       public static FieldInformation GetFieldInformation(string fieldName, bool createTempField)
        {
			FieldInformation fInfo;
			if (_pFieldNameMap.TryGetValue(fieldName, out fInfo))
			{
				return fInfo;
			}
			if (createTempField)
			{
			    // Temporary fields start at 65536 so they never clash with table IDs. The
			    // increment is atomic, so each new temporary field gets its own ID.
			    fInfo = AddFieldEntry(fieldName, "", Interlocked.Increment(ref s_nNextCustomField) - 1, FieldType.EmptyScalar, false, false);
				return fInfo;
			}
			return null;
        }

        /// <summary>
        /// Get field information object from id.
        /// Returns null if none is found.
        /// </summary>
        /// <param name="fieldID">The field Id for which to get the object.</param>
        /// <returns>The field information object on success, null on failure.</returns>
        public static FieldInformation GetFieldInformation(int fieldID)
        {
            return GetFieldInformation(fieldID, false);
        }

        // Get field information object from id.
        // <param name="fieldID">The field id for which to get the information.</param>
        // <param name="createUnlistedField">
        // When true, this function will return an unlisted information object if none is found.
        // When false, this function will return a null value if information does not exist yet.
        // </param>
        // <returns>
        // The field information object on success, null on failure.
        // </returns>
        public static FieldInformation GetFieldInformation(int fieldID, bool createUnlistedField)
        {
            FieldInformation fInfo;
			if (_pFieldIDMap.TryGetValue(fieldID, out fInfo))
			{
				return fInfo;
			}
			if (createUnlistedField)
			{
			    // An unknown ID gets the name UF plus the ID, for example UF1234, and is typed as
			    // a string.
			    fInfo = AddFieldEntry(string.Format("UF{0}", fieldID), "UnlistedField", fieldID, FieldType.StringScalar, false, false);
				return fInfo;
			}
			return null;
        }

        #endregion

        #region Constructors

        private FieldInformation()
		{			
		}

		#endregion

		#region Properties

		public int ID
        {
            get { return m_nFieldID; }
        }

        public string Name
        {
            get	{ return m_pstnFieldName; }
        }

        public string Description
        {
            get	{ return m_pstnFieldDescription; }
        }

		public FieldType Type
		{
			get	{ return m_type; }
		}

		#endregion

        #region Public Methods

		/// <summary>
		/// The hash depends only on the ID; Equals is not overridden, so equality stays by
		/// reference.
		/// </summary>
		public override int GetHashCode()
		{
			int val = m_nFieldID;
			return val.GetHashCode();
		}

        public override string ToString()
        {
            return string.Format("{0} - {1} - {2} - {3}", m_nFieldID, m_pstnFieldName, m_pstnFieldDescription, m_type);
        }

        #endregion

        /// <summary>
        /// Changes the shared entry for every user of this field. The long flag is left unchanged.
        /// </summary>
        public void ForceType(FieldType t, bool bShort)
        {
            m_type = t;
            m_bShort = bShort;
        }

        internal bool ShortInt
        {
            get { return m_bShort; }
        }

        internal bool LongInt
        {
            get { return m_bLong; }
        }

        public static void LoadLatestFieldInformationFromUrl(string url)
        {
            try
            {
                var client = new WebClient();
                var memStream = new MemoryStream(client.DownloadData(url));
                // The response is expected to be a JSON string whose content is the same
                // comma-separated table.
                var deserializer = new DataContractJsonSerializer(typeof(string));
                var fidDef = deserializer.ReadObject(memStream).ToString();
                // New lines only add entries; existing names and IDs are kept as they are.
                ParseFiddefFileData(fidDef);
                MessageAppEx.LogSev(Severity.Info, "Loaded updated field information from {0}.", url);
            }
            catch (Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "Unable to load updated field information from {0}: {1}", url, ex.Message);
            }
        }

        public static void LoadLatestFieldInformationFromFile(string file)
        {
            try
            {
                var fidDef = File.ReadAllText(file);
                ParseFiddefFileData(fidDef);
                MessageAppEx.LogSev(Severity.Info, "Loaded updated field information from {0}.", file);
            }
            catch (Exception ex)
            {
                MessageAppEx.LogSev(Severity.Warning, "Unable to load updated field information from {0}: {1}", file, ex.Message);
            }
        }
    }
}
