/*
 * Subscribes to the position feed through one PositionTable and keeps one AggregatePosition per
 * bank/branch/customer/deposit/symbol. Each incoming record updates its aggregate, and
 * OnAggregatePosition is raised for it. Start must be called before any data flows; further calls
 * are ignored while a table exists. A lock guards the aggregate dictionary so that GetAll can copy
 * it while updates arrive. OnLive and OnDead relay the table's state, and Dispose releases the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MitaTia.Api.Application;

namespace MitaTia.Api.Domain.Position
{
    public class PositionCache : IDisposable
    {
        private PositionTable _table;
        private ToolkitApp _app;
        private string _machine;
        
        private object _lock = new object();
        /// <summary>
        /// Keys are the five identifying strings joined with dots, built in GetPos.
        /// </summary>
        private Dictionary<string, AggregatePosition> _aggs = new Dictionary<string, AggregatePosition>();
        public event EventHandler<AggregatePositionEventArgs> OnAggregatePosition;
        public event EventHandler<EventArgs> OnLive;
        public event EventHandler<EventArgs> OnDead;

        public PositionCache(ToolkitApp app)
        {
            _app = app;
        }

        public PositionCache(ToolkitApp app, string machine)
        {
            _app = app;
            _machine = machine;
        }

        public void Start()
        {
            Start(null);
        }

        /// <summary>
        /// Handlers are attached before the table is started, so data that arrives as soon as it
        /// starts still reaches the cache.
        /// </summary>
        public void Start(Form form)
        {
            if (_table == null)
            {
                _table = new PositionTable(_app, _machine);
                _table.WantData(_table.TqlForPositions(), true, true);
                _table.OnDead += new EventHandler<EventArgs>(_table_OnDead);
                _table.OnLive2 += new EventHandler<EventArgs>(_table_OnLive2);
                _table.OnPosition += new EventHandler<DataEventArgs<PositionRecord>>(_table_OnPosition);
                _table.Start( form );
            }
        }

        /// <summary>
        /// Creates the aggregate the first time a key is seen and returns the same instance
        /// afterwards. Any null part throws ArgumentNullException.
        /// </summary>
        private AggregatePosition GetPos( string bank, string branch, string customer, string deposit, string symbol ) {

            if( bank == null || branch == null || customer == null || deposit == null || symbol == null )
                throw new ArgumentNullException();

            string k = string.Format( "{0}.{1}.{2}.{3}.{4}", bank, branch, customer, deposit, symbol );
            lock( _lock ) {
                AggregatePosition p;
                if( !_aggs.TryGetValue( k, out p ) ) {
                    p = new AggregatePosition( bank, branch, customer, deposit, symbol );
                    _aggs[k] = p;
                }
                return p;
            }
        }

        /// <summary>
        /// Copies the values under the lock, then sorts the copy outside it. The order is by bank,
        /// then branch, customer, deposit and symbol, using string.Compare.
        /// </summary>
        public List<AggregatePosition> GetAll() {
            var all= new List<AggregatePosition>();
            lock( _lock ) {
                all.AddRange( _aggs.Values );
            }
            all.Sort( (a,b)
                => {
                    int c = string.Compare( a.Bank, b.Bank );
                    if( c == 0 ) c = string.Compare( a.Branch, b.Branch );
                    if( c == 0 ) c = string.Compare( a.Customer, b.Customer );
                    if( c == 0 ) c = string.Compare( a.Deposit, b.Deposit );
                    if( c == 0 ) c = string.Compare( a.DispName, b.DispName );
                    return c;
                }
            );
            return all;

        }


        /// <summary>
        /// Raises one event per record in the block, carrying the aggregate after that record was
        /// applied. SetPos throws on an AcctType outside 1 to 3, and the exception leaves this
        /// handler, so later records in that block are not applied.
        /// </summary>
        void _table_OnPosition(object sender, DataEventArgs<PositionRecord> e)
        {
            foreach (PositionRecord pos in e)
            {
                AggregatePosition ap = GetPos(pos.Bank, pos.Branch, pos.Customer, pos.Deposit, pos.DispName);
                ap.SetPos(pos);
                OnAggregatePosition.Raise(this, new AggregatePositionEventArgs(ap));
            }
        }

        void _table_OnLive2(object sender, EventArgs e)
        {
            OnLive.Raise(this, e);
        }

        void _table_OnDead(object sender, EventArgs e)
        {
            OnDead.Raise(this, e);
        }

        /// <summary>
        /// The finalizer passes false, which skips disposing the table; the table is released only
        /// by an explicit Dispose.
        /// </summary>
        ~PositionCache()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _table != null)
            {
                _table.Dispose();
                _table = null;
            }
        }

    }
}
