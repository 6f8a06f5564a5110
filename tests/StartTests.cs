/*
 * Checks two startup paths: the demo edition opens the main menu as a demo user with id -1 and
 * loads pictograms, settings, the Polish language file and a "Standard" view; the full edition
 * without a serial shows registration instead of the menu.
 */
using System.IO;
using PELVIREX;
using UnityEngine;
using Xunit;

public class StartTests : AppTest
{
    [Fact]
    public void DemoStartLoadsDataAndOpensTheMainMenu()
    {
        StartApp(demo: true);

        Assert.True(View_Menu.Instance.gameObject.activeSelf);
        Assert.Equal("Demo User", UserConfig.USER_NAME);
        Assert.Equal(-1, UserConfig.USER_ID);
        Assert.True(Data.pictograms.Count > 10);
        Assert.True(File.Exists(PathOf("Config", "settings")));
        Assert.True(File.Exists(PathOf("Languages", "Polish")));
        Assert.Contains("Standard", Data.GetViewsIDs().ConvertAll(id => Data.GetView(id).Name));
    }

    [Fact]
    public void FullEditionWithoutSerialStopsAtRegistration()
    {
        // Only this case starts the server before the app; the demo case runs without it.
        StartServer();
        StartApp(demo: false);

        Assert.True(RegisterSerial.Instance.gameObject.activeSelf);
        Assert.False(View_Menu.Instance.gameObject.activeSelf);
        Assert.Null(Settings.GetInputFieldObj("serial"));
    }
}
