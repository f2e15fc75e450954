// スタブ: Windows Media Player の ActiveX コントロールの代わり（描画も音もなし）。
// Windows では本物の AxInterop.WMPLib の参照がこのプロジェクトに置き換わる。
// 長さは TagLibSharp でファイルから読み、再生位置は再生中に時計で進む。
using System;
using System.Drawing;
using System.Windows.Forms;
using WMPLib;

namespace WMPLib
{
    public interface IWMPControls
    {
        double currentPosition { get; set; }
        void play();
        void pause();
        void stop();
        void fastForward();
    }

    public interface IWMPMedia
    {
        double duration { get; }
        string durationString { get; }
    }

    public interface IWMPSettings
    {
        int volume { get; set; }
    }
}

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, IWMPControls, IWMPMedia, IWMPSettings
    {
        private string _url = string.Empty;
        private double _duration;
        private double _position;
        private double _rate;           // 0:停止中、1:再生中、5:早送り中
        private DateTime _lastTick;
        private Timer _tmPlay = new Timer();

        public AxWindowsMediaPlayer()
        {
            BackColor = Color.Black;
            ForeColor = Color.White;
            _tmPlay.Interval = 200;
            _tmPlay.Tick += delegate
            {
                currentPosition = _position + ( DateTime.Now - _lastTick ).TotalSeconds * _rate;
                _lastTick = DateTime.Now;
            };
        }

        public string URL
        {
            get { return _url; }
            set
            {
                _url = value;
                _duration = 0;
                try
                {
                    using( TagLib.File file = TagLib.File.Create( value ) )
                    {
                        // Here the duration is known as soon as URL is set, while Windows Media
                        // Player reports it only after the media has opened.
                        _duration = file.Properties.Duration.TotalSeconds;
                    }
                }
                catch( Exception )
                {
                }
                // Setting URL stops at position zero here, whereas Windows Media Player starts
                // playing new media while its default autoStart is on.
                stop();
            }
        }

        public IWMPControls Ctlcontrols
        {
            get { return this; }
        }

        public IWMPMedia currentMedia
        {
            get { return _url == string.Empty ? null : this; }
        }

        public IWMPSettings settings
        {
            get { return this; }
        }

        public int volume { get; set; }

        public double duration
        {
            get { return _duration; }
        }

        public string durationString
        {
            get { return _toString( _duration ); }
        }

        // 再生中は時計で進む（最初に進むのは再生から一度目のタイマーで）
        public double currentPosition
        {
            get { return _position; }
            set
            {
                _position = Math.Max( 0, Math.Min( _duration, value ) );
                Invalidate();
            }
        }

        public void play()
        {
            _run( 1 );
        }

        public void pause()
        {
            _run( 0 );
        }

        public void stop()
        {
            _run( 0 );
            currentPosition = 0;
        }

        public void fastForward()
        {
            _run( 5 );
        }

        private void _run( double rate )
        {
            _rate = rate;
            _lastTick = DateTime.Now;
            _tmPlay.Enabled = rate > 0;
        }

        private static string _toString( double sec )
        {
            return TimeSpan.FromSeconds( Math.Floor( sec ) ).ToString( sec >= 3600 ? @"hh\:mm\:ss" : @"mm\:ss" );
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            TextRenderer.DrawText( e.Graphics, System.IO.Path.GetFileName( _url ) + "  " + _toString( _position ), Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter );
        }
    }
}
