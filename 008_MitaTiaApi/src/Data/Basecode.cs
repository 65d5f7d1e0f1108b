namespace MitaTia.Api.Data
{
	/// <summary>
	/// Represents the allowed base codes for MIMEDOR4 numerical values
	/// The base code indicates how much a single tick of value is worth
	/// For example, since a thousandth of a cent is 100 micro-cents, the Mills basecode
	/// indicates that each tick is 100 micro-cents, but there are 100 microcents per cent.
	/// Therefore the MIMEDOR4 number is essentially scaled per the base.  
	/// If you have a MIMEDOR number in the Mills base code of 123 -that means that the MIMEDOR4 number
	/// represents 12,300 micro-cents, or 12300 * 10^-6 cents, or 0.0123 cents.
	/// Pages 17-18 of MIMEDOR_64 api document have nice comparison chart for all of this.
	/// </summary>
	public struct Basecode
	{
		/// <summary>
		/// Only the raw code is held; no range check is made, so any ushort, even one outside the
		/// named set, can be wrapped.
		/// </summary>
		readonly ushort _code;

		/// <summary>
		/// Returns the MitaTia code for the base code
		/// </summary>
		public ushort Code
		{
			get { return _code; }
		}

		/// <summary>
		/// Creates a Basecode from its MitaTia code
		/// </summary>
		/// <param name="code"></param>
		public Basecode(ushort code)
		{
			_code = code;
		}

		/// <summary>
		/// Basecode indicating increments of 1 cent
		/// </summary>
		public static Basecode Cents
		{
			// Each accessor builds a new value, and the codes are not consecutive (109 to 112,
			// then 119, 121, 122), so never step through them arithmetically.
			get { return new Basecode(109); }
		}
		
		/// <summary>
		/// Basecode indicating increments of 1 mill (1/1000 of a cent)
		/// </summary>
		public static Basecode Mills
		{ 
			get { return new Basecode(110); }
		}

		/// <summary>
		/// Basecode indicating increments of 1/10000 of a cent
		/// </summary>
		public static Basecode TenThousandths
		{
			get { return new Basecode(111); }
		}

		/// <summary>
		/// Basecode indicating increments of 1/100000 of a cent
		/// </summary>
		public static Basecode HundredThousandths
		{
			get { return new Basecode(112); }
		}

		/// <summary>
		/// Basecode indicating increments of 1/1000000 of a cent
		/// </summary>
		public static Basecode Millionths
		{
			// Code 119 is one decimal place finer than 112; the codes 113 to 118 are not named
			// here.
			get { return new Basecode(119); }
		}

		/// <summary>
		/// Basecode indicating increments of 1/10000000 of a cent
		/// </summary>
		public static Basecode TenMillionths
		{
			get { return new Basecode(121); }
		}

		/// <summary>
		/// Basecode indicating increments of 1/100000000 of a cent
		/// </summary>
		public static Basecode HundredMillionths
		{
			get { return new Basecode(122); }
		}

	}
}
