/*
 * Holds an account name, with semicolons replaced by commas, and its excess equity.
 */
using System;

namespace CalmeVo.Cache {
	class Balance {
		public string Account { get; private set; }
		public double ExcessEquity { get; private set; }

		public Balance(string acct, double excessEquity) {
			Account = acct.Replace(";", ",");
			ExcessEquity = excessEquity;
		}
	}
}
