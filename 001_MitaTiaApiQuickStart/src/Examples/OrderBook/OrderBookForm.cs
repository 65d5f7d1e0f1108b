/*
 * Shows a trading order book in a Windows Forms window: a tree of bank, branch, customer and
 * deposit accounts beside a grid of the orders for the selected node, with forms to submit new
 * orders and to change or cancel existing ones. A timer drives a state machine: its first tick
 * starts loading the order book, populate-complete events move the form to Loaded, and later ticks
 * drain the update queue. Order-book updates may arrive on any thread, so they are only queued
 * there and applied on the UI thread by GetRecords. The checkbox triggers a full reload, during
 * which updates are unsubscribed and controls stay disabled.
 */
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Deposit;
using MitaTia.Api.Domain.Order;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using static MitaTia.Api.Domain.Order.OrderBuilder;

namespace MitaTiaApiQuickStart.Examples.OrderBook
{
    public partial class OrderBookForm : Form
    {
        /// <summary>
        /// Lifecycle of the form: Initializing until the first timer tick, Loading until the first
        /// populate completes, Loaded while live, Reloading during a repopulate, and Closed after
        /// the form closes.
        /// </summary>
        enum State
        {
            Initializing,
            Loading,
            Loaded,
            Reloading,
            Closed
        }

        /// <summary>
        /// Set while ChangeView is running so that nested calls made during a redraw return at
        /// once.
        /// </summary>
        bool _inChangeView;

        /// <summary>
        /// Order cache created in BeginInitialLoad; it is the target of every new, change and
        /// cancel submission.
        /// </summary>
        OrderCache m_orderCache;
        /// <summary>
        /// Filled by OrderBook_OnUpdate on any thread and drained on the UI thread by GetRecords,
        /// so the two never touch the grid together.
        /// </summary>
        ConcurrentQueue<OrderRecord> m_updateQueue;
        /// <summary>
        /// The list the grid is bound to; PutOrderBookOnScreen replaces it and GetRecords appends
        /// to the current one.
        /// </summary>
        BindingList<OrderRecord> m_orders;
        /// <summary>
        /// Null until the first timer tick, which is why OnFormClosed uses a null-conditional
        /// Dispose.
        /// </summary>
        MitaTia.Api.Domain.Order.OrderBook m_orderBook;
        Timer m_timer;
        /// <summary>
        /// Read from the populate-complete callback, which may run off the UI thread, and written
        /// on the UI thread.
        /// </summary>
        State _state;

        public OrderBookForm()
        {
            InitializeComponent();
        }

        void MainForm_Load(object sender, EventArgs e)
        {
            lblStatus.Text = "Initializing...";
            // No load starts here; the first timer tick sees Initializing and calls
            // BeginInitialLoad.
            _state = State.Initializing;

            // Keeps the user from touching the tree, view choices or checkbox before any data
            // exists.
            DoEnable(false);

            //It takes a little time to retrieve all of the data, so set up a timer to do that
            m_timer = new Timer();
            m_timer.Interval = 2000;    // wait briefly - this will let the form display
            m_timer.Tick += Timer_Tick;
            m_timer.Start();
        }

        /// <summary>
        /// Creates the collections, the order book and the order cache, then starts an asynchronous
        /// populate whose completion is reported by m_orderBook_OnPopulateComplete.
        /// </summary>
        private void BeginInitialLoad()
        {
            // Both the order book and the order cache depend on the running application, so
            // loading stops with an exception if it is missing.
            if (ToolkitApp.TheApp == null)
                throw new ApplicationException("No ToolkitApp found -- you must have a live ToolkitApp before creating an OrderBook");

            DoEnable(false);

            m_orders = new BindingList<OrderRecord>();
            m_updateQueue = new ConcurrentQueue<OrderRecord>();

            m_orderBook = new MitaTia.Api.Domain.Order.OrderBook();
            // The first load always fetches only live and pending orders, matching the checkbox,
            // which starts out checked.
            m_orderBook.PopulateOnlyLiveAndPending = true;
            m_orderCache = new OrderCache(ToolkitApp.TheApp);
            m_orderCache.OnlyForSending = true;
            m_orderCache.Start();

            // The handler is attached before PopulateBook so that a completion raised early is not
            // missed.
            m_orderBook.OnPopulateComplete += m_orderBook_OnPopulateComplete;
            m_orderBook.PopulateBook(false);
        }

        //Can be called on any thread
        private void m_orderBook_OnPopulateComplete(object sender, EventArgs e)
        {
            // Invoke blocks until the UI thread has run the method, so the tree and grid are only
            // touched there; the state decides which end step runs.
            if (_state == State.Loading)
                Invoke(new Action(EndInitialLoad));

            if (_state == State.Reloading)
                Invoke(new Action(EndReload));
        }

        //Called once the order book is fully in memory
        private void EndInitialLoad()
        {
            // Setting Loaded here lets later timer ticks start draining queued updates through
            // GetRecords.
            _state = State.Loaded;

            lblStatus.Text = "Order book loaded OK.";

            //We can reasonably assume that all account info is in the order book since an account
            //that doesn't have any orders is an edge case that we don't expect to deal with in this example
            //There are 2 ways we could acquire the account list:
            // From the Order Book snapshot 
            // Pull it from the Deposits Snapshot
            // In either case, we have to convert elements in the list to the
            // Deposit Row
            //
            IEnumerable<ExtensibleRecord> depositRows = m_orderBook.Orders
                .Select(bookOrder =>
                    new ExtensibleRecord(
                        new Row(
                            bookOrder.Order.GetField(FieldInformation.GetFieldInformation("BANK")),
                            bookOrder.Order.GetField(FieldInformation.GetFieldInformation("BRANCH")),
                            bookOrder.Order.GetField(FieldInformation.GetFieldInformation("CUSTOMER")),
                            bookOrder.Order.GetField(FieldInformation.GetFieldInformation("DEPOSIT"))
                            )
                        )
                    );

            //Populate the accounts tree
            BuildAccountTree(m_orderBook.Accounts.ToArray());
            // Each row is wrapped in an ExtensibleRecord because BuildAccountTree converts records
            // back to rows to read the four account names; repeats collapse onto existing nodes.
            BuildAccountTree(depositRows);

            //We now know we have everything in the Order book.

            //Let's start listening for updates since the order book will update asynchronously
            m_orderBook.OnUpdate += OrderBook_OnUpdate;

            //And update the screen
            PutOrderBookOnScreen();

            // Enabled last, after the tree has a selection, so the New Order button state can be
            // worked out from it.
            DoEnable(true);
        }

        /// <summary>
        /// Unsubscribing before PopulateBook(true) keeps updates from being queued against a book
        /// being rebuilt; the timer also ignores the queue while the state is Reloading.
        /// </summary>
        private void BeginReload()
        {
            DoEnable(false);

            //While we're reloading, stop receiving updates until the load is done
            m_orderBook.OnUpdate -= OrderBook_OnUpdate;
            _state = State.Reloading;
            lblStatus.Text = "RELOADING ORDER BOOK";

            //Refresh the order book (on the ToolkitApp Thread)
            m_orderBook.PopulateBook(true);
        }

        /// <summary>
        /// Runs on the UI thread via Invoke; updates resume only now and the grid is rebuilt from
        /// the refreshed book.
        /// </summary>
        private void EndReload()
        {
            _state = State.Loaded;
            m_orderBook.OnUpdate += OrderBook_OnUpdate;

            lblStatus.Text = "Order book reloaded OK.";

            //Put the order book on the screen
            PutOrderBookOnScreen();

            DoEnable(true);
        }

        /// <summary>
        /// Sets the enabled state of every interactive control at once; a closed form forces
        /// everything off whatever is passed in.
        /// </summary>
        void DoEnable(bool enabled)
        {
            if (_state == State.Closed)
                enabled = false;

            m_accountsTreeView.Enabled = enabled;
            _summaryRadioButton.Enabled = enabled;
            _detailedRadioButton.Enabled = enabled;
            m_livePendingCheckBox.Enabled = enabled;

            // New Order needs a deposit-level node because NewOrder needs all four account parts.
            _newOrderButton.Enabled = enabled && m_accountsTreeView.SelectedNode != null && m_accountsTreeView.SelectedNode.Level == (int)OrderBookNodeLevel.Leaf;
        }

        // Can be called from any thread
        void OrderBook_OnUpdate(object sender, MitaTia.Api.Domain.Order.OrderBook.OrderUpdateEventArgs e)
        {
                // Only queues the record; touching controls here could happen on a thread other
                // than the UI thread.
                m_updateQueue.Enqueue(e.Order);
        }

        // Repeated calls to things like TreeNodeCollection.ContainsKey can be slow, so we may need to do something smarter here
        void Timer_Tick(object sender, EventArgs e)
        {
            //Ensure we're on the UI Thread
            if (InvokeRequired)
            {
                // BeginInvoke posts the same call to the UI thread and returns without waiting.
                BeginInvoke(new Action<object, EventArgs>(Timer_Tick), sender, e);
                return;
            }

            // The first tick moves the form from Initializing to Loading; because the state is
            // then Loading, the Loaded check below does not run on this tick.
            if (_state == State.Initializing)
            {
                _state = State.Loading;
                lblStatus.Text = "LOADING ORDER BOOK...";
                BeginInitialLoad();
            }

            else if (_state == State.Loading || _state == State.Reloading)
            {
                return;   // Don't do anything until the load completes
            }

            // Every tick after a load or reload has finished, every two seconds, drains whatever
            // updates have queued up.
            if (_state == State.Loaded)
                GetRecords();
        }

        /// <summary>
        /// Merges account rows into a four-level tree keyed by name: bank, branch, customer and
        /// deposit. Each name is used as both the node key and its text, and ContainsKey checks at
        /// each level keep an account already present from being added twice. For a row
        /// B1/BR1/C1/D1 with only B1 present, the branch, customer and deposit nodes are created in
        /// one chain under B1.
        /// </summary>
        void BuildAccountTree(IEnumerable<ExtensibleRecord> rows)
        {
            foreach (ExtensibleRecord record in rows)
            {
                DepositRecord depositRecord = new DepositRecord((IRow)record.ToRow());

                if (m_accountsTreeView.Nodes.ContainsKey(depositRecord.Bank))
                {
                    TreeNode bank = m_accountsTreeView.Nodes[depositRecord.Bank];
                    if (bank.Nodes.ContainsKey(depositRecord.Branch))
                    {
                        TreeNode branch = bank.Nodes[depositRecord.Branch];
                        if (branch.Nodes.ContainsKey(depositRecord.Customer))
                        {
                            TreeNode customer = branch.Nodes[depositRecord.Customer];
                            if (!customer.Nodes.ContainsKey(depositRecord.Deposit))
                                customer.Nodes.Add(depositRecord.Deposit, depositRecord.Deposit);
                        }
                        else
                        {
                            branch.Nodes.Add(depositRecord.Customer, depositRecord.Customer).Nodes.Add(depositRecord.Deposit, depositRecord.Deposit);
                        }
                    }
                    else
                    {
                        bank.Nodes.Add(depositRecord.Branch, depositRecord.Branch).Nodes.Add(depositRecord.Customer, depositRecord.Customer).Nodes.Add(depositRecord.Deposit, depositRecord.Deposit);
                    }
                }
                else
                {
                    // Nodes.Add returns the new node, so each chained Add nests the next level
                    // under the one just created.
                    m_accountsTreeView.Nodes.Add(depositRecord.Bank, depositRecord.Bank).Nodes.Add(depositRecord.Branch, depositRecord.Branch).Nodes.Add(depositRecord.Customer, depositRecord.Customer).Nodes.Add(depositRecord.Deposit, depositRecord.Deposit);
                }
            }

            // Selecting a node from code raises AfterSelect, which redraws the grid for that node.
            if (m_accountsTreeView.SelectedNode == null && m_accountsTreeView.Nodes.Count > 0)
                m_accountsTreeView.SelectedNode = m_accountsTreeView.Nodes[0];
        }

        // This is called whenever something changes in the order book
        void PutOrderBookOnScreen()
        {
            // With no accounts there is nothing to select, so the grid is left as it was.
            if (m_accountsTreeView.Nodes.Count == 0)
                return;

            //Determine the user's node selection
            var node = m_accountsTreeView.SelectedNode != null ? m_accountsTreeView.SelectedNode : m_accountsTreeView.Nodes[0];

            // The query stays lazy and is built up in steps: account filter, then status filter,
            // then type filter; it is only run when copied into the list below.
            IEnumerable<OrderRecord> query = null;

            // Detailed view flattens each book order's OrderHistory so every history entry becomes
            // its own row; summary view takes only each book order's current Order.
            if (_detailedRadioButton.Checked)
            {
                // The node depth decides how many ancestor names must match: the bank alone for a
                // root, up to bank, branch, customer and deposit for a leaf.
                switch (node.Level)
                {
                    case (int)OrderBookNodeLevel.Account_BBCD:
                        query = m_orderBook.Orders
                            .SelectMany(bookOrder => bookOrder.OrderHistory, (bookOrder, order) => new { bookOrder, order })
                            .Where(a => a.bookOrder.Order.Bank == node.Text)
                            .Select(a => a.order);
                        break;
                    case (int)OrderBookNodeLevel.Account_BBCD_Branch:
                        query = m_orderBook.Orders
                            .SelectMany(bookOrder => bookOrder.OrderHistory, (bookOrder, order) => new { bookOrder, order })
                            .Where(a => 
                                a.bookOrder.Order.Bank == node.Parent.Text 
                                && a.bookOrder.Order.Branch == node.Text)
                            .Select(a => a.order);
                        break;
                    case (int)OrderBookNodeLevel.Account_BBCD_Branch_Customer:
                        query = m_orderBook.Orders
                            .SelectMany(bookOrder => bookOrder.OrderHistory, (bookOrder, order) => new { bookOrder, order })
                            .Where(a => 
                                a.bookOrder.Order.Bank == node.Parent.Parent.Text 
                                && a.bookOrder.Order.Branch == node.Parent.Text 
                                && a.bookOrder.Order.Customer == node.Text)
                            .Select(a => a.order);
                        break;
                    case (int)OrderBookNodeLevel.Leaf:
                        query = m_orderBook.Orders
                            .SelectMany(bookOrder => bookOrder.OrderHistory, (bookOrder, order) => new { bookOrder, order })
                            .Where(a => 
                                a.bookOrder.Order.Bank == node.Parent.Parent.Parent.Text 
                                && a.bookOrder.Order.Branch == node.Parent.Parent.Text 
                                && a.bookOrder.Order.Customer == node.Parent.Text 
                                && a.bookOrder.Order.Deposit == node.Text)
                            .Select(a => a.order);
                        break;
                    default:
                        throw new Exception("Invalid BBCD selected.");
                }

            }
            else
            {
                switch (node.Level)
                {
                    case (int)OrderBookNodeLevel.Account_BBCD:
                        query = m_orderBook.Orders
                            .Where(bookOrder => bookOrder.Order.Bank == node.Text)
                            .Select(bookOrder => bookOrder.Order);
                        break;
                    case (int)OrderBookNodeLevel.Account_BBCD_Branch:
                        query = m_orderBook.Orders
                            .Where(bookOrder => 
                                bookOrder.Order.Bank == node.Parent.Text 
                                && bookOrder.Order.Branch == node.Text)
                            .Select(bookOrder => bookOrder.Order);
                        break;
                    case (int)OrderBookNodeLevel.Account_BBCD_Branch_Customer:
                        query = m_orderBook.Orders
                            .Where(bookOrder => 
                                bookOrder.Order.Bank == node.Parent.Parent.Text 
                                && bookOrder.Order.Branch == node.Parent.Text 
                                && bookOrder.Order.Customer == node.Text)
                            .Select(bookOrder => bookOrder.Order);
                        break;
                    case (int)OrderBookNodeLevel.Leaf:
                        query = m_orderBook.Orders
                            .Where(bookOrder => 
                                bookOrder.Order.Bank == node.Parent.Parent.Parent.Text
                                && bookOrder.Order.Branch == node.Parent.Parent.Text
                                && bookOrder.Order.Customer == node.Parent.Text 
                                && bookOrder.Order.Deposit == node.Text)
                            .Select(bookOrder => bookOrder.Order);
                        break;
                    default:
                        throw new Exception("Invalid BBCD selected.");
                }

            }

            // Status is compared as an exact string, so only records whose CurrentStatus is
            // exactly LIVE or PENDING pass.
            if (m_livePendingCheckBox.Checked)
            {
                query = query.Where(bookOrder => (bookOrder.CurrentStatus == "LIVE" || bookOrder.CurrentStatus == "PENDING"));
            }

            //Filter query for summary view
            if (_summaryRadioButton.Checked)
            {
                // Summary view keeps only records of type UserSubmitOrder.
                query = query.Where(bookOrder => bookOrder.Type == "UserSubmitOrder");
            }

            //Display
            m_ordersGrid.DataSource = m_orders = new BindingList<OrderRecord>(new List<OrderRecord>(query));

            //Choose what columns to display in our grid
            foreach (DataGridViewColumn column in m_ordersGrid.Columns)
            {
                // Hides every column generated from the record's properties except the nine listed
                // below.
                switch (column.Name)
                {
                    case "OrderId":
                    case "Type":
                    case "Buyorsell":
                    case "DispName":
                    case "Volume":
                    case "VolumeTraded":
                    case "Price":
                    case "CurrentStatus":
                    case "Reason":
                        //leave visible
                        break;
                    default:
                        column.Visible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Applies every queued update on the UI thread: each record first extends the account
        /// tree, then is dropped unless it belongs to the selected account and passes the same view
        /// and status filters used by PutOrderBookOnScreen.
        /// </summary>
        void GetRecords()
        {
            OrderRecord orderRecord;

            while( m_updateQueue.TryDequeue(out orderRecord) )
            {
                // Run before the account check so that accounts first seen in an update still
                // appear in the tree even when another node is selected.
                BuildAccountTree(new[] { new ExtensibleRecord(orderRecord.ToRow()) });

                if (!IsInSelectedAccount(orderRecord))
                    continue;

                if (_detailedRadioButton.Checked)
                {
                    // Counts the grid rows up to the end of the first group of rows that share
                    // this record's OriginalOrderId.
                    int gridIndex = 0;
                    bool firstOriginalOrderFound = false;

                    foreach (OrderRecord order in m_orders)
                    {
                        if (order.OriginalOrderId == orderRecord.OriginalOrderId)
                            firstOriginalOrderFound = true;

                        if (order.OriginalOrderId != orderRecord.OriginalOrderId && firstOriginalOrderFound)
                            break;

                        gridIndex += 1;
                    }

                    // When the checkbox is checked, only records now LIVE or PENDING reach the
                    // grid; others are skipped without being removed from it.
                    if (m_livePendingCheckBox.Checked)
                    {
                        if (orderRecord.CurrentStatus == "LIVE" || orderRecord.CurrentStatus == "PENDING")
                        {
                            // Only update grid if we need to see this order
                            UpdateGrid(orderRecord);
                        }
                    }
                    else
                    {
                        UpdateGrid(orderRecord);
                    }
                }
                else
                {
                    if (orderRecord.Type == "UserSubmitOrder")
                    {
                        if (m_livePendingCheckBox.Checked)
                        {
                            if (orderRecord.CurrentStatus == "LIVE" || orderRecord.CurrentStatus == "PENDING")
                            {
                                // Only update grid if we need to see this order
                                UpdateGrid(orderRecord);
                            }
                        }
                        else
                        {
                            UpdateGrid(orderRecord);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the record as a new row if the list does not hold it; otherwise repaints its row if
        /// visible. Whether an update matches an existing row depends on how OrderRecord defines
        /// equality.
        /// </summary>
        private void UpdateGrid(OrderRecord orderRecord)
        {
            if (!m_orders.Contains(orderRecord))
            {
                m_orders.Add(orderRecord);
                return;
            }

            var rowIndex = m_orders.IndexOf(orderRecord);
            // Only rows on screen are invalidated, so off-screen rows pick up new values when they
            // are next painted.
            if (rowIndex > -1 && m_ordersGrid.Rows[rowIndex].Displayed)
                m_ordersGrid.InvalidateRow(rowIndex);
        }

        /// <summary>
        /// Walks from the selected node up to the root, comparing each node's text with the record
        /// field at that node's depth: 0 bank, 1 branch, 2 customer, 3 deposit. For a customer node
        /// C1 under BR1 under B1, a record matches only with Customer C1, Branch BR1 and Bank B1;
        /// its Deposit is not checked.
        /// </summary>
        private bool IsInSelectedAccount(OrderRecord orderRecord)
        {
            var node = m_accountsTreeView.SelectedNode;
            // With nothing selected, no update counts as belonging to the view.
            if (node == null)
                return false;
            string[] fields = { orderRecord.Bank, orderRecord.Branch, orderRecord.Customer, orderRecord.Deposit };
            for (; node != null; node = node.Parent)
                if (fields[node.Level] != node.Text)
                    return false;
            return true;
        }

        /// <summary>
        /// Rebuilds the grid for the current selection and view; the flag only blocks nested calls,
        /// so each radio button's CheckedChanged still runs its own redraw in turn.
        /// </summary>
        void ChangeView(object sender, EventArgs e)
        {
            if (_inChangeView)
                return;

            try
            {
                _inChangeView = true;
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                PutOrderBookOnScreen();
            }
            finally
            {
                // Reset in finally so an exception from PutOrderBookOnScreen, such as an unknown
                // node depth, does not leave the flag set or the wait cursor showing.
                _inChangeView = false;
                this.Cursor = System.Windows.Forms.Cursors.Default;

            }
        }

        void Accounts_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Updates only the New Order button instead of calling DoEnable, since the other
            // controls are already enabled when a selection can be made.
            _newOrderButton.Enabled = e.Node.Level == (int)OrderBookNodeLevel.Leaf;
            ChangeView(null, EventArgs.Empty);
        }

        void NewOrder(object sender, EventArgs e)
        {
            if (m_accountsTreeView.SelectedNode == null)
            {
                MessageBox.Show(this, "No account selected", "Error");
                return;
            }

            // The full path joins node texts with the tree's separator, so a deposit node like
            // B1\BR1\C1\D1 yields four parts; empty parts are dropped.
            string[] parts = m_accountsTreeView.SelectedNode.FullPath.Split(new string[] { m_accountsTreeView.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);

            // Fewer than four parts means a bank, branch or customer node is selected.
            if (parts.Length != 4)
            {
                MessageBox.Show(this, "Please select an individual account, not a bank, branch, or customer.", "Error");
                return;
            }

            OrderForm orderForm = new OrderForm();
            orderForm.Mode = OrderForm.OrderMode.New;

            if (orderForm.ShowDialog(this) == DialogResult.OK)
            {
                // Initiate order
                OrderBuilder builder = new OrderBuilder(m_orderCache);
                // The parts are in tree order, so they map to bank, branch, customer and deposit.
                builder.SetAccount(parts[0], parts[1], parts[2], parts[3], OrderBuilder.AccountType.Cash);
                // Any side other than "Buy" or "Sell" is sent as SELLSHORT.
                builder.SetBuySell(orderForm.Side == "Buy" ? BuySell.BUY : orderForm.Side == "Sell" ? BuySell.SELL : BuySell.SELLSHORT);
                // Every order from this form is a day order with the cash account type, routed to
                // DEMO on the NAS exchange as a stock.
                builder.SetExpiration(OrderBuilder.Expiration.DAY);
                builder.SetGoodFrom(DateTime.Now);
                if (orderForm.IsLimit)
                    builder.SetPriceLimit(new Price(orderForm.Price));
                else
                    builder.SetPriceMarket();
                builder.SetRoute("DEMO");
                builder.SetSymbol(orderForm.Symbol, "NAS", OrderBuilder.SecurityType.STOCK);
                // int.Parse throws FormatException if the entered volume is not a whole number.
                builder.SetVolume(int.Parse(orderForm.Volume));
                m_orderCache.SubmitOrder(builder);
            }
        }

        /// <summary>
        /// Opens the order form for the double-clicked row, prefilled from its bound record; a
        /// negative row index means the click was not on a data row.
        /// </summary>
        void ViewChangeOrder(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            // DataBoundItem is the OrderRecord bound to that row in m_orders.
            var record = ((OrderRecord)m_ordersGrid.Rows[e.RowIndex].DataBoundItem);

            OrderForm orderForm = new OrderForm();
            orderForm.Symbol = record.DispName;
            orderForm.Side = record.Buyorsell;
            orderForm.Volume = record.Volume.ToString();
            // Only AsEntered price types are treated as limit orders, and only they fill in the
            // price field.
            orderForm.IsLimit = record.PriceType == "AsEntered";
            if (orderForm.IsLimit)
                orderForm.Price = record.Price.Value.DecimalValue.ToString();
            // Only LIVE orders open in Change mode; any other status opens in View mode.
            if (record.CurrentStatus == "LIVE")
                orderForm.Mode = OrderForm.OrderMode.Change;
            else
                orderForm.Mode = OrderForm.OrderMode.View;

            // OK submits a change and Abort ("Cancel Order") submits a cancel of the order. Any
            // other dialog result, such as the Cancel of a closed window, does nothing.
            var result = orderForm.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                // Change order
                ChangeBuilder builder = new ChangeBuilder(m_orderCache, record);
                builder.SetVolume(int.Parse(orderForm.Volume));
                if (orderForm.IsLimit)
                    builder.SetPriceLimit(new Price(orderForm.Price.ToString()));
                else
                    builder.SetPriceMarket();
                m_orderCache.SubmitChange(builder);
            }
            else if (result == DialogResult.Abort)
            {
                //cancel
                CancelBuilder builder = new CancelBuilder(record, false);
                m_orderCache.SubmitCancel(builder);
            }
        }

        /// <summary>
        /// Switching the checkbox reloads the book with the matching populate filter instead of
        /// only refiltering the grid; clearing the list first empties the grid while the reload
        /// runs.
        /// </summary>
        void RefreshOrderBook(object sender, EventArgs e)
        {
            m_orders.Clear();
            m_orderBook.PopulateOnlyLiveAndPending = m_livePendingCheckBox.Checked;
            BeginReload();
        }

        void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // The Closed check makes disposal happen at most once, and Closed also keeps DoEnable
            // from turning controls back on.
            if (_state != State.Closed)
            {
                m_orderBook?.Dispose();
                _state = State.Closed;
            }
        }

    }
}
