/*
 * Combines an accounts table and an orders table into one connection state and one place to send
 * order rows. Start creates both tables once and wires their events; StartAll resets per-run state
 * and starts them, and ReQuery stops and restarts them. Account records accumulate in _accounts
 * and in a distinct list of comma-joined account keys. Once account data has arrived and the
 * orders side is live, the startup snapshot request and advise subscription go out once per run.
 * The combined state is Live when both sides are live and Dead when either is dead, and
 * OnLive/OnDead are raised only when it changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Communication;
using MitaTia.Api.Domain.XPerms;
using System.Windows.Forms;

namespace MitaTia.Api.Domain.Order
{
    public class OrderCache : IOrderCache, IDisposable
    {
        private ToolkitApp _app;
        private XPermsAccountsTable _accountsTable;
        private OrderTable _ordersTable;
        /// <summary>
        /// Holds every account record received since the last StartAll, which clears it.
        /// </summary>
        private List<XPermsAccountsRecord> _accounts = new List<XPermsAccountsRecord>();
        private List<DataEventArgs<OrderRecord>> _orderRecordEventArgs;
        private object _orderRecordEventArgsLock;
        /// <summary>
        /// Distinct "Bank,Branch,Customer,Deposit" strings; StartAll does not clear it, so the
        /// previous list stays until new account records arrive.
        /// </summary>
        private List<string> _allAccounts = new List<string>();

        /// <summary>
        /// Combined state computed by UpdateLive; it starts as Waiting because that is the enum's
        /// first member.
        /// </summary>
        private ConnectionState _live;
        private ConnectionState _ordersLive;
        private ConnectionState _accountsLive;
        /// <summary>
        /// Guards MaybeSendFirstOrderRequests so the startup request and advise go out at most once
        /// per StartAll.
        /// </summary>
        private bool _firstOrderRequestsSent;
        private bool _gotAccountData;

        public event EventHandler<EventArgs> OnLive;

        public event EventHandler<EventArgs> OnDead;

        public event EventHandler<DataEventArgs<OrderRecord>> OnOrder;

        public event EventHandler<AckEventArgs> OnAck;

        public bool OnlyForSending { get; set; }

        public bool OnlyRequestLiveOrPending { get; set; } // add this TQL filter for snapshot records

        public bool OnlyRequestSubmits { get; set; }    // add this TQL filter for just submits (no cancel packets)

        public bool OnlyAdvise { get; set; }

        private double _timeoutInterval = MimedorTable.DefaultTimeoutInterval;
        /// <summary>
        /// The setter pushes the value to tables that already exist, and Start copies it into newly
        /// created tables, so setting it before or after Start both take effect.
        /// </summary>
        public double TimeoutInterval
        {
            get
            {
                return _timeoutInterval;
            }
            set
            {
                _timeoutInterval = value;
                if (_ordersTable != null)
                {
                    _ordersTable.TimeoutInterval = value;
                }
                if (_accountsTable != null)
                {
                    _accountsTable.TimeoutInterval = value;
                }
            }
        }

        private double _reconnectInterval = 30000;
        /// <summary>
        /// Same propagation as TimeoutInterval; the default is 30000 in whatever unit the tables
        /// use.
        /// </summary>
        public double ReconnectInterval
        {
            get
            {
                return _reconnectInterval;
            }
            set
            {
                _reconnectInterval = value;
                if (_ordersTable != null)
                {
                    _ordersTable.ReconnectInterval = value;
                }
                if (_accountsTable != null)
                {
                    _accountsTable.ReconnectInterval = value;
                }
            }
        }

        /// <summary>
        /// The machine is passed to the table constructors, while SetMachine instead sets the
        /// tables' Machine property on each StartAll. Both snapshot filters default to on and
        /// advise-only to off.
        /// </summary>
        public OrderCache(ToolkitApp app, string machine = null)
        {
            _app = app;
            _gwMachine = machine;
            _orderRecordEventArgs = new List<DataEventArgs<OrderRecord>>();
            _orderRecordEventArgsLock = new object();
            OnlyRequestLiveOrPending = true;
            OnlyRequestSubmits = true;
            OnlyAdvise = false;
        }

        private void _ordersTable_OnAck(object sender, AckEventArgs e)
        {
            OnAck.Raise(this, e);
        }

        /// <summary>
        /// Each record is forwarded first. A record with Response set also marks the orders side
        /// live through _ordersTable_OnLive2, and the _firstOrderRequestsSent guard keeps repeated
        /// responses from re-sending startup requests.
        /// </summary>
        private void _ordersTable_OnOrder(object sender, DataEventArgs<OrderRecord> e)
        {
            OnOrder.Raise(this, e);
            if (e.Response)
            {
                _ordersTable_OnLive2(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Example: two records with Bank 1, Branch 10, Customer 500, Deposit 7 produce the single
        /// entry "1,10,500,7". An empty batch with no earlier accounts leaves _allAccounts as it
        /// was, but it still sets _gotAccountData.
        /// </summary>
        private void _accountsTable_OnXPermsAccounts(object sender, DataEventArgs<XPermsAccountsRecord> e)
        {
            foreach (var xpr in e)
            {
                _accounts.Add(xpr);
            }
            if ((_accounts != null) && (_accounts.Count > 0))
            {
                _allAccounts = _accounts.Select(xr => string.Format("{0},{1},{2},{3}", xr.Bank, xr.Branch, xr.Customer, xr.Deposit)).Distinct().ToList();
            }
            _gotAccountData = true;
            MaybeSendFirstOrderRequests();
        }

        private void _accountsTable_OnDead(object sender, EventArgs e)
        {
            _accountsLive = ConnectionState.Dead;
            UpdateLive();
        }

        private void _ordersTable_OnDead(object sender, EventArgs e)
        {
            _ordersLive = ConnectionState.Dead;
            UpdateLive();
        }

        /// <summary>
        /// The orders table's OnLive counts only when OnlyForSending is set; otherwise the orders
        /// side becomes live through OnLive2 or a response record.
        /// </summary>
        private void _ordersTable_OnLive(object sender, EventArgs e)
        {
            if (OnlyForSending)
            {
                _ordersTable_OnLive2(sender, e);
            }
        }

        private void _ordersTable_OnLive2(object sender, EventArgs e)
        {
            _ordersLive = ConnectionState.Live;
            UpdateLive();
            MaybeSendFirstOrderRequests();
        }

        private void _accountsTable_OnLive2(object sender, EventArgs e)
        {
            _accountsLive = ConnectionState.Live;
            UpdateLive();
        }

        /// <summary>
        /// Example: orders Live and accounts Waiting give Waiting. If the previous state was Live,
        /// that change raises OnDead even though neither side is Dead, because every change other
        /// than to Live takes the else branch.
        /// </summary>
        private void UpdateLive()
        {
            var newLive = ConnectionState.Waiting;
            if ((_ordersLive == ConnectionState.Live) && (_accountsLive == ConnectionState.Live))
            {
                newLive = ConnectionState.Live;
            }
            else if ((_ordersLive == ConnectionState.Dead) || (_accountsLive == ConnectionState.Dead))
            {
                newLive = ConnectionState.Dead;
            }
            if (newLive != _live)
            {
                _live = newLive;
                if (newLive == ConnectionState.Live)
                {
                    OnLive.Raise(this, EventArgs.Empty);
                }
                else
                {
                    OnDead.Raise(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// All five conditions must hold. The snapshot request is sent before the advise
        /// subscription.
        /// </summary>
        private void MaybeSendFirstOrderRequests()
        {
            if (!_gotAccountData)
            {
                return;
            }
            if (_ordersLive != ConnectionState.Live)
            {
                return;
            }
            if (OnlyAdvise)
            {
                return;
            }
            if (_firstOrderRequestsSent)
            {
                return;
            }
            if (OnlyForSending)
            {
                return;
            }
            _firstOrderRequestsSent = true;
            SendStartUpRequest();
            SendStartUpAdvise();
        }

        public void Start()
        {
            this.Start(null);
        }

        /// <summary>
        /// The tables are created and wired only when null, so calling Start again reuses them
        /// without adding duplicate handlers. The form is kept for later StartAll calls from
        /// ReQuery.
        /// </summary>
        public void Start(Form form)
        {
            _form = form;
            if (_accountsTable == null)
            {
                _accountsTable = new XPermsAccountsTable(_app, _gwMachine);
                _accountsTable.TimeoutInterval = _timeoutInterval;
                _accountsTable.ReconnectInterval = _reconnectInterval;
                _accountsTable.WantData(_accountsTable.TqlForXPermsAccounts(), true, false);
                _accountsTable.OnLive2 += new EventHandler<EventArgs>(_accountsTable_OnLive2);
                _accountsTable.OnDead += new EventHandler<EventArgs>(_accountsTable_OnDead);
                _accountsTable.OnXPermsAccounts += new EventHandler<DataEventArgs<XPermsAccountsRecord>>(_accountsTable_OnXPermsAccounts);
            }
            if (_ordersTable == null)
            {
                _ordersTable = new OrderTable(_app, _gwMachine);
                _ordersTable.TimeoutInterval = _timeoutInterval;
                _ordersTable.ReconnectInterval = _reconnectInterval;
                _ordersTable.OnLive += new EventHandler<EventArgs>(_ordersTable_OnLive);
                _ordersTable.OnLive2 += new EventHandler<EventArgs>(_ordersTable_OnLive2);
                _ordersTable.OnDead += new EventHandler<EventArgs>(_ordersTable_OnDead);
                _ordersTable.OnAck += new EventHandler<AckEventArgs>(_ordersTable_OnAck);
                _ordersTable.OnOrder += new EventHandler<DataEventArgs<OrderRecord>>(_ordersTable_OnOrder);
            }
            StartAll();
        }

        /// <summary>
        /// Flags are reset before the tables start, so a stale _gotAccountData or live state from
        /// the previous run cannot trigger the startup requests early.
        /// </summary>
        private void StartAll()
        {
            _orderRecordEventArgs.Clear();
            _firstOrderRequestsSent = false;
            _accounts.Clear();
            _accountsLive = ConnectionState.Waiting;
            _ordersLive = ConnectionState.Waiting;
            _gotAccountData = false;

            // The token and machine are applied only when set; if they are null, whatever the
            // tables already hold stays in place.
            if (_glx2Token != null)
            {
                _accountsTable.SetUserToken(_glx2Token);
                _ordersTable.SetUserToken(_glx2Token);
            }
            if (_machine != null)
            {
                _accountsTable.Machine = _machine;
                _ordersTable.Machine = _machine;
            }
            _accountsTable.Start(_form);
            _ordersTable.Start(_form);
        }

        public void SubmitOrder(OrderBuilder bld)
        {
            SubmitOrder((IOrderBuilder)bld);
        }

        /// <summary>
        /// A compound builder's rows go out in one Send; any other builder sends its single Row.
        /// Every submit uses the order TQL with both filter arguments false.
        /// </summary>
        public void SubmitOrder(IOrderBuilder bld)
        {
            var cpd = bld as CompoundOrderBuilder;
            if (cpd != null)
            {
                _ordersTable.Send(_ordersTable.TqlForOrders(false, false), cpd.Rows);
                return;
            }
            _ordersTable.Send(_ordersTable.TqlForOrders(false, false), new Row[] { bld.Row });
        }

        public void SubmitCancel(CancelBuilder bld)
        {
            _ordersTable.Send(_ordersTable.TqlForOrders(false, false), new Row[] { bld.Row });
        }

        /// <summary>
        /// A common msg to request the Exchange keep a cache of security lookups. (RULE 611 reg for FIX based SORs)
        /// </summary>
        public void SubmitSeedSecurityCacheMessage(SeedSecurityCacheBuilder bld)
        {
            _ordersTable.Send(_ordersTable.TqlForOrders(false, false), new Row[] { bld.Row });
        }

        public void SubmitCancel(CancelAllBuilder bld)
        {
            _ordersTable.Send(_ordersTable.TqlForOrders(false, false), new Row[] { bld.Row });
        }

        public void SubmitChange(ChangeBuilder bld)
        {
            var cpd = bld as CompoundChangeBuilder;
            if (cpd != null)
            {
                _ordersTable.Send(_ordersTable.TqlForOrders(false, false), cpd.Rows);
                return;
            }
            _ordersTable.Send(_ordersTable.TqlForOrders(false, false), new Row[] { bld.Row });
        }

        /// <summary>
        /// Throws unless the combined state is Live. It returns a copy, so callers cannot change
        /// the cache's list.
        /// </summary>
        public List<XPermsAccountsRecord> GetXPermsAccountsRecords()
        {
            if (_live != ConnectionState.Live)
            {
                throw new OrderBuilderException("order cache is not live");
            }
            return new List<XPermsAccountsRecord>(_accounts);
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy.
        /// </summary>
        public List<string> GetAllAccounts()
        {
            return _allAccounts;
        }

        /// <summary>
        /// Sends caller-supplied TQL with the same WantData flags as the snapshot request.
        /// </summary>
        public void SendRequest(String sTQL)
        {
            _ordersTable.WantData(sTQL, true, false);
        }

        public void SendStartUpRequest()
        {
            // Snapshot request built with both filter properties; OnlyRequestSubmits defaults to
            // true, which drops cancel packets.
            _ordersTable.WantData(_ordersTable.TqlForOrders(OnlyRequestSubmits, OnlyRequestLiveOrPending), true, false);
        }

        public void SendStartUpAdvise()
        {
            // Advise subscription: the first TQL argument is always false here, so only the
            // live-or-pending filter applies, and the WantData flags are reversed from the
            // snapshot request.
            _ordersTable.WantData(_ordersTable.TqlForOrders(false, OnlyRequestLiveOrPending), false, true);
        }

        /// <summary>
        /// Requires an earlier Start, because it uses the existing tables and the form stored by
        /// Start.
        /// </summary>
        public void ReQuery()
        {
            _accountsTable.Stop();
            _ordersTable.Stop();
            StartAll();
        }

        /// <summary>
        /// Both references are set to null, so a later Start builds and wires fresh tables.
        /// </summary>
        public void Dispose()
        {
            if (_accountsTable != null)
            {
                _accountsTable.Dispose();
                _accountsTable = null;
            }
            if (_ordersTable != null)
            {
                _ordersTable.Dispose();
                _ordersTable = null;
            }
        }

        /// <summary>
        /// Carries the query text given at construction.
        /// </summary>
        public class TimeoutEventArgs : EventArgs
        {
            public TimeoutEventArgs(string itemQuery)
            {
                ItemQuery = itemQuery;
            }

            public string ItemQuery { get; private set; }
        }

        private string _gwMachine;
        private string _glx2Token;
        private string _machine;

        /// <summary>
        /// Only stored here; it takes effect at the next StartAll, from either Start or ReQuery.
        /// </summary>
        public void SetUserToken(string glx2)
        {
            _glx2Token = glx2;
        }

        /// <summary>
        /// Stored here and applied to both tables' Machine property at the next StartAll.
        /// </summary>
        public void SetMachine(string machine)
        {
            _machine = machine;
        }

        private Form _form;

        /// <summary>
        /// Waiting is declared first so that unset state fields default to it.
        /// </summary>
        private enum ConnectionState
        {
            Waiting,
            Live,
            Dead
        }
    }
}
