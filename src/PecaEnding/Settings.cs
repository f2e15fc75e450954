using System;
using System.Windows.Forms;
using System.Runtime.Serialization;


using System.Runtime.InteropServices;   // dllimport


namespace PecaEnding
{
    /// <summary>
    /// A saved settings file is deserialized into this class. Fields marked [OptionalField] may be
    /// absent from data written before they existed without failing the read.
    /// </summary>
    [Serializable]
    public class Settings
    {
        /// <summary>
        /// Serializers that need a parameterless constructor come through here, so a new instance
        /// is always named DEFAULT_SETTING_NAME until its name is set.
        /// </summary>
        public Settings() : this(DEFAULT_SETTING_NAME) {
        }

        /// <summary>
        /// MusicPath is not assigned here, so it starts null while the other paths start empty.
        /// Callers must handle both. Form position, size and splitter position also start at 0.
        /// </summary>
        public Settings(string settingName) {
            _settingName = settingName;

            _bottomRight1 = string.Empty;
            _bottomRight2 = string.Empty;
            _videoPath = string.Empty;

            _volVideo = 0;
            _volVideoFlip = 0;
            _volMusic = 10;
            _volMusicFlip = 10;
            _musicSec = 60;
            _stepMin = 15;
            _flippingMilliSec = 2000;

            _fontComment = string.Empty;
            _colorComment = string.Empty;
            _fontScroll = string.Empty;
            _colorScroll = string.Empty;

            _fontIntervalText = string.Empty;
            _colorIntervalText = string.Empty;
            _intervalTextX = 0;
            _intervalTextY = 0;

            _intervalTextXCenter = 1;
            _intervalTextYCenter = 1;

            _intervalPattern = 0;
            _dispIntervalTextOverPic = 0;

            _rotationPic = 1;

            _expandPic = 1;
            _reductPic = 1;
            _centerPic = 1;

            _scrollPath = string.Empty;

            _picsFolderPath = string.Empty;

            _hideSettingPanelsOnPlay = 0;
            _maximizeWindowOnPlay = 0;

        }

        /// <summary>
        /// A formatter that skips constructors leaves an absent optional field at 0 or null, not at
        /// the defaults set above.
        /// </summary>
        [OptionalField]
        private string _settingName;
        [OptionalField]
        private string _bottomRight1;
        [OptionalField]
        private string _bottomRight2;
        [OptionalField]
        private string _videoPath;
        [OptionalField]
        private string _musicPath;
        [OptionalField]
        private string _scrollPath;
        [OptionalField]
        private string _picsFolderPath;
        [OptionalField]
        private int _musicSec;
        [OptionalField]
        private int _stepMin;
        [OptionalField]
        private int _flippingMilliSec;
        [OptionalField]
        private string _fontComment;
        [OptionalField]
        private string _colorComment;
        [OptionalField]
        private string _fontScroll;
        [OptionalField]
        private string _colorScroll;
        [OptionalField]
        private string _fontIntervalText;
        [OptionalField]
        private string _colorIntervalText;
        [OptionalField]
        private int _volVideo;
        [OptionalField]
        private int _volVideoFlip;
        [OptionalField]
        private int _volMusic;
        [OptionalField]
        private int _volMusicFlip;
        [OptionalField]
        //form position, size
        private int _formX;
        [OptionalField]
        private int _formY;
        [OptionalField]
        private int _formWidth;
        [OptionalField]
        private int _formHeight;

        //split container
        [OptionalField]
        private int _bottomMessageSplitterPosX;

        [OptionalField]
        private int _intervalTextX;
        [OptionalField]
        private int _intervalTextY;

        [OptionalField]
        private int _intervalTextXCenter;
        [OptionalField]
        private int _intervalTextYCenter;

        [OptionalField]
        private int _intervalPattern;

        [OptionalField]
        private int _dispIntervalTextOverPic;

        [OptionalField]
        private int _rotationPic;

        [OptionalField]
        private int _expandPic;
        [OptionalField]
        private int _reductPic;
        [OptionalField]
        private int _centerPic;

        [OptionalField]
        private int _hideSettingPanelsOnPlay;
        private int _maximizeWindowOnPlay;

        //------------
        // Property
        public string SettingName
        {
            get { return _settingName; }
            set { _settingName = value; }
        }

        public string BottomRight1
        {
            get { return _bottomRight1; }
            set { _bottomRight1 = value; }
        }

        public string BottomRight2
        {
            get { return _bottomRight2; }
            set { _bottomRight2 = value; }
        }
        public string VideoPath
        {
            get { return _videoPath; }
            set { _videoPath = value; }
        }
        public string MusicPath
        {
            get { return _musicPath; }
            set { _musicPath = value; }
        }
        public string ScrollPath
        {
            get { return _scrollPath; }
            set { _scrollPath = value; }
        }
        public string PicsFolderPath
        {
            get { return _picsFolderPath; }
            set { _picsFolderPath = value; }
        }

        public int MusicSec
        {
            get { return _musicSec; }
            set { _musicSec = value; }
        }

        public int StepMin
        {
            get { return _stepMin; }
            set { _stepMin = value; }
        }

        public int FlippingMilliSec
        {
            get { return _flippingMilliSec; }
            set { _flippingMilliSec = value; }
        }

        public string FontComment
        {
            get { return _fontComment; }
            set { _fontComment = value; }
        }

        public string ColorComment
        {
            get { return _colorComment; }
            set { _colorComment = value; }
        }

        public string FontScroll
        {
            get { return _fontScroll; }
            set { _fontScroll = value; }
        }

        public string ColorScroll
        {
            get { return _colorScroll; }
            set { _colorScroll = value; }
        }

        public string FontIntervalText
        {
            get { return _fontIntervalText; }
            set { _fontIntervalText = value; }
        }

        public string ColorIntervalText
        {
            get { return _colorIntervalText; }
            set { _colorIntervalText = value; }
        }

        public int VolVideo
        {
            get { return _volVideo; }
            set { _volVideo = value; }
        }

        public int VolVideoFlip
        {
            get { return _volVideoFlip; }
            set { _volVideoFlip = value; }
        }

        public int VolMusic
        {
            get { return _volMusic; }
            set { _volMusic = value; }
        }

        public int VolMusicFlip
        {
            get { return _volMusicFlip; }
            set { _volMusicFlip = value; }
        }

        //form position, size
        public int FormX
        {
            get { return _formX; }
            set { _formX = value; }
        }
        public int FormY
        {
            get { return _formY; }
            set { _formY = value; }
        }
        public int FormWidth
        {
            get { return _formWidth; }
            set { _formWidth = value; }
        }
        public int FormHeight
        {
            get { return _formHeight; }
            set { _formHeight = value; }
        }

        //split container
        public int BottomMessageSplitterPosX
        {
            get { return _bottomMessageSplitterPosX; }
            set { _bottomMessageSplitterPosX = value; }
        }

        public int IntervalTextX
        {
            get { return _intervalTextX; }
            set { _intervalTextX = value; }
        }
        public int IntervalTextY
        {
            get { return _intervalTextY; }
            set { _intervalTextY = value; }
        }

        public int IntervalTextXCenter
        {
            get { return _intervalTextXCenter; }
            set { _intervalTextXCenter = value; }
        }
        public int IntervalTextYCenter
        {
            get { return _intervalTextYCenter; }
            set { _intervalTextYCenter = value; }
        }

        public int IntervalPattern
        {
            get { return _intervalPattern; }
            set { _intervalPattern = value; }
        }

        public int RotationPic
        {
            get { return _rotationPic; }
            set { _rotationPic = value; }
        }
        public int DispIntervalTextOverPic
        {
            get { return _dispIntervalTextOverPic; }
            set { _dispIntervalTextOverPic = value; }
        }

        public int ExpandPic
        {
            get { return _expandPic; }
            set { _expandPic = value; }
        }
        public int ReductPic
        {
            get { return _reductPic; }
            set { _reductPic = value; }
        }
        public int CenterPic
        {
            get { return _centerPic; }
            set { _centerPic = value; }
        }

        public int HideSettingPanelsOnPlay
        {
            get { return _hideSettingPanelsOnPlay; }
            set { _hideSettingPanelsOnPlay = value; }
        }
        public int MaximizeWindowOnPlay
        {
            get { return _maximizeWindowOnPlay; }
            set { _maximizeWindowOnPlay = value; }
        }

        //--------------------------
        // static
        public const string DEFAULT_SETTING_NAME = "default";   // 既存のsetting.xmlを読めれるように一つだけ
        /// <summary>
        /// The caller's instance is replaced only when the load returns an object. If it returns
        /// null, the caller keeps the instance it passed in, defaults included.
        /// </summary>
        public static void LoadFromXmlFile(string path, ref Settings setting)
        {
            object obj = Utils.Settings.XMLUtils.LoadFromXmlFile(typeof( Settings ), path);
            if (obj != null)
            {
                setting = (Settings)obj;
            }
        }

        /// <summary>
        /// SettingをXMLファイルへ保存する
        /// </summary>
        public static void SaveToXmlFile(string path, Settings setting)
        {
            Utils.Settings.XMLUtils.SaveToXmlFile(typeof(Settings), setting, path);
        }

        // 設定ファイル取得
        public string GetSettingPath()
        {
            // The name becomes part of the file name. For example, "live" gives suffix "_live".
            string settingName = this.SettingName;

            string suffix = "";
            // デフォルトの場合は、ファイル名にsuffixをつけない
            if (settingName != Settings.DEFAULT_SETTING_NAME)
            {
                suffix = "_" + settingName;
            }

            return Utils.GeneralUtils.GetNamedSettingPath(suffix);
        }

        //-------------
        // ToString
        public override string ToString()
        {
            // Returning the name lets list controls holding Settings objects show each entry by
            // name. The result is null when no name is set.
            return this.SettingName;
        }
    }
}
