using System;
using System.Collections.Generic;
using System.Timers;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Domain.Deposit;
using MitaTia.Api.Domain.Position;
using MitaTia.Api.Domain.XPerms;
using System.Windows.Forms;

namespace MitaTia.Api.Domain.Order
{
	/// <summary>
	/// A cache for all order related data for a specific technician.
	/// </summary>
	public class TradeCache : IDisposable
	{
		#region Fields

		/// <summary>
		/// Accounts gathered from ACCOUNT rows. StartAll clears them on every start, so a restart
		/// rebuilds the list instead of adding to old entries.
		/// </summary>
		List<XPermsAccountsRecord> _accounts = new List<XPermsAccountsRecord>();
		ToolkitApp _app;
		/// <summary>
		/// _live is the state last reported through OnLive or OnDead, or Waiting after a start.
		/// _connectionLive is the latest state seen from the table. UpdateLive raises an event only
		/// when the two differ.
		/// </summary>
		ConnectionState _live;
		ConnectionState _connectionLive;		
		string _gwMachine;
		string _glx2Token;
		Form _form;
		TradeTableEx _tradeTable;
		double _timeoutInterval = MimedorTable.DefaultTimeoutInterval;
		/// <summary>
		/// Milliseconds. The value is copied into the table when Start creates it and again
		/// whenever the property is set later.
		/// </summary>
		double _reconnectInterval = 30000;

		#endregion // Fields

		#region Events

		/// <summary>
		/// Raised when the gateway sends an ack for a request made by the technician.
		/// </summary>
		public event EventHandler<AckEventArgs> OnAck;

		/// <summary>
		/// Raised when the gateway connection becomes live.
		/// </summary>
		public event EventHandler<EventArgs> OnLive;

		/// <summary>
		/// Raised when the gateway connection dies.
		/// </summary>
		public event EventHandler<EventArgs> OnDead;

		/// <summary>
		/// Raised when error occurred
		/// </summary>
		public event EventHandler<Exception> OnError_TradeCache;

		/// <summary>
		/// Raised when data is received for the XPERMS.ACCOUNTS table.
		/// </summary>
		public event EventHandler<DataEventArgs<XPermsAccountsRecord>> OnXPermsAccounts;

		/// <summary>
		/// Raised when data is received for the ORDERS table.
		/// </summary>
		public event EventHandler<DataEventArgs<OrderRecord>> OnOrder;
		
		
		/// <summary>
		/// Raised when data is received for the POSITION table
		/// to get latest position values.
		/// </summary>		
		public event EventHandler<DataEventArgs<PositionRecord>> OnPosition;


		/// <summary>
		/// Raised when data is received for the DEPOSIT table.
		/// </summary>
		public event EventHandler<DataEventArgs<DepositRecord>> OnDeposit;
		#endregion // Events

		#region Event Handlers

		/// <summary>
		/// Every table exception is logged at error severity before OnError_TradeCache is raised,
		/// so it is recorded even when nobody subscribes.
		/// </summary>
		public virtual void OnExceptionHandler(Object Sender, Exception e)
		{
			MessageAppEx.LogSev(Severity.Critical, e.ToString());
			if (OnError_TradeCache != null) OnError_TradeCache(this, e);
		}

		#endregion // Event Handlers


		/// <summary>
		/// Initializes a new instance of the <see cref="TradeCache"/> class.
		/// </summary>
		/// <param name="app">The application associated with this instance.</param>
		/// <param name="userToken">This user's token for the GLX2 system.</param>
		/// <param name="machine">The machine server to connect to or <c>null</c> to connect to the standard server.</param>
		public TradeCache(ToolkitApp app, string userToken, string machine = null)
		{
			_app = app;
			_gwMachine = machine;			
			if (null != userToken ) _glx2Token = userToken;					
		}
		#region Methods

		/// <summary>
		/// Starts the order cache's data retrieval
		/// </summary>
		public void Start()
		{
			Start(null);
		}

		/// <summary>
		/// Starts the order cache's data retrieval
		/// </summary>
		public void Start(Form form)
		{
			_form = form;

			// The table and its handlers are created only once. Later Start calls reuse the table
			// and only rerun StartAll, so handlers are never attached twice.
			if (_tradeTable == null)
			{
				_tradeTable = new TradeTableEx(_app, _gwMachine);
				_tradeTable.TimeoutInterval = _timeoutInterval;
				_tradeTable.ReconnectInterval = _reconnectInterval;

				_tradeTable.OnAck += _tradeTable_OnAck;
				_tradeTable.OnLive += _tradeTable_OnLive;
				_tradeTable.OnLive2 += _tradeTable_OnLive2;
				_tradeTable.OnDead += _tradeTable_OnDead;
				_tradeTable.OnXPermsAccountsData += _tradeTable_OnXPermsAccountsData;				
				_tradeTable.OnOrderData += _tradeTable_OnOrderData;
				_tradeTable.OnPositionData += _tradeTable_OnPositionData;		
				_tradeTable.OnDepositData += _tradeTable_OnDepositData;
				_tradeTable.OnError_TradeTableEx += OnExceptionHandler;
				// The accounts request is registered before the table starts, so it is part of the
				// startup read.
				_tradeTable.WantData(_tradeTable.TqlForXPermsAccounts(), true, false);
			}

			StartAll();
		}

		void StartAll()
		{
			// The account list and state are reset before starting. UpdateLive is not called here,
			// so no OnLive or OnDead is raised until the table reports live or dead.
			this._accounts.Clear();			
			this._connectionLive = ConnectionState.Waiting;
			this._live = ConnectionState.Waiting;
			// A null machine or token leaves the table's current value in place, so a restart
			// reuses the last known one.
			if (_gwMachine != null)
				this._tradeTable.Machine = this._gwMachine;
			if (_glx2Token != null)
				this._tradeTable.SetUserToken(this._glx2Token);

			_tradeTable.Start(_form);
		}

		/// <summary>
		/// Sets the user's token from the GLX2 admin tools server.
		/// This should be called after logging in to the GLX2 to get the user's
		/// current token.  When the GLX2 session is closed do not call this function,
		/// this tells the trade cache that when it reconnects to the GLX2 server
		/// to use the last known token and machine data.  If you do not set the user
		/// token the trade cache may not be able to detemine the correct machine to
		/// connect to.
		/// <para></para>
		/// The user must have permissions to use MitaTia assigned in the GLX2 for
		/// sending orders to be able to retrieve order records.
		/// </summary>
		/// <param name="glx2">The user's token from the GLX2 login process.</param>
		public void SetUserToken(string glx2)
		{
			_glx2Token = glx2;
		}

		/// <summary>
		/// The new machine is passed to the table only by the next Start.
		/// </summary>
		public void SetMachine(string machine)
		{
			_gwMachine = machine;
		}

		void _tradeTable_OnAck(object sender, AckEventArgs e)
		{
			if (OnAck != null)			
				OnAck.Raise(this, e);						
		}

		void _tradeTable_OnLive(object sender, EventArgs e)
		{			
			// A plain connection-live notice counts only when OnlyForSending is set. Otherwise the
			// cache stays waiting until an order response arrives.
			if (OnlyForSending == true)
				_tradeTable_OnLive2(sender,e);
		}

		void _tradeTable_OnLive2(object sender, EventArgs e)
		{
			_connectionLive = ConnectionState.Live;
			UpdateLive();			
		}

		void _tradeTable_OnDead(object sender, EventArgs e)
		{
			_connectionLive = ConnectionState.Dead;
			UpdateLive();
		}

		void _tradeTable_OnXPermsAccountsData(object sender, DataEventArgs<XPermsAccountsRecord> e)
		{
			// Rows are appended with no duplicate check. The list is emptied only by StartAll.
			foreach (var accountRecord in e)
				_accounts.Add(accountRecord);
			
			if (OnXPermsAccounts != null)
				OnXPermsAccounts.Raise(this, e);
		}

		void _tradeTable_OnOrderData(object sender, DataEventArgs<OrderRecord> e)
		{
			if (OnOrder != null)
				OnOrder.Raise(this, e);
			
			// Subscribers see the order data first, and only then is the cache marked live by a
			// request response.
			if (e.Response == true)
				_tradeTable_OnLive2(sender,EventArgs.Empty);
		}

		void _tradeTable_OnDepositData(object sender, DataEventArgs<DepositRecord> e)
		{
			if (OnDeposit != null)
				OnDeposit.Raise(this, e);
		}

		void _tradeTable_OnPositionData(object sender, DataEventArgs<PositionRecord> e)
		{
			if (OnPosition != null)
				OnPosition.Raise(this, e);
		}

		void UpdateLive()
		{
			ConnectionState pendingState;

			// Waiting is reported through OnDead as well, because any change to a state other than
			// Live raises OnDead.
			if (this._connectionLive == ConnectionState.Live)
				pendingState = ConnectionState.Live;
			else if (this._connectionLive == ConnectionState.Dead)
				pendingState = ConnectionState.Dead;
			else
				pendingState = ConnectionState.Waiting;

			if (pendingState != _live)
			{
				this._live = pendingState;
				if (this._live == ConnectionState.Live)
					this.OnLive.Raise(this, EventArgs.Empty);
				else
					this.OnDead.Raise(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Submits a new simple or compound order to the GLX2 servers.  This function
		/// builds any required iT rows and tags and sends them to the GLX2.  A response
		/// with the new order's id should be provided by the OnOrder event.
		/// </summary>
		/// <param name="bld">An order builder that has build a valid order block.</param>
		public void SubmitOrder(OrderBuilder bld)
		{
			// A compound builder sends all its rows in one Send. Any other builder sends its
			// single Row.
			CompoundOrderBuilder compoundBld = bld as CompoundOrderBuilder;

			if (compoundBld != null)
				this._tradeTable.Send(this._tradeTable.TqlForOrders(), compoundBld.Rows);
			else
				this._tradeTable.Send(this._tradeTable.TqlForOrders(), bld.Row);
		}

		/// <summary>
		/// Submits an order cancel request to the GLX2.  This function builds any required
		/// iT rows and tags and sends them to the GLX2.  A response with the deleted order's
		/// id should be provided by the OnOrder event.
		/// </summary>
		/// <param name="bld">An order cancel builder that has build a valid cancel block.</param>
		public void SubmitCancel(CancelBuilder bld)
		{
			this._tradeTable.Send(this._tradeTable.TqlForOrders(), bld.Row);
		}

		
		/// <summary>
		/// Send a request to GW in-order to seed botSecurityCache.
		/// </summary>
		public void SubmitSeedSecurityCacheMessage(SeedSecurityCacheBuilder bld)
		{
			this._tradeTable.Send(this._tradeTable.TqlForOrders(), bld.Row);
		}


		/// <summary>
		/// Cancel-all rows go to the same ORDERS item as single cancels.
		/// </summary>
		public void SubmitCancel(CancelAllBuilder bld)
		{
			this._tradeTable.Send(this._tradeTable.TqlForOrders(), bld.Row);
		}



		/// <summary>
		/// Submits an order change request to the GLX2.  This function builds any required
		/// iT rows and tags and sends them to the GLX2.  A response with the changed order's
		/// id should be provided by the OnOrder event.
		/// </summary>
		/// <param name="bld">An order change builder that has built a valid change block.</param>
		public void SubmitChange(ChangeBuilder bld)
		{
			CompoundChangeBuilder compoundBld = bld as CompoundChangeBuilder;

			if (compoundBld != null)
				this._tradeTable.Send(this._tradeTable.TqlForOrders(), compoundBld.Rows);
			else
				this._tradeTable.Send(this._tradeTable.TqlForOrders(), bld.Row);
		}

		/// <summary>
		/// Sends requests to the GLX2.  This function is used to retrieve data for the specific tql specified.
		/// A response is supposed to be provided by the data event matching the requested table.
		/// </summary>
		/// <param name="tql">The Item to be requested</param>
		public void SendRequest(string tql)
		{			
			this._tradeTable.WantData(tql, true, false);
		}

		/// <summary>
		/// Sends requests to the GLX2.  This function gets all user positions.
		/// A response is supposed to be provided by the OnPosition event.
		/// </summary>
		public void GetPositionsData(bool request, bool advise)
		{			
			this._tradeTable.WantData(this._tradeTable.TqlForPositions(), request, advise);
		}

		/// <summary>
		/// Sends requests to the GLX2.  This function gets all user deposits.
		/// A response is supposed to be provided by the OnDeposit event.
		/// </summary>
		public void GetDepositsData(bool request, bool advise)
		{
			this._tradeTable.WantData(this._tradeTable.TqlForDeposits(), request, advise);
		}

		/// <summary>
		/// Returns the current list of accounts retrieved for this cache
		/// during its startup read.
		/// </summary>
		/// <returns>The current list of accounts defined for the user.</returns>
		public List<XPermsAccountsRecord> GetXPermsAccountsRecords()
		{
			// Throws while the cache is not live. The copy keeps callers from changing
			// the cached list.
			if (_live != ConnectionState.Live)
				throw new OrderBuilderException("Trade cache is not live");

			// The caller gets a copy because the cache's cannot be modified in anyway.
			return new List<XPermsAccountsRecord>(this._accounts);
		}

		public void SetTqlForOrders(string tql, bool request, bool advise)
		{
			// A null or blank query falls back to every order, "ORDERS;*;".
			if (!string.IsNullOrWhiteSpace(tql))
			{
				_tradeTable.WantData(tql, request, advise);
			}
			else
			{
				_tradeTable.WantData("ORDERS;*;", request, advise);
			}
		}

		public void  UnadviseData(string tql)
		{
 			 // Does nothing before Start or after Dispose, when no table exists.
 			 if (_tradeTable != null)
			 _tradeTable.UnadviseData(tql);
		}

		#endregion // Methods

		#region Properties

		/// <summary>
		/// When set, the cache becomes live as soon as the gateway connection is live,
		/// without waiting for an order response.
		/// </summary>
		public bool OnlyForSending { get; set; }

		/// <summary>
		/// Sets the timeout interval in milliseconds for the underlying mimedor table use to retrieve data from the GW.
		/// </summary>
		public double TimeoutInterval
		{
			get { return _timeoutInterval; }
			set
			{
				// The value is kept in the field so that a table created later by Start receives
				// it.
				this._timeoutInterval = value;
				if (this._tradeTable != null)
					this._tradeTable.TimeoutInterval = value;
			}
		}

		/// <summary>
		/// Sets the reconnect in milliseconds for the underlying mimedor table used to retrieve data from the GW.
		/// </summary>
		public double ReconnectInterval
		{
			get { return _reconnectInterval; }
			set
			{
				// The value is kept in the field so that a table created later by Start receives
				// it.
				this._reconnectInterval = value;
				if (this._tradeTable != null)
					this._tradeTable.ReconnectInterval = value;
			}
		}

		#endregion // Properties

		#region Nested Classes

		/// <summary>
		/// The overall state of the iTradeCache.
		/// </summary>
		enum ConnectionState
		{
			/// <summary>
			/// Waiting for data to be read from the gateway.
			/// </summary>
			Waiting,
			/// <summary>
			/// Gateway is connected.
			/// </summary>
			Live,
			/// <summary>
			/// Gateway is disconnected.
			/// </summary>
			Dead
		}

		public class TimeoutEventArgs : EventArgs
		{
			public TimeoutEventArgs(string itemQuery)
			{
				ItemQuery = itemQuery;
			}

			public string ItemQuery { get; private set; }
		}

		#endregion // Nested Classes

		#region IDisposable Members

		/// <summary>
		/// Handlers are detached before disposal so the table cannot call back into this cache.
		/// Because the field is set to null, a later Start builds a new table.
		/// </summary>
		public void Dispose()
		{
			if (_tradeTable != null)
			{
				_tradeTable.OnAck -= _tradeTable_OnAck;
				_tradeTable.OnLive -= _tradeTable_OnLive;
				_tradeTable.OnLive2 -= _tradeTable_OnLive2;
				_tradeTable.OnDead -= _tradeTable_OnDead;
				_tradeTable.OnXPermsAccountsData -= _tradeTable_OnXPermsAccountsData;	
				_tradeTable.OnOrderData -= _tradeTable_OnOrderData;
				_tradeTable.OnPositionData -= _tradeTable_OnPositionData;				
				_tradeTable.OnDepositData -= _tradeTable_OnDepositData;				
				_tradeTable.OnError_TradeTableEx -= OnExceptionHandler;
				
				_tradeTable.Dispose();
				_tradeTable = null;
			}
		}

		#endregion
	}
}
