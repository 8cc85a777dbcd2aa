using Xunit;

namespace ZaltaVel.Setup.Tests
{
	public class CftVersionTests
	{
		[Theory]
		[InlineData("3.12", "4.7", "3.12.4.7", 30012, 40007)]
		[InlineData("", null, "0.0.0.0", 0, 0)]
		public void ParseVersion_JoinsBinaryAndDatabaseParts(string binary, string database, string expected, int binaryInt, int databaseInt)
		{
			var version = CftVersion.ParseVersion(binary, database);

			Assert.Equal(expected, version.AssemblyVersion.ToString());
			Assert.Equal(binaryInt, version.BinaryVersionInt);
			Assert.Equal(databaseInt, version.DatabaseVersionInt);
		}

		[Fact]
		public void ParseVersion_SplitsPackedNumbersBack()
		{
			var version = CftVersion.ParseVersion((int?)30012, (int?)40007);

			Assert.Equal("3.12", version.BinaryVersion);
			Assert.Equal("4.7", version.DatabaseVersion);
		}
	}
}
