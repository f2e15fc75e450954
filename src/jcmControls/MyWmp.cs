/*
 * Wraps an AxWindowsMediaPlayer and forwards URL, position, volume and the play controls. Length
 * and its text come from the current media, giving 0 and an empty string when there is none.
 */
using AxWMPLib;

namespace jcmControls
{
    /// <summary>
    /// AxWindowsMediaPlayer を包んで、再生位置や音量を扱いやすくする
    /// </summary>
    public class MyWmp
    {
        private AxWindowsMediaPlayer _wmp;

        //------------------
        // コンストラクタ
        public MyWmp( AxWindowsMediaPlayer wmp )
        {
            _wmp = wmp;
        }

        //------------------
        // Property
        public string url
        {
            // URL and volume can only be set through this wrapper, while position both reads and
            // moves the player's current position in seconds.
            set { _wmp.URL = value; }
        }
        public double position
        {
            get { return _wmp.Ctlcontrols.currentPosition; }
            set { _wmp.Ctlcontrols.currentPosition = value; }
        }
        public double length
        {
            get { return _wmp.currentMedia == null ? 0 : _wmp.currentMedia.duration; }
        }
        public string lengthStr
        {
            get { return _wmp.currentMedia == null ? string.Empty : _wmp.currentMedia.durationString; }
        }
        public int volume
        {
            set { _wmp.settings.volume = value; }
        }

        //------------------
        // function
        public void play()
        {
            _wmp.Ctlcontrols.play();
        }
        public void pause()
        {
            _wmp.Ctlcontrols.pause();
        }
        public void fastforward()
        {
            _wmp.Ctlcontrols.fastForward();
        }
    }
}
