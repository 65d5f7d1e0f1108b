namespace MitaTia.Api.Talipc.Native
{
	public static partial class Talipc
	{
		/// <summary>
		/// A callback table made by GetProcs; it has no members of its own.
		/// </summary>
		public interface IProcs
		{
		}
	}
}
