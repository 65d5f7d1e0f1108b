/*
 * Holds one order, built either from explicit values or by parsing a '|'-separated list of
 * "fieldId=value" pairs. Known ids fill the properties, and every other positive id is kept in an
 * extra-field table. The Account string combines the user, department, destination and
 * counterparty parts. Static helpers build the "symbol:side" book key and test status and type.
 */
using System;
using System.Collections.Generic;

namespace CalmeVo.Cache
{
  class Order
  {
    public string OrderId { get; private set; }
    public string Symbol { get; private set; }
    public string Tag { get; private set; }
    public string Status { get; private set; }
    public int VolumeTraded { get; private set; }
    public double AvgPrice { get; private set; }
    public DateTime UpdateTime { get; private set; }
    public int Volume { get; private set; }
    public double Price { get; private set; }
    public string BuyOrSell { get; private set; }
    public string Type { get; private set; }
    public string Account { get; private set; }

    #region Extra data
    /// <summary>
    /// Extra returns "" for a field that was never set, and SetExtra overwrites any earlier value.
    /// </summary>
    readonly Dictionary<int, string> _extra = new Dictionary<int, string>();
    public string Extra(int field)
    {
      string ret;
      if (_extra.TryGetValue(field, out ret))
        return ret;
      return "";
    }
    public void SetExtra(int field, string val)
    {
      _extra[field] = val;
    }
    #endregion


    #region CTOR
    public Order(string symbol, string tag, string status, int volumeTraded, double avgPrice, string orderId, int volume, double price, string side, string type, string account)
    {
      Symbol = symbol;
      Tag = tag;
      Status = status;
      VolumeTraded = volumeTraded;
      UpdateTime = DateTime.Now;
      AvgPrice = avgPrice;
      OrderId = orderId;
      Volume = volume;
      Price = price;
      BuyOrSell = side;
      Type = type;
      Account = account;
    }
    /// <summary>
    /// Input such as "1003=IBM|20677=BUY" is parsed pair by pair, and empty segments are skipped.
    /// An exception inside a pair, such as a missing '=' or a non-numeric id, skips only that pair.
    /// Properties with no matching pair keep their defaults: null for strings and 0 for numbers.
    /// </summary>
    public Order(String KeyValueString)  // Ord string
    {
      try
      {
        UpdateTime = DateTime.Now;
        String[] datum = KeyValueString.Split('|');

        string acctUser = "";
        string acctDept = "";
        string acctDest = "";
        string acctCpty = "";

        foreach (String s in datum)
        {
          if (s.Length > 0)
          {
            try
            {
              String[] st = s.Split('=');
              int fid = Int32.Parse(st[0].Trim());
              // Only the text up to any second '=' is kept, so "5=a=b" stores "a".
              string val = st[1].Trim();

              if (fid > 0)
              {
                switch (fid)
                {
                  case 1003: Symbol = val; break;
                  case 20692: Tag = val; break;
                  case 20683: Status = val; break;
                  // If a numeric value fails to parse, the property stays 0 and the pair is
                  // skipped.
                  case 20682: VolumeTraded = Int32.Parse(val); break;
                  case 8107: AvgPrice = Double.Parse(val); break;
                  case 20404: OrderId = val; break;
                  case 20401: Volume = Int32.Parse(val); break;
                  case 20403: Price = Double.Parse(val); break;
                  case 20677: BuyOrSell = val; break;
                  case 20200: Type = val; break;
                  // The four account parts are also kept as extra fields so they can be read by
                  // id.
                  case 20001: _extra[fid] = val; acctUser = val; break; // user-acct
                  case 20003: _extra[fid] = val; acctDept = val; break; // dept-acct
                  case 20008: _extra[fid] = val; acctDest = val; break; // destination
                  case 20052: _extra[fid] = val; acctCpty = val; break; // counterparty
                  default:
                    _extra[fid] = val;
                    break;
                }
              }
            }
            catch (Exception)
            {
            }
          }
        }
        // Missing parts stay empty, so an order with only 20001=U1 gets "U1,,,"; CompareAccount
        // splits on these commas.
        Account = string.Format("{0},{1},{2},{3}", acctUser, acctDept, acctDest, acctCpty);
      }
      catch (Exception)
      {
      }
    }
    #endregion
    public static string ToBookKey(Order ord)
    {
      return ToBookKey(ord.Symbol, ord.BuyOrSell);
    }
    /// <summary>
    /// Any side starting with "B", in either case, maps to "B", and everything else, including null
    /// or empty, maps to "S"; for example, "buy" with "IBM" gives "IBM:B".
    /// </summary>
    public static string ToBookKey(string symbol, string side)
    {
      side = (side ?? "").ToUpper();
      side = side.StartsWith("B") ? "B" : "S";
      return symbol + ":" + side;
    }

    #region hlpers
    /// <summary>
    /// Exact, case-sensitive match on the status text.
    /// </summary>
    public static bool IsLive(Order ord)
    {
      return ord.Status == "LIVE";
    }
    public bool IsSubmit()
    {
      return Type == "UserSubmitOrder";
    }
    public bool IsTrade()
    {
      return Type == "ExchangeTradeOrder";
    }
    #endregion

  }
}
