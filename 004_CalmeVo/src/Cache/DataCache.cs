/*
 * Keeps one process-wide cache of order, balance and position books and hands it to a MyMitaTia
 * object through Init. Start builds that single instance under a lock. The constructor blocks
 * until permissions are initialized and, if it had to wait, until the account list is non-empty.
 * Topics are sent to a book according to their topic type. Change checks first walk the fixed
 * order and balance books, then every per-account position book under the _posBooks lock.
 * FieldValues turns the display text of order fields into the values that are sent, using a
 * built-in table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalmeVo.Cache
{
  public class DataCache
  {

    /// <summary>
    /// The order and balance books, kept in an array so the change sweeps can walk them; position
    /// books are created on demand and live in _posBooks instead.
    /// </summary>
    private ICacheBook[] _books;
    private MyMitaTia _rt;

    /// <summary>
    /// Blocks the calling thread, polling once a second with no upper bound until permissions are
    /// initialized, and passes the cache to _rt.Init only after both books exist.
    /// </summary>
    private DataCache(bool wantUpdates)
    {
      // The five selectors take the order id, symbol, tag, side and type; GetOrderBook builds its
      // per-account books with the same selectors.
      OrderBook = new CacheBook<Order>(o => o.OrderId, o => o.Symbol, o => o.Tag, o=> o.BuyOrSell, o => o.Type, 1000);
      // Balances are keyed only by account; the other four selectors return null.
      BalanceBook = new CacheBook<Balance>(b => b.Account, b => null, b => null, b => null, b => null, 1000);
      _books = new ICacheBook[] { OrderBook, BalanceBook };

      _rt = new MyMitaTia();

      // The extra settling delay below runs only when the permission loop actually had to wait.
      bool waited = false;
      while (_rt.PermsNotInitialized)
      {
        System.Threading.Thread.Sleep(1 * 1000);
        waited = true;
      }
      if (waited)
      {
        // Sadly, right after login, permissions are not always updated.  So wait a bit in this case to make sure
        // they have time to load.
        System.Threading.Thread.Sleep(5 * 1000);
        int tries = 0;
        // Up to ten more one-second polls while the account string is null or empty, then it
        // continues regardless; after a wait this adds up to 5 + 10 = 15 seconds.
        while (tries < 10 && string.IsNullOrEmpty(ComFactoryUtil.OrderRtd.GetAccounts()))
        {
          System.Threading.Thread.Sleep(1 * 1000);
          tries++;
        }
      }
      _rt.Init(this, wantUpdates);
    }

    #region POSTIONS
    public const string AllAccount = "All";
    readonly Dictionary<string, CacheBook<Position>> _posBooks = new Dictionary<string, CacheBook<Position>>();

    /// <summary>
    /// Returns the stored book for acct; otherwise returns null if create is false, or creates and
    /// stores a new book. The lock makes the check and the insert atomic with respect to the change
    /// sweeps.
    /// </summary>
    internal CacheBook<Position> GetPositionBook(string acct, bool create = true)
    {
      lock (_posBooks)
      {
        CacheBook<Position> ret;
        if (_posBooks.TryGetValue(acct, out ret))
          return ret;
        if (!create)
          return null;

        if (acct == AllAccount)
        {
          // In the "All" book an entry's key is prefixed, so a position with Key "IBM" becomes
          // "All:IBM"; other books use the symbol alone.
          ret = new CacheBook<Position>(p => acct + ":" + p.Key, p => p.Symbol, p => null, p => null, p => null, 1000);
        }
        else
        {
          ret = new CacheBook<Position>(p => p.Key, p => p.Symbol, p => null, p => null, p => null, 1000);
        }
        _posBooks[acct] = ret;
        return ret;
      }
    }
    #endregion

    #region CONNECTION
    /// <summary>
    /// The outer check skips the lock once the instance exists, and the inner check stops two
    /// threads from both constructing it; a second caller waits through the whole blocking
    /// constructor.
    /// </summary>
    public static void Start()
    {
      if (Instance == null)
      {
        lock (_instanceLock)
        {
          if (Instance == null)
          {
            Instance = new DataCache(true);
          }
        }
      }
    }
    /// <summary>
    /// Only clears the reference; Started then reads false, and a later Start constructs a fresh
    /// cache.
    /// </summary>
    public static void Stop()
    {
      Instance = null;
    }
    public static DataCache Instance { get; private set; }
    public static bool Started { get { return Instance != null; } }
    static object _instanceLock = new object();
    public MyMitaTia MyRt { get { return _rt; } }
    #endregion

    #region ORDERS
    internal CacheBook<Order> OrderBook { get; private set; }
    readonly Dictionary<string, CacheBook<Order>> _ordBookByAccount = new Dictionary<string, CacheBook<Order>>();
    /// <summary>
    /// Creates a per-account book on first request. These books are held neither in _books nor in
    /// _posBooks, so AnyTopicChange and GetChangedTopics do not visit them.
    /// </summary>
    internal CacheBook<Order> GetOrderBook(string acct)
    {
      lock (_ordBookByAccount)
      {
        CacheBook<Order> ret;
        if (_ordBookByAccount.TryGetValue(acct, out ret))
          return ret;
        ret = new CacheBook<Order>(o => o.OrderId, o => o.Symbol, o => o.Tag, o => o.BuyOrSell, o => o.Type, 1000);
        _ordBookByAccount[acct] = ret;
        return ret;
      }
    }
    #endregion

    #region BALANCES
    internal CacheBook<Balance> BalanceBook { get; private set; }
    #endregion

    #region Account utils
    /// <summary>
    /// A 64-bit process reads the account list from OrderEntry and a 32-bit one from OrderRtd.
    /// Empty lines are dropped, and "All" is inserted after sorting so it always comes first.
    /// </summary>
    public string[] GetAccounts(bool includeAll = false)
    {
      var str = Environment.Is64BitProcess ? ComFactoryUtil.OrderEntry.GetAccounts() : ComFactoryUtil.OrderRtd.GetAccounts();
      var parts = str.Split('\n');
      var lst = new List<string>();
      foreach (var p in parts)
        if (!string.IsNullOrEmpty(p))
          lst.Add(p);
      lst.Sort(CompareAccount);
      if (includeAll)
        lst.Insert(0, AllAccount);
      return lst.ToArray();
    }
    /// <summary>
    /// Compares field by field after splitting on ',' or ';' and stops at the shorter list, so
    /// "A,B" and "A,B,C" compare equal (0).
    /// </summary>
    public static Int32 CompareAccount(String acct1, String acct2)
    {
      string[] parts1 = acct1.Split(',', ';');
      string[] parts2 = acct2.Split(',', ';');
      for (int i = 0; i < parts1.Length && i < parts2.Length; i++)
      {
        int cmp = String.Compare(parts1[i], parts2[i]);
        if (cmp != 0)
          return cmp;
      }
      return 0;
    }
    #endregion

    /// <summary>
    /// Every position topic type resolves to the per-account position book, creating it if needed;
    /// any other topic type has no book, and its cell shows its status text.
    /// </summary>
    ICacheBook GetBook(Topic t)
    {
      switch (t.TopicType)
      {
        case Topic.TTopicType.Pos:
        case Topic.TTopicType.PosSorted:
        case Topic.TTopicType.PosHist:
        case Topic.TTopicType.PosAddOrder:
          return GetPositionBook(t.Account);
        case Topic.TTopicType.Ord:
        case Topic.TTopicType.OrdHist:
        case Topic.TTopicType.OrdById:
        case Topic.TTopicType.Trade:
        case Topic.TTopicType.OrdByTag:
        case Topic.TTopicType.OrdByUniqueId:
        case Topic.TTopicType.OrdByTagSymbol:
          return OrderBook;
        case Topic.TTopicType.Balance:
          return BalanceBook;
      }
      return null;
    }

    internal void RegisterTopic(Topic topic)
    {
      // Position topic types reach GetPositionBook with create left true, so registering, and
      // equally unregistering, creates that account's book if it is missing; types with no book
      // are ignored.
      var book = GetBook(topic);
      book?.RegisterTopic(topic);
    }
    internal void UnregisterTopic(Topic topic)
    {
      var book = GetBook(topic);
      book?.UnregisterTopic(topic);
    }

    internal readonly FieldValues FieldValues = new FieldValues();

    /// <summary>
    /// Stops at the first book that reports a change, with the fixed books checked before the
    /// position books.
    /// </summary>
    internal bool AnyTopicChange
    {
      get
      {
        foreach (var book in _books)
        {
          if (book.AnyTopicChange)
            return true;
        }
        lock (_posBooks)
        {
          foreach (ICacheBook book in _posBooks.Values)
          {
            if (book.AnyTopicChange)
              return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Appends changed topics from each visited book to the caller's list, which is not cleared
    /// here.
    /// </summary>
    internal void GetChangedTopics(List<Topic> lst)
    {
      foreach (var book in _books)
      {
        book.GetChangedTopics(lst);
      }
      lock (_posBooks)
      {
        foreach (ICacheBook book in _posBooks.Values)
        {
          book.GetChangedTopics(lst);
        }
      }
    }
  }

  class FieldValues
  {
    /// <summary>
    /// Static, so it is shared by every FieldValues instance; it is used as a set and its values
    /// are always true.
    /// </summary>
    static Dictionary<int, Boolean> _wanted = new Dictionary<int, bool>();
    static FieldValues()
    {
      // Marks each Ord column whose id is 100 or more as wanted.
      foreach (var col in GridCol.GetColumns(new[] { FieldIdGroup.Ord }, false))
      {
        if ((int)col.Id >= 100)
        {
          FieldWanted((int)col.Id);
        }
      }
    }

    public static void FieldWanted(int field)
    {
      lock (_wanted)
      {
        _wanted[field] = true;
      }
    }
    public static IEnumerable<int> Wanted
    {
      get
      {
        lock (_wanted)
        {
          // Copies the keys while holding the lock, so callers can enumerate the copy without it.
          return new List<int>(_wanted.Keys);
        }
      }
    }

    /// <summary>
    /// Entries shaped "value:text" show the text and send the value; entries without a colon, and
    /// the time entry of field 20697, serve as both.
    /// </summary>
    string[] DefVal(int fid)
    {
      switch (fid)
      {
        case 3:
          return new string[] { "0:NO", "1:YES" };
        case 20677:
          return new string[] { "BUY", "SELL", "SELLSHORT" };
        case 20401:
          return new[] { "1" };
        case 20680:
          return new string[] { "1:Market", "0:Limit", "3:Stop" };
        case 23052:
          return new[] { "" };
        case 20681:
          return new string[] { "DEMO" };
        case 23100:
          return new[] { "200" };
        case 20678:
          return new string[] { "2:DAY", "0:IOC", "1:GTC", "3:DAYPLUS" };
        case 23321:
          return new string[] { "1:VWAP", "2:POV", "11:GETDONE" };
        case 20697:
          return new string[] { "10:00" };
        case 23345:
          return new[] { "" };
        case 23383:
          return new string[] { "L:LOW", "S:MEDIUM", "H:High" };
        case 23392:
          return new string[] { "0:OFF", "1:ON" };
      }
      return new[] { "" };
    }
    /// <summary>
    /// Text before the first colon: "1:Market" gives "1", and an entry without a colon is returned
    /// whole.
    /// </summary>
    string valuePart(string st) { return st.Split(':')[0]; }
    /// <summary>
    /// Uses the text after the colon only when there are exactly two parts; "10:00" splits in two
    /// and would give "00", which is why GetValues and LookupValue exclude field 20697.
    /// </summary>
    string textPart(string st)
    {
      var parts = st.Split(':');
      if (parts.Length == 2)
        return parts[1];
      return parts[0];
    }

    public string[] GetValues(int fid)
    {
      // For field 20680 this gives Market, Limit and Stop; an unknown field gives a single empty
      // string.
      return DefVal(fid).Select(st => fid == 20697 ? st : textPart(st)).ToArray();
    }
    /// <summary>
    /// Reverse lookup: "Limit" for field 20680 returns "0". When nothing matches, the input is
    /// returned unchanged, and for field 20697 it is always returned unchanged.
    /// </summary>
    public string LookupValue(int fid, string value)
    {
      foreach (var st in DefVal(fid))
      {
        if (fid != 20697 && textPart(st) == value)
          return valuePart(st);
      }
      return value;
    }
  }
}
