/*
 * Round-trips a named Settings through its XML file and checks the file names: setting.xml for the
 * default and setting_night.xml for the name night.
 */
using System.IO;
using PecaEnding;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SaveAndLoadKeepTheValuesUnderTheSettingsName()
    {
        Assert.Equal( "setting.xml", Path.GetFileName( new Settings().GetSettingPath() ) );
        Settings setting = new Settings( "night" );
        setting.StepMin = 20;
        setting.FontScroll = "Arial, 12pt";
        setting.MaximizeWindowOnPlay = 1;
        string path = setting.GetSettingPath();
        Assert.Equal( "setting_night.xml", Path.GetFileName( path ) );

        Settings.SaveToXmlFile( path, setting );
        Settings loaded = new Settings();
        Settings.LoadFromXmlFile( path, ref loaded );
        File.Delete( path );
        Assert.Equal( "night", loaded.SettingName );
        Assert.Equal( 20, loaded.StepMin );
        Assert.Equal( "Arial, 12pt", loaded.FontScroll );
        Assert.Equal( 1, loaded.MaximizeWindowOnPlay );

        Settings before = loaded;
        // The file is already deleted, so this load fails and leaves the referenced object in
        // place instead of replacing it with null.
        Settings.LoadFromXmlFile( path, ref loaded );
        Assert.Same( before, loaded );
    }
}
