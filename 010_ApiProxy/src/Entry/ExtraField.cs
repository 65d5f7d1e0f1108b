/*
 * Turns a caller's extra-field text of the form fid=value;fid/type=value into Field objects that
 * EntryBook's Submit and Change apply to order builders. ParseExtraFields splits the text on
 * semicolons and builds one ExtraField per non-empty part. The constructor splits each part on
 * '=', GetFid works out the field id and type, and GetVal converts the value text to that type.
 */
using System;
using System.Collections.Generic;
using MitaTia.Api.Data;

namespace ApiProxy.Entry
{
    [        System.Runtime.InteropServices.ComVisible(false)]
    public class ExtraField
    {
        public Field Field { get; private set; }

        /// <summary>
        /// Null gives an empty list and empty parts are skipped, e.g. "1003=ABC;;" yields one
        /// field; the first malformed part throws, and no list is returned.
        /// </summary>
        public static List<Field> ParseExtraFields(string extra)
        {
            var fields = new List<Field>();
            if (extra != null)
            {
                string[] parts = extra.Split(';');
                foreach (string part in parts)
                {
                    if (!string.IsNullOrEmpty(part))
                    {
                        var fld = new ExtraField(part);
                        fields.Add(fld.Field);
                    }
                }
            }
            return fields;
        }

        public ExtraField(string fieldText)
        {
            string[] eqParts = fieldText.Split('=');
            // Exactly one '=' is allowed, so a value that itself contains '=' is rejected.
            if (eqParts.Length != 2)
            {
                throw new Exception("Error: extra fields should have format 'fid1=value1;fid2=value2;...'");
            }
            FieldType type;
            int fid;
            GetFid(eqParts[0], out fid, out type);
            object val = GetVal(fid, eqParts[1], type);
            this.Field = new Field(FieldInformation.GetFieldInformation(fid, true), type, val);
        }

        private static object GetVal(int fid, string txt, FieldType type)
        {
            switch (type)
            {
                case FieldType.StringScalar:
                    return txt;
                case FieldType.IntScalar:
                    int n;
                    // Int and double parsing use the current culture's number format.
                    if (!int.TryParse(txt, out n))
                    {
                        throw new Exception("Error: field " + fid + " of type int cannot be parsed");
                    }
                    return n;
                case FieldType.DoubleScalar:
                    double d;
                    if (!double.TryParse(txt, out d))
                    {
                        throw new Exception("Error: field " + fid + " of type double cannot be parsed");
                    }
                    return d;
                case FieldType.PriceScalar:
                    int bc;
                    double price;
                    // Price text is value@basecode, e.g. "101.5@3" gives Price(101.5,
                    // Basecode(3)); anything else, including a missing or extra '@', throws.
                    string[] parts = txt.Split('@');
                    if (parts.Length != 2 || !double.TryParse(parts[0], out price) || !int.TryParse(parts[1], out bc))
                    {
                        throw new Exception("Error: field " + fid + " of type price cannot be parsed");
                    }
                    return new Price(price, new Basecode((UInt16)bc));
                default:
                    throw new Exception("Internal error -- not implemented");
            }
        }

        private static void GetFid(string txt, out int fid, out FieldType type)
        {
            string[] parts = txt.Split('/');
            // Id text is a number with an optional /type suffix; a third part such as 1003/int/x,
            // or a non-numeric id, throws.
            if (parts.Length < 1 || parts.Length > 2 || !int.TryParse(parts[0], out fid))
            {
                throw new Exception ("Error: extra field ID should look like 1003 or 1003/String");
            }
            // Without a suffix the type comes from the field's registered information, and an id
            // with no registered information throws.
            if (parts.Length == 1)
            {
                var fi = FieldInformation.GetFieldInformation(fid);
                if (fi == null)
                {
                    throw new Exception ("Error: unable to look up field type for " + fid);
                }
                type = fi.Type;
                return;
            }

            // Only the first three letters count, so "string" and "strx" both mean StringScalar. A type
            // of fewer than three characters makes Substring throw ArgumentOutOfRangeException
            // rather than the message below.
            switch (parts[1].ToLower().Substring(0, 3))
            {
                case "str": type = FieldType.StringScalar; break;
                case "int": type = FieldType.IntScalar; break;
                // Long and short spellings share a case, e.g. "double" and "dbl" both give
                // DoubleScalar.
                case "dou": case "dbl": type = FieldType.DoubleScalar; break;
                case "pri": case "prc": type = FieldType.PriceScalar; break;
                default: throw new Exception ("Error: unknown field type " + (parts[1]) + " for field " + fid);
            }
        }
    }
}
