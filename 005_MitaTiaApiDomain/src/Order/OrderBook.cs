using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Reflection;


using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain.Deposit;

namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// Provides access into the Mitatia orders in the order book.
    /// </summary>
    public class OrderBook : IDisposable
    {
        #region ctors / init

        /// <summary>
        /// Create a new OrderBook
        /// </summary>
        public OrderBook()
        {
            m_orderBook = new ConcurrentDictionary<string, BookOrder>();
            m_errorQueue = new ConcurrentQueue<RawData>();

            // Logging starts enabled. m_enableLogging is set to match through EnableLogging below.
            m_loggingEvent = new ManualResetEventSlim(true);
            m_shutdownEvent = new ManualResetEventSlim(false);
            m_logQueue = new ConcurrentQueue<string>();
            // This is a foreground thread, so the process cannot exit until Dispose signals
            // shutdown.
            m_logThread = new Thread(LogWorker);
            m_logThread.Start();

            this.IsPopulated = false;
            this.PopulateOnlyLiveAndPending = false;
            this.ThrowExceptions = true;

            this.LogStream = Console.Out;
            this.VerboseLogging = false;
            this.EnableLogging = true;

            this.Accounts = new List<ExtensibleRecord>();

            // The order cache is built from ToolkitApp.TheApp, so the application must exist
            // first. At this point the log thread is already running, so it is signalled to stop
            // before this throws.
            if (ToolkitApp.TheApp == null)
            {
                m_shutdownEvent.Set();
                throw new ApplicationException("No ToolkitApp found -- you must have a live ToolkitApp before creating an OrderBook");
            }

            m_orderCache = new OrderCache(ToolkitApp.TheApp, null);
            m_orderCache.OnlyRequestSubmits = false;
            m_orderCache.OnOrder += OrderCache_OnOrder;

            m_depositEvent = new ManualResetEvent(false);
            m_orderEvent = new ManualResetEvent(false);

            // PopulateTimeout is only stored here; PopulateBook uses its own timeToWait argument.
            this.PopulateTimeout = Timeout.Infinite;
        }

        /// <summary>
        /// Create a new OrderBook for the specified machine and optional GLX2 token.
        /// </summary>
        /// <param name="machineName">Machine name/IP</param>
        /// <param name="glx2Token">GLX2 token</param>
        public OrderBook(string machineName, string glx2Token = null)
        {
            m_orderBook = new ConcurrentDictionary<string, BookOrder>();
            m_errorQueue = new ConcurrentQueue<RawData>();

            m_loggingEvent = new ManualResetEventSlim(true);
            m_shutdownEvent = new ManualResetEventSlim(false);
            m_logQueue = new ConcurrentQueue<string>();
            m_logThread = new Thread(LogWorker);
            m_logThread.Start();

            this.IsPopulated = false;
            this.PopulateOnlyLiveAndPending = false;
            this.ThrowExceptions = true;

            this.LogStream = Console.Out;
            this.VerboseLogging = false;
            this.EnableLogging = true;

            this.Accounts = new List<ExtensibleRecord>();

            if (ToolkitApp.TheApp == null)
            {
                m_shutdownEvent.Set();
                throw new ApplicationException("No ToolkitApp found -- you must have a live ToolkitApp before creating an OrderBook");
            }

            m_orderCache = new OrderCache(ToolkitApp.TheApp, machineName);
            // A token is applied only when it is non-empty; otherwise the cache keeps its default
            // credentials.
            if (!string.IsNullOrEmpty(glx2Token))
            {
                m_orderCache.SetUserToken(glx2Token);
            }

            m_orderCache.OnlyRequestSubmits = false;
            m_orderCache.OnOrder += OrderCache_OnOrder;

            m_depositEvent = new ManualResetEvent(false);
            m_orderEvent = new ManualResetEvent(false);

            this.PopulateTimeout = Timeout.Infinite;
        }


        // OrderCache has successfully returned a block of orders
        protected void OrderCache_OnOrder(object sender, DataEventArgs<OrderRecord> e)
        {
            // A response block marks the end of the initial query. It sets IsPopulated, refreshes
            // Accounts, releases PopulateBook's wait and raises OnPopulateComplete. Any other
            // block is a live update.
            if (e.Response)
            {
                // This runs on the order cache's thread, not the caller's, so every book structure
                // touched from here can be read concurrently by users of the book.
                this.IsPopulated = _PopulateBook(e, addToErrorQueue: true, raiseUpdate: true);

                this.Accounts = m_orderCache.GetXPermsAccountsRecords();

                Log("Order book " + (IsPopulated ? "populated successfully.  " + m_orderBook.Count.ToString() + " orders populated." : "failed to populate."));
                // The wait handle is set before OnPopulateComplete is raised, so a blocked
                // PopulateBook caller may resume while handlers are still running.
                m_orderEvent.Set();
                if (OnPopulateComplete != null) OnPopulateComplete(this, EventArgs.Empty);
            }
            else
            {
                // Live updates raise OnUpdate only after the book has been populated once, so
                // listeners get no events for records that arrive before that.
                _PopulateBook(e, addToErrorQueue: true, raiseUpdate: IsPopulated);
            }
        }

        // DepositCache has returned a block of deposits
        protected void DepositTable_OnDeposit(object sender, DataEventArgs<DepositRecord> e)
        {
            // This replaces whatever accounts the last order response supplied.
            this.Accounts = e;

            m_depositEvent.Set();
        }
        #endregion

        #region Events

        public event EventHandler<OrderUpdateEventArgs> OnUpdate;
        public event EventHandler OnPopulateComplete;

        #endregion


        #region OrderUpdate Event args

        /// <summary>
        /// Holds the order that a BookEvent occured upon.
        /// </summary>
        public class OrderUpdateEventArgs : EventArgs
        {
            public OrderUpdateEventArgs(OrderRecord orderRecord)
            {
                this.Order = orderRecord;
            }

            /// <summary>
            /// The OrderRecord that triggered the event.
            /// </summary>
            public OrderRecord Order { get; private set; }
        }

        #endregion

        #region Public members

        /// <summary>
        /// Return the total number of BookOrders in the OrderBook.
        /// </summary>
        public int Count { get { return m_orderBook.Count; } }

        /// <summary>
        /// Whether or not the order book is populated.
        /// </summary>
        public bool IsPopulated { get; set; }

        /// <summary>
        /// Indicates whether or not the OrderBook should throw exceptions 
        ///  when data errors occur.  Default true.
        /// </summary>
        public bool ThrowExceptions { get; set; }

        /// <summary>
        /// Indicates whether or not logging is enabled
        /// </summary>
        public bool EnableLogging
        {
            get { return m_enableLogging; }
            // Only a real change toggles the wait handle that lets the log thread run.
            set {
                if (value != m_enableLogging)
                {
                    m_enableLogging = value;
                    if (!m_enableLogging)
                    {
                        m_loggingEvent.Reset();
                    }
                    else
                    {
                        m_loggingEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Specify the LogStream for the OrderBook to write messages to.
        /// </summary>
        public TextWriter LogStream { get; set; }

        /// <summary>
        /// Indicates if the OrderBook should only populate orders in the
        ///  LIVE and PENDING statuses.  Setting this property when the
        ///  OrderBook is already populated will have no effect until the
        ///  OrderBook is re-populated.
        /// </summary>
        public bool PopulateOnlyLiveAndPending { get; set; }


        /// <summary>
        /// Print verbose error messages to the LogStream.
        /// </summary>
        public bool VerboseLogging { get; set; }


        /// <summary>
        /// Returns all BookOrders in the OrderBook
        /// </summary>
        public OrderBook.BookOrder[] Orders { get { return m_orderBook.Values.ToArray(); } }

        /// <summary>
        /// Returns all accounts in the OrderBook
        /// </summary>
        public IEnumerable<ExtensibleRecord> Accounts { get; set; }


        /// <summary>
        /// Clear the current book.
        /// </summary>
        public void ClearBook()
        {
            // Only the entries are removed. Any BookOrder a caller still holds keeps its lists.
            m_orderBook.Clear();
            IsPopulated = false;
        }


        /// <summary>
        /// Attempt to find an OrderRecord in the book.
        /// </summary>
        /// <param name="orderID">The OrderId of the OrderRecord.</param>
        /// <param name="bookOrder">The BookOrder to populate if the OrderRecord is found.</param>
        /// <returns>True if orderID is found, false otherwise.</returns>
        public bool FindOrder(string orderID, out BookOrder bookOrder)
        {
            // The out value is null whenever false is returned.
            bookOrder = null;
            if (m_orderBook.TryGetValue(orderID, out bookOrder))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attempts to delete a BookOrder from the OrderBook
        /// </summary>
        /// <param name="orderID">The OrderId of the OrderRecord</param>
        /// <returns>True if orderID is found, false otherwise.</returns>
        public bool DeleteOrder(string orderID)
        {
            BookOrder retOrder = null;
            if (m_orderBook.TryRemove(orderID, out retOrder))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Merges and updates all properties of the passed order record with the 
        ///  most recent ones from the orderRecord.
        /// </summary>
        /// <param name="originalRecord">The record to be updated.</param>
        /// <param name="orderRecord">The record containing the latest values.</param>
        public void Merge(OrderRecord originalRecord, OrderRecord orderRecord)
        {
            Type tOrderRecord = originalRecord.GetType();
            // Only public properties of the listed types are merged. Properties of any other type
            // keep the original record's values.
            foreach (PropertyInfo pi in tOrderRecord.GetProperties())
            {
                if (pi.PropertyType.Equals(typeof(string)))
                {
                    var val1 = (string)(pi.GetValue(originalRecord, null));
                    var val2 = (string)(pi.GetValue(orderRecord, null));
                    // String comparison is by value, and null counts as a value: a null in the
                    // newer record clears the field.
                    if(val1 != val2)
                    {
                        pi.SetValue(originalRecord, val2, null);
                        if (VerboseLogging)
                        {
                            Log("\t{0} from {1} to {2}", pi.Name, val1, val2);
                        }
                    }
                }
                else if (pi.PropertyType.Equals(typeof(Nullable<int>)))
                {
                    var val1 = (Nullable<int>)(pi.GetValue(originalRecord, null));
                    var val2 = (Nullable<int>)(pi.GetValue(orderRecord, null));
                    if (val1 != val2)
                    {
                        pi.SetValue(originalRecord, val2, null);
                        if (VerboseLogging)
                        {
                            Log("\t{0} from {1} to {2}", pi.Name, val1, val2);
                        }
                    }
                }
                else if (pi.PropertyType.Equals(typeof(Nullable<double>)))
                {
                    var val1 = (Nullable<double>)(pi.GetValue(originalRecord, null));
                    var val2 = (Nullable<double>)(pi.GetValue(orderRecord, null));
                    if (val1 != val2)
                    {
                        pi.SetValue(originalRecord, val2, null);
                        if (VerboseLogging)
                        {
                            Log("\t{0} from {1} to {2}", pi.Name, val1, val2);
                        }
                    }
                }
                else if (pi.PropertyType.Equals(typeof(Nullable<DateTime>)))
                {
                    var val1 = (Nullable<DateTime>)(pi.GetValue(originalRecord, null));
                    var val2 = (Nullable<DateTime>)(pi.GetValue(orderRecord, null));
                    // Nullable DateTime and TimeSpan count as changed when only one side has a
                    // value, so a null in the newer record clears the field.
                    if ((val1.HasValue != val2.HasValue) || 
                        (val1.HasValue && (val1.Value != val2.Value)))
                    {
                        pi.SetValue(originalRecord, val2, null);
                        if (VerboseLogging)
                        {
                            Log("\t{0} from {1} to {2}", pi.Name, val1, val2);
                        }
                    }
                }
                else if (pi.PropertyType.Equals(typeof(Nullable<TimeSpan>)))
                {
                    var val1 = (Nullable<TimeSpan>)(pi.GetValue(originalRecord, null));
                    var val2 = (Nullable<TimeSpan>)(pi.GetValue(orderRecord, null));
                    if ((val1.HasValue != val2.HasValue) ||
                        (val1.HasValue && (val1.Value != val2.Value)))
                    {
                        pi.SetValue(originalRecord, val2, null);
                        if (VerboseLogging)
                        {
                            Log("\t{0} from {1} to {2}", pi.Name, val1, val2);
                        }
                    }
                }
                else if (pi.PropertyType.Equals(typeof(Nullable<Price>)))
                {
                    var val1 = (Nullable<Price>)(pi.GetValue(originalRecord, null));
                    var val2 = (Nullable<Price>)(pi.GetValue(orderRecord, null));
                    // A Price is replaced only when both records hold one, and compared by
                    // DecimalValue. A missing price on either side leaves the original untouched,
                    // so a price is never cleared or first set by a merge.
                    if(val1 != null && val2 != null)
                    {
                        if (val1.Value.DecimalValue != val2.Value.DecimalValue)
                        {
                            pi.SetValue(originalRecord, val2, null);

                            if (VerboseLogging)
                            {
                                Log("\t{0} from {1} to {2}", pi.Name, val1, val2);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Protected members

        protected ConcurrentDictionary<string, BookOrder> m_orderBook;
        protected ConcurrentQueue<RawData> m_errorQueue;

        protected Thread m_logThread;
        protected ConcurrentQueue<string> m_logQueue;
        protected ManualResetEventSlim m_shutdownEvent;
        protected ManualResetEventSlim m_loggingEvent;
        protected bool m_enableLogging;

        protected OrderCache m_orderCache;

        protected ManualResetEvent m_depositEvent;
        protected ManualResetEvent m_orderEvent;

        // Add an OrderRecord to the order book and determine if it is a 
        //  live or historic order.
        protected virtual bool _AddOrder(OrderRecord orderRecord, out BookOrder bookOrder, bool raiseUpdate)
        {
            var newOrder = new BookOrder(orderRecord);

            // ConcurrentDictionary::AddOrUpdate will either 
            //  try to add the new BookOrder to the OrderBook and return the added object,
            //  or it will try to update the BookOrder with the existing key and return the new(updated) object.

            //  http://msdn.microsoft.com/en-us/library/ee378665(v=vs.110).aspx

            bookOrder = m_orderBook.AddOrUpdate(orderRecord.OrderId, newOrder,
                    (orderID, updateOrder) =>
                    {
                        Log("Updating order, {0}, on book...", orderRecord.OrderId);

                        // set the updated OrderRecord's data using reflection
                        Merge(updateOrder.Order, orderRecord);
                        return updateOrder;
                    });

            // newOrder is returned only when the key was new. The order's own record is then
            // written to history just once, and a repeat of the same OrderId only merges its
            // values.
            if (ReferenceEquals(newOrder, bookOrder))
            {
                // the order was added to the OrderBook
                _AddToHistory(bookOrder, orderRecord, raiseUpdate);

                if (VerboseLogging) Log("Added order, {0}, to book.", orderRecord.OrderId);
            }

            // The update event fires here only for merges. On a first add, _AddToHistory has
            // already fired it.
            if (OnUpdate != null && raiseUpdate && !ReferenceEquals(newOrder, bookOrder))
            {
                OrderUpdateEventArgs args = new OrderUpdateEventArgs(bookOrder.Order);
                OnUpdate(this, args);
            }

            return true;
        }

        // Add an OrderRecord that represents an amendment to an existing order.
        protected virtual bool _AddChange(OrderRecord changeOrder, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                // A change is located through RefersToId, the order it amends. An unknown target
                // returns false, which the caller reports as a failure.
                if (m_orderBook.TryGetValue(changeOrder.RefersToId, out bookOrder))
                {
                    // if there is a change or cancel pending we must find the
                    //  correct order record to update, otherwise we will
                    //  add it to the change records

                    if (bookOrder.IsChangeOrCancelPending)
                    {
                        // find the pending change
                        foreach (OrderRecord or in bookOrder.ChangeOrders)
                        {
                            if (or.OrderId == changeOrder.OrderId)
                            {
                                Log("Updating change, {0}, on book...", changeOrder.OrderId);
                                Merge(or, changeOrder);
                                return true;
                            }
                        }
                    }


                    // Changes are inserted at the front, so ChangeOrders runs newest first.
                    bookOrder.ChangeOrders.Insert(0, changeOrder);
                    _AddToHistory(bookOrder, changeOrder, raiseUpdate);

                    if (VerboseLogging) Log("Change order, {0}, added to book.", changeOrder.OrderId);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("OrderBook::AddChange: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Add an OrderRecord that represents a cancel of an existing order.
        protected virtual bool _AddCancel(OrderRecord cancelOrder, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if (m_orderBook.TryGetValue(cancelOrder.RefersToId, out bookOrder))
                {
                    // if there is a change or cancel pending we must find the
                    //  correct order record to update, otherwise we will
                    //  add it to the change records

                    if (bookOrder.IsChangeOrCancelPending)
                    {
                        // find the pending change
                        foreach (OrderRecord or in bookOrder.CancelOrders)
                        {
                            if (or.OrderId == cancelOrder.OrderId)
                            {
                                Log("Updating cancel, {0}, on book...", cancelOrder.OrderId);
                                Merge(or, cancelOrder);
                                return true;
                            }
                        }
                    }

                    // Cancels are also inserted at the front, newest first. Like changes, a repeat
                    // is merged only while something is pending.
                    bookOrder.CancelOrders.Insert(0, cancelOrder);
                    _AddToHistory(bookOrder, cancelOrder, raiseUpdate);

                    if (VerboseLogging) Log("Cancel order, {0}, added to book.", cancelOrder.OrderId);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("OrderBook::AddCancel: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Add an OrderRecord that represents a bust to an existing execution
        protected virtual bool _AddBust(OrderRecord bustOrder, bool raiseUpdate)
        {
            BookOrder bookOrder;
            if (m_orderBook.TryGetValue(bustOrder.OriginalOrderId, out bookOrder))
            {
                // the original order should already have the execution added in the book
                bool found = false;
                lock (bookOrder.Executions)
                {
                    foreach (var existingExecution in bookOrder.Executions)
                    {
                        if(existingExecution.OrderId == bustOrder.RefersToId)
                        {
                            found = true;
                            bookOrder.Executions.Remove(existingExecution);
                            break;
                        }
                    }
                }

                if (!found)
                {
                    Log("Failed to find execution from bust order, {0}.", bustOrder.OrderId);
                }

                _AddToHistory(bookOrder, bustOrder, raiseUpdate);

                if (VerboseLogging) Log("Bust for order, {0}, added to book.", bustOrder.RefersToId);
                return true;
            }
            return false;
        }

        // a block trade execution has been reported
        protected virtual bool _AddExecution(OrderRecord exchangeTradeOrder, bool raiseUpdate)
        {
            BookOrder bookOrder;
            if (m_orderBook.TryGetValue(exchangeTradeOrder.RefersToId, out bookOrder))
            {
                // The execution is added to Executions before history. An OnUpdate handler raised
                // here sees the new ExecutedVolume.
                lock (bookOrder.Executions)
                {
                    bookOrder.Executions.Add(exchangeTradeOrder);
                }
                _AddToHistory(bookOrder, exchangeTradeOrder, raiseUpdate);
                if (VerboseLogging) Log("Excecution for order, {0}, added to book.", exchangeTradeOrder.RefersToId);
                return true;
            }
            return false;
        }
        
        // add a block trade allocation to an order
        protected virtual bool _AddAllocation(OrderRecord userSubmitAllocation, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if (m_orderBook.TryGetValue(userSubmitAllocation.RefersToId, out bookOrder))
                {                   
                    bookOrder.Allocations.Add(userSubmitAllocation);
                    _AddToHistory(bookOrder, userSubmitAllocation, raiseUpdate);
                    if (VerboseLogging) Log("Allocation order, {0}, added to book.", userSubmitAllocation.OrderId);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("OrderBook::AddChange: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }        

        // Exchange has reported that the order/change/cancel has been rejected.
        protected virtual bool _RejectOrder(OrderRecord clerkReject, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if (m_orderBook.TryGetValue(clerkReject.OriginalOrderId, out bookOrder))
                {
                    _AddToHistory(bookOrder, clerkReject, raiseUpdate);
                    if (VerboseLogging)
                    {
                        // A reject whose RefersToId equals the original id is logged as an order
                        // reject, and any other as a cancel reject. Both are recorded the same
                        // way.
                        if (clerkReject.RefersToId == clerkReject.OriginalOrderId)
                        {
                            Log("Order, {0}, was rejected.", clerkReject.RefersToId);
                        }
                        else
                        {
                            Log("Cancel, {0}, was rejected.", clerkReject.RefersToId);
                        }
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log("OrderBook::_RejectOrder: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Exchange has reported that the order has been accepted
        protected virtual bool _AcceptOrder(OrderRecord exchangeAcceptOrder, bool raiseUpdate)
        {
            BookOrder bookOrder;
            if (m_orderBook.TryGetValue(exchangeAcceptOrder.OriginalOrderId, out bookOrder))
            {
                _AddToHistory(bookOrder, exchangeAcceptOrder, raiseUpdate);
                if (VerboseLogging) Log("Order, {0}, has been accepted.", exchangeAcceptOrder.RefersToId);
                return true;
            }
            return false;
        }

        // Exchange has reported that the change has been rejected
        protected virtual bool _RejectChange(OrderRecord clerkRejectOrder, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if (m_orderBook.TryGetValue(clerkRejectOrder.OriginalOrderId, out bookOrder))
                {
                    bool changeMatched = false;
                    foreach (var changeOrder in bookOrder.ChangeOrders)
                    {
                        if (clerkRejectOrder.RefersToId == changeOrder.OrderId)
                        {
                            changeMatched = true;
                            break;
                        }
                    }

                    if(!changeMatched)
                    {
                        // An unmatched change reject is thrown, logged in the catch, and rethrown
                        // only when ThrowExceptions is set. Otherwise the method returns false.
                        throw new InvalidOperationException(string.Format("Reject of change, {0}, could not be matched.", clerkRejectOrder.OrderId));
                    }

                    _AddToHistory(bookOrder, clerkRejectOrder, raiseUpdate);
                    if (VerboseLogging) Log("Charge order, {0}, was rejected.", clerkRejectOrder.OrderId);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("OrderBook::RejectChange: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Exchange has reported that the change has been accepted
        protected virtual bool _AcceptChange(OrderRecord exchangeAcceptOrder, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if (m_orderBook.TryGetValue(exchangeAcceptOrder.OriginalOrderId, out bookOrder))
                {
                    bool changeMatched = false;

                    foreach (var changeOrder in bookOrder.ChangeOrders)
                    {
                        if (exchangeAcceptOrder.RefersToId == changeOrder.OrderId)
                        {
                            changeMatched = true;
                            break;
                        }
                    }

                    if (!changeMatched)
                    {
                        throw new InvalidOperationException(string.Format("Accept of change, {0}, could not be matched.", exchangeAcceptOrder.OrderId));
                    }

                    if (VerboseLogging) Log("Change order, {0}, was accepted.", exchangeAcceptOrder.OrderId);

                    _AddToHistory(bookOrder, exchangeAcceptOrder, raiseUpdate);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("OrderBook::AcceptChange: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Exchange has reported that the cancel has been rejected.
        protected virtual bool _RejectCancel(OrderRecord clerkRejectOrder, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if (m_orderBook.TryGetValue(clerkRejectOrder.OriginalOrderId, out bookOrder))
                {
                    bool cancelMatched = false;
                    foreach (var cancelOrder in bookOrder.CancelOrders)
                    {
                        // A cancel reject is matched against the cancels' OriginalOrderId, not
                        // their OrderId, unlike the change checks above.
                        if (clerkRejectOrder.RefersToId == cancelOrder.OriginalOrderId)
                        {
                            cancelMatched = true;
                            break;
                        }
                    }

                    if (!cancelMatched)
                    {
                        throw new InvalidOperationException(string.Format("Reject of cancel, {0}, could not be matched.", clerkRejectOrder.OrderId));
                    }

                    _AddToHistory(bookOrder, clerkRejectOrder, raiseUpdate);
                    if (VerboseLogging) Log("Cancel order, {0}, was rejected.", clerkRejectOrder.OrderId);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("OrderBook::RejectCancel: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Exchange has reported that we have killed the order
        protected virtual bool _AcceptCancel(OrderRecord exchangeKillOrder, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if (m_orderBook.TryGetValue(exchangeKillOrder.OriginalOrderId, out bookOrder))
                {
                    _AddToHistory(bookOrder, exchangeKillOrder, raiseUpdate);
                    if (VerboseLogging) Log("Order, {0}, was killed by {1}.", exchangeKillOrder.OriginalOrderId, exchangeKillOrder.OrderId);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log("OrderBook::AcceptCancel: " + e.Message);
                if (ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Something happened and the order status has changed, i.e. LIVE -> DONE
        protected virtual bool _AddReportStatus(OrderRecord reportStatus, bool raiseUpdate)
        {
            try
            {
                BookOrder bookOrder;
                if(m_orderBook.TryGetValue(reportStatus.RefersToId, out bookOrder))
                {
                    _AddToHistory(bookOrder, reportStatus, raiseUpdate);
                    if(VerboseLogging) Log("ReportStatus order, {0}, added to book.", reportStatus.OrderId);
                    return true;
                }
            }
            catch(Exception e)
            {
                Log("OrderBook::AddReportStatus: " + e.Message);
                if(ThrowExceptions)
                {
                    throw e;
                }
            }
            return false;
        }

        // Every OrderRecord goes to the OrderBook's master record of the OrderBook.
        //  Add an OrderRecord to the history of an existing order in the book.
        protected virtual void _AddToHistory(BookOrder bookOrder, OrderRecord orderRecord, bool raiseUpdate)
        {
            bookOrder.OrderHistory.Add(orderRecord);

            if (OnUpdate != null && raiseUpdate)
            {
                OrderUpdateEventArgs args = new OrderUpdateEventArgs(orderRecord);
                OnUpdate(this, args);
            }
        }

        protected void Log(string message)
        {
            // When logging is disabled, messages are dropped before queueing rather than held.
            if (EnableLogging)
            {
                m_logQueue.Enqueue(message);
            }
        }

        protected void Log(string message, params object[] parameters)
        {
            // The message is passed through string.Format, so braces in text logged this way must
            // be escaped.
            Log(string.Format(message, parameters));
        }

        protected virtual void LogWorker()
        {
            bool run = true;
            do
            {
                // This blocks while logging is disabled. The thread then writes nothing, but
                // messages queued earlier stay queued until logging is enabled again. It only sees
                // a shutdown once it gets past this wait.
                m_loggingEvent.Wait();

                
                // The one-second wait on the shutdown event also paces the loop. While running,
                // the queue is drained about once a second. When shutdown is signalled, this pass
                // still drains and flushes whatever is queued before the loop exits.
                if (m_shutdownEvent.Wait(1000))
                {
                    run = false;
                }

                // IsEmpty and TryDequeue are checked separately because other threads may enqueue
                // at the same time. A failed dequeue is skipped, and the outer loop picks up
                // anything added later.
                while (!m_logQueue.IsEmpty)
                {
                    string message = null;
                    if (m_logQueue.TryDequeue(out message))
                    {
                        LogStream.WriteLine(message);
                    }
                }
                LogStream.Flush();
            } while (run);
            

        }


        #endregion

        #region Virtuals

        /// <summary>
        /// Allows access into the OrderBook to inspect the orders contained in it.
        /// </summary>
        public class BookOrder
        {
            public BookOrder(OrderRecord orderRecord)
            {
                this.Order = orderRecord;
                this.ChildOrders = new List<BookOrder>();
                this.ChangeOrders = new List<OrderRecord>();
                this.CancelOrders = new List<OrderRecord>();
                this.Executions = new List<OrderRecord>();
                this.Allocations = new List<OrderRecord>();
                this.OrderHistory = new List<OrderRecord>();
            }
            /// <summary>
            /// Returns the current order record of the book order.
            /// </summary>
            /// <value>The order record.</value>
            public OrderRecord Order { get; private set; }

            /// <summary>
            /// Child orders of the book order.
            /// </summary>
            public List<BookOrder> ChildOrders { get; private set; } 

            /// <summary>
            /// Any changes to the BookOrder.
            /// </summary>
            public List<OrderRecord> ChangeOrders { get; private set; }

            /// <summary>
            /// Any canceled records of the BookOrder.
            /// </summary>
            public List<OrderRecord> CancelOrders { get; private set; }

            public List<OrderRecord> Executions { get; private set; }

            public List<OrderRecord> Allocations { get; private set; }

            public List<OrderRecord> OrderHistory { get; private set; }

            /// <summary>
            /// Specifies if there are any pending changes or cancels for the order.
            /// </summary>
            public bool IsChangeOrCancelPending
            {
                // A change or cancel counts as pending only while its CurrentStatus is exactly
                // "PENDING", compared case-sensitively.
                get
                {
                    if (ChangeOrders.Count > 0)
                    {
                        foreach (var record in ChangeOrders)
                        {
                            if (record.CurrentStatus == "PENDING")
                            {
                                return true;
                            }
                        }
                    }

                    // same goes with cancels
                    if (CancelOrders.Count > 0)
                    {
                        foreach (var record in CancelOrders)
                        {
                            if (record.CurrentStatus == "PENDING")
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// Returns the total number of executed shares.
            /// </summary>
            public long ExecutedVolume
            {
                // Every execution must have a Volume, or Value throws. For example, executions of
                // 100 and 250 give 350.
                get
                {
                    long executedShares = 0;
                    lock (Executions)
                    {
                        foreach (var execution in Executions)
                        {
                            executedShares += execution.Volume.Value;
                        }
                    }

                    return executedShares;
                }
            }


            /// <summary>
            /// Returns the total number of remaining shares.
            /// </summary>
            public long RemainingVolume
            {
                get
                {
                    // This needs the order's Volume. An order of 1000 with 350 executed leaves
                    // 650. A bust does not add back to it.
                    return this.Order.Volume.Value - this.ExecutedVolume;
                }
            }


            /// <summary>
            /// Returns the average price of executions.
            /// </summary>
            public decimal AveragePrice
            {
                // This is weighted by volume. Fills of 100 at 10.00 and 300 at 11.00 give 10.75.
                get
                {
                    lock (Executions)
                    {
                        if (Executions.Count == 0)
                        {
                            return 0.0m;
                        }

                        decimal averagePrice = 0.0m;
                        long totalVolume = 0;
                        foreach (var execution in Executions)
                        {
                            averagePrice += execution.Price.Value.DecimalValue * execution.Volume.Value;
                            totalVolume += execution.Volume.Value;
                        }

                        return totalVolume == 0 ? 0.0m : averagePrice / totalVolume;
                    }
                }
            }


            /// <summary>
            /// Clears all orders from the BookOrder
            /// </summary>
            public void ClearOrder()
            {
                // Allocations and ChildOrders are not cleared here. After this, Order is null, so
                // DumpHistory and the volume properties throw.
                this.Order = null;
                this.ChangeOrders.Clear();
                this.CancelOrders.Clear();
                this.Executions.Clear();
                this.OrderHistory.Clear();
            }

            /// <summary>
            /// Dumps all records associated with the BookOrder to a string so that the history of the order can be viewed.
            /// </summary>
            /// <returns>A string containing the history of the object</returns>
            public string DumpHistory()
            {
                StringBuilder builder = new StringBuilder();
                // The header line is the current merged record. The lines that follow are every
                // record in arrival order, one per line with a tab indent.
                builder.AppendFormat("{0}: {1} {2}\n", this.Order.Type, this.Order.OrderId, this.Order.OriginalOrderId);
                foreach (var orderRecord in this.OrderHistory)
                {
                    builder.AppendFormat("\t{0}: {1} {2}\n", orderRecord.Type, orderRecord.OrderId, orderRecord.OriginalOrderId);
                }
                return builder.ToString();
            }
        }


        // Process all OrderRecords received by the order cache and 
        //  add them to the order book.
        protected virtual bool _PopulateBook(IEnumerable<OrderRecord> block, bool addToErrorQueue = true, bool raiseUpdate = true)
        {
            foreach (var orderRecord in block)
            {
                try
                {
                    switch (orderRecord.Type)
                    {
                        case OrderRecordTypes.UserSubmitCompoundOrder:
                        case OrderRecordTypes.UserSubmitStagedOrder:
                        case OrderRecordTypes.UserSubmitTradeReport:
                        case OrderRecordTypes.UserSubmitOrder:
                        case OrderRecordTypes.ForeignExecution:
                            BookOrder childOrder;
                            // _AddOrder never returns false here; on success childOrder is the
                            // BookOrder that is actually stored, new or existing.
                            if (!_AddOrder(orderRecord, out childOrder, raiseUpdate))
                            {
                                throw new InvalidOperationException("Failed to add order to book, " + orderRecord.OrderId);
                            }

                            // A child is linked to its parent only when it carries both a linked
                            // order id and a non-zero relationship. The parent must already be on
                            // the book, so parents have to arrive before their children in the
                            // feed.
                            var linkedOrderIdField = orderRecord.GetField(FieldInformation.GetFieldInformation("LINKED_ORDER_ID"));
                            if (linkedOrderIdField == null || linkedOrderIdField.StringValue == null)
                            {
                                break;
                            }

                            var linkedOrderRelationshipField = orderRecord.GetField(FieldInformation.GetFieldInformation("LINKED_ORDER_RELATIONSHIP"));
                            if (linkedOrderRelationshipField == null || linkedOrderRelationshipField.IntValue == 0)
                            {
                                break;
                            }

                            BookOrder parentOrder;
                            if (!FindOrder(linkedOrderIdField.StringValue, out parentOrder))
                            {
                                throw new InvalidOperationException("Failed to find the parent compound order for, " + orderRecord.OrderId);
                            }

                            parentOrder.ChildOrders.Add(childOrder);
                            break;

                        case OrderRecordTypes.UserSubmitChange:
                            if (!_AddChange(orderRecord, raiseUpdate))
                            {
                                throw new InvalidOperationException("Failed to add change to book for order, " + orderRecord.OriginalOrderId);
                            }
                            break;

                        case OrderRecordTypes.UserSubmitCancel:
                            if (!_AddCancel(orderRecord, raiseUpdate))
                            {
                                throw new InvalidOperationException("Failed to add cancel to book for order, " + orderRecord.OriginalOrderId);
                            }
                            break;

                        case OrderRecordTypes.ClerkAccept:
                        case OrderRecordTypes.ExchangeAcceptOrder:
                            // An accept is tried first as an accept of the order itself, then as
                            // an accept of a change. _AcceptOrder succeeds whenever
                            // OriginalOrderId is on the book, so _AcceptChange runs only when the
                            // original order is absent.
                            if (!(_AcceptOrder(orderRecord, raiseUpdate) || _AcceptChange(orderRecord, raiseUpdate)))
                            {
                                throw new InvalidOperationException("ExchangeAccept received for unknown order or change order, " + orderRecord.OriginalOrderId);
                            }
                            break;


                        case OrderRecordTypes.ExchangeTradeOrder:
                            if (!_AddExecution(orderRecord, raiseUpdate))
                            {
                                throw new InvalidOperationException("Failed to add execution to order, " + orderRecord.RefersToId);
                            }
                            break;


                        case OrderRecordTypes.ClerkReject:
                            // A reject works the same way: first as a reject of the order, then as
                            // a reject of a change. The change path is reached only when
                            // _RejectOrder returns false.
                            if (!(_RejectOrder(orderRecord, raiseUpdate) || _RejectChange(orderRecord, raiseUpdate)))
                            {
                                throw new InvalidOperationException("ClerkReject received on an unknown order or change order, " + orderRecord.OriginalOrderId);
                            }
                            break;


                        case OrderRecordTypes.ExchangeKillOrder:
                            if (!_AcceptCancel(orderRecord, raiseUpdate))
                            {
                                throw new InvalidOperationException("Failed to kill order, " + orderRecord.OriginalOrderId);
                            }
                            break;

                        case OrderRecordTypes.UserSubmitAllocation:
                        case OrderRecordTypes.UserSubmitAllocationEx:
                            if (!_AddAllocation(orderRecord, raiseUpdate))
                            {
                                throw new InvalidOperationException("Failed to add allocation to order, " + orderRecord.RefersToId);
                            }
                            break;

                        case OrderRecordTypes.UserSubmitBust:
                            if (!_AddBust(orderRecord, raiseUpdate))
                            {
                                throw new InvalidOperationException("Failed to add bust to order, " + orderRecord.RefersToId);
                            }
                            break;

                        case OrderRecordTypes.OvernightPosition:
                            break;
                        case OrderRecordTypes.UserSubmitStatus:
                            break;
                        case OrderRecordTypes.ExchangeReportStatus:
                            break;
                        case OrderRecordTypes.UserCreateBulkOrder:
                            break;
                        case OrderRecordTypes.AddChildOrder:
                            break;
                        case OrderRecordTypes.RemoveChildOrder:
                            break;
                        case OrderRecordTypes.UserClaimStagedOrder:
                            break;
                        case OrderRecordTypes.UserSubmitRFQ:
                            break;
                        case OrderRecordTypes.ExchangeQuote:
                            break;
                        case OrderRecordTypes.UserCancelRFQ:
                            break;
                        case OrderRecordTypes.UserSubmitShortVolume:
                            break;
                        case OrderRecordTypes.UserSubmitIndicationOfInterest:
                            break;
                        case OrderRecordTypes.ExchangeBustOrder:
                            break;
                        case OrderRecordTypes.StagedOrderStepout:
                            break;
                        case OrderRecordTypes.UserSubmitCancelAll:
                            break;
                        default:
                            Log("Unknown event type received, " + orderRecord.Type);
                            break;
                    }
                
                }
                catch (InvalidOperationException ioe)
                {
                    Log("OrderBook::_PopulateBook: {0}", ioe.Message);
                }
                catch
                {
                    throw;
                }
            }

            // This always returns true once the loop completes, so IsPopulated reflects that the
            // block was processed, not that every record was applied.
            return true;
        }

        /// <summary>
        /// Populates the OrderBook with current orders.
        /// </summary>
        /// <param name="repopulateBook">Set to true to clear the OrderBook and repopulate it from scratch.</param>
        /// <param name="timeToWait">Sets a timeout, in milliseconds, on the call to populate the OrderBook.  By default this call will
        /// block until the OrderBook has been fully populated.</param>
        /// <returns>True when the request is completed.  True if the OrderBook was successfully populated, false if the request timed out.</returns>
        public virtual bool PopulateBook(bool repopulateBook = false, int? timeToWait = int.MaxValue)
        {
            try
            {
                // A second populate without repopulateBook is refused. When ThrowExceptions is
                // false it is only logged, and false is returned.
                if (IsPopulated && !repopulateBook)
                {
                    throw new InvalidOperationException("The order book has already been populated.");
                }

                // Check if we need to empty the current queue
                if (repopulateBook)
                {
                    // The book is cleared before re-querying, so lookups return nothing until the
                    // new response arrives.
                    this.ClearBook();
                }

                Log("Attempting to populate order book.");

                // Allows us to check if the book is finished populating.
                m_orderEvent.Reset();

                // This is applied at every request, so a change to PopulateOnlyLiveAndPending
                // takes effect only on the next populate.
                m_orderCache.OnlyRequestLiveOrPending = this.PopulateOnlyLiveAndPending;

                // Start is used for the first query and ReQuery for later ones, so repopulateBook
                // must be true once the cache has been started.
                if (repopulateBook)
                {
                    // Querying for orders again...
                    m_orderCache.ReQuery();
                }
                else
                {
                    // Query for orders for the first time.
                    m_orderCache.Start();
                }
                
                // A null timeout returns at once with the current IsPopulated, normally false. The
                // default int.MaxValue waits about 24.8 days, so in practice it blocks until the
                // response arrives.
                if(timeToWait != null)
                {
                    // The result of WaitOne is ignored; a timeout shows up only as IsPopulated
                    // still being false.
                    m_orderEvent.WaitOne(timeToWait.Value);
                }

                // _PopulateBook is run as an event now, and is entirely asynchronous.

                return IsPopulated;
            }
            catch (Exception e)
            {
                Log("OrderBook::PopulateBook: " + e.Message);
                if (ThrowExceptions)
                {
                    throw;
                }
                return false;
            }

        }


        /// <summary>
        /// Sets the default timeout to use when populating the OrderBook.  
        /// 
        /// Infinite timeout by default.
        /// </summary>
        public int PopulateTimeout { get; set;  }
        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            // Signal any logging threads to shut down and flush the buffer
            m_shutdownEvent.Set();
            m_loggingEvent.Set();
            this.ClearBook();
            // The order cache is disposed after the book is cleared. Any block still being
            // delivered may find an empty book.
            m_orderCache.Dispose();
        }

        #endregion
    }
}
