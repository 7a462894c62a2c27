namespace VelvaLix
{
	public static class BaseConnectionSettings
	{
		/// <summary>
		///     How long, in milliseconds, a call waits for its result before it fails (0 or less: no limit).
		/// </summary>
		public static int CallTimeout { get; set; } = 30000;
	}
}
