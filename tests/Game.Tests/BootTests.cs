using System.IO;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootCreatesTheDatabaseAndShowsTheMainMenu()
	{
		string folder = Harness.Start();
		// On failure the message lists the save folder's files and the whole log, so a missing
		// database can be told from a failed boot.
		Assert.True(File.Exists(Path.Combine(folder, GameData.DATABASE_NAME)), string.Join(",", Directory.GetFiles(folder)) + Harness.Log);
		Assert.NotNull(Harness.Find("Canvas/MainMenu/Play"));
		Assert.Contains("Analytics: GameScreen", Harness.Log.ToString());

		// skipMainMenu (the developer's switch, read when RootUI initialises): a save past level 1 opens the game scene on the level map
		Harness.Sql("UPDATE GameSettings SET is_world_one_tutorial_completed = 'True'; UPDATE Node SET locked = 'False' WHERE id <= 4");
		GameData.Instance.skipMainMenu = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene("game");
		Harness.Run(3);
		Assert.NotNull(Harness.Find("Canvas/LevelSelection/Scroll View/Viewport/Content/LevelContainer/Node_4"));
		Assert.Null(Harness.Find("Canvas/MainMenu"));
	}
}
