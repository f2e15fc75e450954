/*
 * Tests EndingManage with AxWindowsMediaPlayer controls and files made on the fly: a tiny WAV of a
 * chosen length and a folder of four PNG photos plus a text file. xUnit creates a new class
 * instance per test, so each test gets its own temp folder, and Dispose deletes it. Parallel runs
 * are off for the whole assembly because FormTests read and delete setting files in the shared exe
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AxWMPLib;
using PecaEnding;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

public class EndingManageTests : IDisposable
{
    private string _dir = TestFiles.NewDir();

    public void Dispose()
    {
        Directory.Delete( _dir, true );
    }

    [Fact]
    public void PicFilesSortFirstThenByNameThenLast()
    {
        // Names starting with F or f come first and those starting with L or l come last, each
        // group ordered by name ignoring case, whatever the extension.
        List<string> names = new List<string> { "b.jpg", "L9.jpg", "a.jpg", "f2.jpg", "l1.png", "F1.png" };
        names.Sort( PicFile.ComparePicFileName );
        Assert.Equal( new[] { "F1.png", "f2.jpg", "a.jpg", "b.jpg", "l1.png", "L9.jpg" }, names );
    }

    [Fact]
    public void InitLoadsPhotosBetweenFirstAndLastAndForgetsThemForAnotherFolder()
    {
        EndingManage manage = TestFiles.NewManage();
        manage.Init( TestFiles.Pics( _dir ) );
        // Four photos minus the opening F and the closing L give 2, and note.txt is ignored.
        Assert.Equal( 2, manage.getPicNumWithoutFirstLast() );
        Assert.Equal( "F.png", manage.GetFirstPicFile().FileName );
        Assert.Equal( "L.png", manage.GetLastPicFile().FileName );
        Assert.Same( manage.GetFirstPicImage(), manage.GetStateImage() );

        // Init on a missing folder clears the earlier photos instead of throwing.
        manage.Init( Path.Combine( _dir, "none" ) );
        Assert.Equal( 0, manage.getPicNumWithoutFirstLast() );
        Assert.Null( manage.GetStateImage() );
        Assert.Null( manage.GetLastPicFile() );
    }

    [Theory]
    [InlineData( false )]
    [InlineData( true )]
    public void StepsShowCaptionsAndPhotosUntilTheLastPhoto( bool fgRotation )
    {
        EndingManage manage = TestFiles.NewManage();
        // A 2-hour video with 30-minute steps gives captions at 30, 60 and 90 minutes; the fourth
        // step reaches the end, returns false and leaves the closing photo.
        manage.urlVideo = TestFiles.Wav( _dir, 2 * 3600 );
        manage.Init( TestFiles.Pics( _dir ) );
        manage.stepSec = 30 * 60;
        manage.Start( false, fgRotation );
        Assert.Equal( "本日の配信ダイジェスト", manage.getCastingTimeText() );
        Assert.Same( manage.GetFirstPicImage(), manage.GetStateImage() );
        Timer tm = new Timer();
        manage.setTimer( tm, 60, manage.getLength() );
        // setTimer gives 14250 ms for MusicSec 60 with this 7200 s length and 1800 s step.
        Assert.Equal( 14250, tm.Interval );

        List<string> captions = new List<string>();
        List<string> pics = new List<string>();
        while( manage.step() )
        {
            captions.Add( manage.getCastingTimeText() );
            pics.Add( manage.GetPicFile() == null ? null : manage.GetPicFile().FileName );
        }
        Assert.Equal( new[] { "30分経過・・・", "1時間0分経過・・・", "1時間30分経過・・・" }, captions );
        // The third step has no photo left: with rotation it wraps back to a.png, without rotation
        // GetPicFile is null.
        Assert.Equal( new[] { "a.png", "b.png", fgRotation ? "a.png" : null }, pics );
        Assert.Equal( EndingManage.emState.EM_STATE_LASTPIC, manage.STATE );
        Assert.Same( manage.GetLastPicImage(), manage.GetStateImage() );
    }
}

public static class TestFiles
{
    public static string NewDir()
    {
        string dir = Path.Combine( Path.GetTempPath(), "pecaending-" + Guid.NewGuid().ToString( "N" ) );
        Directory.CreateDirectory( dir );
        return dir;
    }

    public static EndingManage NewManage()
    {
        return new EndingManage( new AxWindowsMediaPlayer(), new AxWindowsMediaPlayer() );
    }

    /// <summary>1秒1サンプルのWAV：seconds バイトで seconds 秒</summary>
    public static string Wav( string dir, int seconds )
    {
        string path = Path.Combine( dir, "video.wav" );
        using( BinaryWriter w = new BinaryWriter( File.Create( path ) ) )
        {
            w.Write( Encoding.ASCII.GetBytes( "RIFF" ) );
            // Standard PCM WAV header: the RIFF size is 36 header bytes plus the data, followed by
            // a 16-byte fmt chunk.
            w.Write( 36 + seconds );
            w.Write( Encoding.ASCII.GetBytes( "WAVEfmt " ) );
            w.Write( 16 );
            // PCM, mono, 1 sample per second, 1 byte per second, 1-byte blocks of 8 bits, so the
            // data's byte count equals the duration in seconds.
            w.Write( (short)1 );
            w.Write( (short)1 );
            w.Write( 1 );
            w.Write( 1 );
            w.Write( (short)1 );
            w.Write( (short)8 );
            w.Write( Encoding.ASCII.GetBytes( "data" ) );
            w.Write( seconds );
            w.Write( new byte[seconds] );
        }
        return path;
    }

    /// <summary>開始写真F、写真a・b、終了写真L と写真でないファイルのフォルダ</summary>
    public static string Pics( string dir )
    {
        string pics = Path.Combine( dir, "pics" );
        Directory.CreateDirectory( pics );
        foreach( string name in new[] { "L", "b", "F", "a" } )
        {
            // Blank 40x30 bitmaps; only their names matter to these tests.
            new Bitmap( 40, 30 ).Save( Path.Combine( pics, name + ".png" ), ImageFormat.Png );
        }
        File.WriteAllText( Path.Combine( pics, "note.txt" ), "not an image" );
        return pics;
    }
}
