/*
 * Drives the real form end to end, reading its designer controls and private fields by reflection.
 * Dispose deletes every setting*.xml in the exe folder, so each test starts with no saved settings
 * and leaves none behind.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PecaEnding;
using PecaEnding.Forms;
using Xunit;

public class FormTests : IDisposable
{
    private string _dir = TestFiles.NewDir();

    public void Dispose()
    {
        foreach( string path in Directory.GetFiles( AppDomain.CurrentDomain.BaseDirectory, "setting*.xml" ) )
        {
            File.Delete( path );
        }
        Directory.Delete( _dir, true );
    }

    private static T Get<T>( frmPeCaEnding form, string name )
    {
        // Throws NullReferenceException for a field name that does not exist, since GetField then
        // returns null.
        return (T)typeof( frmPeCaEnding ).GetField( name, BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( form );
    }

    [Fact]
    public void StartPlaysTheEndingOfTheSavedSettingToTheLastPhoto()
    {
        Settings setting = new Settings();
        setting.VideoPath = TestFiles.Wav( _dir, 3600 );
        setting.PicsFolderPath = TestFiles.Pics( _dir );
        setting.MusicSec = 4;
        setting.FlippingMilliSec = 100;
        // Saved as setting.xml, so the new form loads it as its default setting.
        Settings.SaveToXmlFile( setting.GetSettingPath(), setting );

        using( frmPeCaEnding form = new frmPeCaEnding() )
        {
            form.Show();
            Get<Button>( form, "btnStart" ).PerformClick();
            PictureBox picMain = Get<PictureBox>( form, "picMain" );
            Assert.True( picMain.Visible );
            Image last = Get<EndingManage>( form, "_endingManage" ).GetLastPicImage();
            DateTime until = DateTime.Now.AddSeconds( 20 );
            // Pumps window messages so the timers can fire, for up to 20 s, until the closing
            // photo is displayed.
            while( picMain.Image != last && DateTime.Now < until )
            {
                Application.DoEvents();
            }
            Assert.Same( last, picMain.Image );
            Assert.True( picMain.Visible );
            // StepMin keeps its default of 15, so the one-hour video gives captions at 15, 30 and
            // 45 minutes, and the final step keeps the last one.
            Assert.Equal( "45分経過・・・", Get<Label>( form, "lblIntervalText" ).Text );
        }
    }

    [Fact]
    public void SettingsSavedUnderANewNameAndTheWindowComeBackAfterARestart()
    {
        using( frmPeCaEnding form = new frmPeCaEnding() )
        {
            form.Show();
            ComboBox cmbSetting = Get<ComboBox>( form, "cmbSetting" );
            cmbSetting.Text = "night";
            Get<NumericUpDown>( form, "numStepMin" ).Value = 20;
            Get<Button>( form, "btnSave" ).PerformClick();
            // Reselecting the default reloads its StepMin of 15 and makes closing save into
            // setting.xml, the only file whose bounds the constructor restores.
            cmbSetting.SelectedIndex = 0;
            form.Bounds = new Rectangle( 30, 40, 900, 600 );
            form.Close();
        }
        using( frmPeCaEnding form = new frmPeCaEnding() )
        {
            Assert.Equal( new Rectangle( 30, 40, 900, 600 ), form.Bounds );
            Assert.Equal( 15, Get<NumericUpDown>( form, "numStepMin" ).Value );
            ComboBox cmbSetting = Get<ComboBox>( form, "cmbSetting" );
            // The default item comes first and named files follow, each shown by its setting name.
            Assert.Equal( new[] { "default", "night" }, new[] { cmbSetting.Items[0].ToString(), cmbSetting.Items[1].ToString() } );
            cmbSetting.SelectedIndex = 1;
            Assert.Equal( 20, Get<NumericUpDown>( form, "numStepMin" ).Value );
        }
    }
}
