namespace ZaltaVel.OsaApp.Internal
{
	/// <summary>
	/// Names of the OSA App files that the setup deploys into the Service folder.
	/// </summary>
	public static class OsaAppFiles
	{
		public const string ServiceExecutable = "ZaltaVel.OSA.App.exe";
	}
}
