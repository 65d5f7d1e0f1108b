/*
 * Small extension helpers that turn null or blank strings, DataColumns, XmlAttributes, objects and
 * database nulls into plain boolean or string results. Each helper stands alone; the object
 * overload of NullToBlankString is the one BaseCodeHelper uses when parsing coded numbers.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Xml;

namespace MitaTia.Api.Data.Raw
{
    #pragma warning disable 1591

    static class Extensions
    {
        // Modifies how you might check for Empty or Nullness.
        #region For Strings

        internal static bool IsBlank(this string str)
        {
            // Trim makes whitespace-only strings count as blank, as well as null ones.
            if ((str == null) || str.Trim().Equals(""))
            {
                return true;
            }
            return false;
        }

        internal static bool IsBlank(this DataColumn dc)
        {
            if ((dc == null) || dc.ToString().Trim().Equals(""))
            {
                return true;
            }
            return false;
        }

        internal static String Coalesce(this string line, string substitute)
        {
            return line ?? substitute;
        }

        internal static bool SafelyEquals(this string line, string to)
        {
            return (line != null && line.Equals(to));
        }

        internal static string NullToBlank(this string str)
        {
            // Non-null input comes back trimmed.
            if (str == null)
                return "";
            return str.Trim();
        }
        #endregion


        //For SqlDataReader
        #region For SqlDataReader

        internal static bool HasValueAt(this SqlDataReader dr, int position)
        {
            // Only DBNull counts as no value; GetValue throws for a position outside the row.
            if (dr.GetValue(position) == DBNull.Value)
            {
                return false;
            }
            return true;
        }
        #endregion

        //For Xml Attributes
        #region For Xml Attributes

        internal static bool IsValid(this XmlAttribute attr)
        {
            // Unlike the object overload, nothing is trimmed here, so a whitespace-only value is
            // valid.
            if ((attr == null) || attr.Value.Equals(""))
            {
                return false;
            }
            return true;
        }

        internal static string NullToBlankString(this XmlAttribute attr)
        {
            if (attr != null)
            {
                return System.Convert.ToString(attr.Value);
            }
            return "";
        }
        #endregion

        //For Object arguments!
        #region For object Arguments
        internal static string NullToBlankString(this object dc)
        {
            if (dc != null)
            {
                return System.Convert.ToString(dc);
            }
            return "";
        }

        internal static bool IsValid(this object obj)
        {
            if ((obj == null) || obj.ToString().Trim().Equals(""))
            {
                return false;
            }
            return true;
        }
        #endregion

        internal static string UValue(
        this XmlAttribute attr)
        {
            // Throws on a null attribute; ToUpper uses the current culture.
            return attr.Value.ToUpper();
        }


    }    

    #pragma warning disable 1591
}
