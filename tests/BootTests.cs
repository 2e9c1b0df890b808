/*
 * Boots a fresh GameRun, waits until SceneLogin is the active scene, then checks that the console
 * screen lists the login UI.
 */
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class BootTests
{
	[Fact]
	public void IntroLoadsTheGameAndOpensLogin()
	{
		using (GameRun run = new GameRun())
		{
			run.Boot();
			run.RunUntil(() => SceneManager.GetActiveScene().name == "SceneLogin");
			Assert.Contains("SAUISceneLogin", run.Screen());
		}
	}
}
