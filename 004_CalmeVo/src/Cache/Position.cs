/*
 * Holds one position: symbol, quantity and price, plus extra fields parsed from '|'-separated
 * "id=value" text and stored by numeric id. Key is the symbol.
 */
using System;
using System.Collections.Generic;

namespace CalmeVo.Cache
{
  class Position
  {
    public string Symbol { get; private set; }
    public string UnderSym { get; private set; }
    public double Pos { get; private set; }
    public double Price { get; private set; }
    public DateTime UpdateTime { get; private set; }
    Dictionary<long, String> Others = new Dictionary<long, String>();

    public Position(string symbol, double pos, double price)
    {
      Symbol = symbol;
      UnderSym = symbol;
      Pos = pos;
      Price = price;
      UpdateTime = DateTime.Now;
    }

    /// <summary>
    /// Write-only. Each positive id is added once; a repeated id throws inside Add, the exception
    /// is caught, and the first value is kept. A non-blank field 6000 replaces UnderSym, while a
    /// blank one is stored as the current UnderSym, which starts out as the symbol.
    /// </summary>
    public String Extra
    {
      set
      {
        try
        {
          String[] datum = value.Split('|');
          foreach (String s in datum)
          {

            if (s.Length > 0)
            {
              try
              {
                String[] st = s.Split('=');
                long l = Int64.Parse(st[0]);
                if (l > 0L)
                {
                  if (6000L == l)
                  { // Underlying symbol
                    if (st[1].Trim().Length > 0)
                      UnderSym = st[1].Trim();
                    else
                      st[1] = UnderSym;
                  }
                  Others.Add(Int64.Parse(st[0]), st[1]);
                }
              }
              catch (Exception)
              {
              }
            }
          }

        }
        catch(Exception)
        {
        }
      }
    }

    /// <summary>
    /// Returns "unknown field" when the id was never stored.
    /// </summary>
    public String GetValue(long fid)
    {
      String ret = "unknown field";
      if (Others.ContainsKey(fid))
        ret = Others[fid];
      return ret;
    }

    public string Key { get { return Symbol; } }
  }
}
