using System.IO;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootCreatesTheDatabaseAndShowsTheMainMenu()
	{
		string folder = Harness.Start();
		Harness.Run(1);
		Assert.True(File.Exists(Path.Combine(folder, GameData.DATABASE_NAME)), string.Join(",", Directory.GetFiles(folder)) + Harness.Log);
		Assert.NotNull(Harness.Find("Canvas/MainMenu/Play"));
		Assert.Contains("Analytics: GameScreen", Harness.Log.ToString());
	}
}
