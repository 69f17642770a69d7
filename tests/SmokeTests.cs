using UnityEngine.SceneManagement;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void J1FirstLaunchWithAccountOpensSettingsScene()
    {
        LaunchToMain();
        Assert.Contains("CoinsValue: 1,000", Screen);
    }
}
