using System;
using System.Text;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.OptionServer
{
	public class OptionServerTable : MimedorTable
	{

		#region Ca/tors

		public OptionServerTable(ToolkitApp app, string machine = null) : base(app, "OPTIONS", "LIVEQUOTE", machine)
		{
		}

		#endregion // Ca/tors

		#region Events

		/// <summary>
		/// Raised when data is updated from the OPTION SERVER.
		/// </summary>
		public event EventHandler<DataEventArgs<OptionServerRecord>> OnData;

		#endregion // Events

		#region Event Handlers

		protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
		{
			// Every item raises OnData, whatever its table name.
			this.OnData.Raise(this, new DataEventArgs<OptionServerRecord>(block, isRequestData, item));
		}

		#endregion// Event Handlers

		/// <summary>
		/// Generated TQL string that retrieves option computations .
		/// </summary>
		/// <returns>The generated TQL string.</returns>
		public string TqlForOptionsCalc(string symbol, int? requestId)
		{
			// Builds the same query as the array overload for a single symbol.
			return TqlForOptionsCalc(new string[] { symbol });
		}

		/// <summary>
		/// Generated TQL string that retrieves option computations .
		/// </summary>
		/// <returns>The generated TQL string.</returns>
		public string TqlForOptionsCalc(string[] symbols)
		{
			StringBuilder tql = new StringBuilder();
			// Example: symbols {"A","B"} give "GREEKS;*;1003={'A','B'}". An empty array gives
			// "GREEKS;*;1003={''}".
			tql.AppendFormat("GREEKS;*;1003={{'{0}'}}", string.Join("','", symbols));
			return tql.ToString();
		}
	}

}
