using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using AxWMPLib;

using jcmControls;


namespace PecaEnding
{
    /// <summary>
    /// Drives the video and music players, jumps the video forward step by step, and picks the
    /// picture for each state.
    /// </summary>
    public class EndingManage
    {
        /// <summary>
        /// Init gives STOP, Start gives FIRSTPIC, the first step gives PLAYING, and the last step
        /// gives LASTPIC.
        /// </summary>
        public enum emState
        {
            EM_STATE_STOP = 0,
            EM_STATE_FIRSTPIC,
            EM_STATE_PLAYING,
            EM_STATE_LASTPIC
        }

        private const double END_BUFFER_SEC = 3.0; // 最終配信時間の３秒前でエンド開始

        public const string PICS_FOLDER = "pics";
        public const string SCROLL_FILE = "scroll.txt";
        
        private MyWmp _myWmpVideo;
        private MyWmp _myWmpMusic;
        private List<PicFile> _picFileList = new List<PicFile>();
        private int _maxStep=0;
        private int _currentStep=0;

        private Timer _tm;
        private DateTime _startTime;
        /// <summary>
        /// This is only a default; the form sets it from StepMin before each start.
        /// </summary>
        private double _stepSec = 30 * 60; // 30minutes

        private PicFile _firstPicFile = null;
        private PicFile _lastPicFile = null;
        private bool _fgLoopPics = false;

        private emState _state = emState.EM_STATE_STOP;
        public emState STATE
        {
            get { return _state; }
        }

        //------------------
        // コンストラクタ
        //------------------
        public EndingManage( AxWindowsMediaPlayer wmpVideo, AxWindowsMediaPlayer wmpMusic )
        {
            _myWmpVideo = new MyWmp( wmpVideo );
            _myWmpMusic = new MyWmp( wmpMusic );
        }

        public double stepSec
        {
            get { return _stepSec; }
            set { _stepSec = value; }
        }

        public DateTime startTime
        {
            get { return _startTime; }
        }

        //------------------
        // URLフィールド
        //------------------
        public string urlVideo
        {
            set { _myWmpVideo.url = value; }
        }
        public double positionVideo
        {
            set { _myWmpVideo.position = value; }
        }

        public string urlMusic
        {
            set { _myWmpMusic.url = value; }
        }
        public double positionMusic
        {
            set { _myWmpMusic.position = value; }
        }

        /// <summary>
        /// ステップ数を進める。
        /// 終わりならfalse、continueならtrueを返す。
        /// </summary>
        /// <returns></returns>
        public bool step()
        {
            _currentStep ++;
            // Always true after the increment, since Init and Start reset the count to 0, so the
            // first step leaves FIRSTPIC.
            if( _currentStep > 0 )
            {
                _state = emState.EM_STATE_PLAYING;
            }

            // Steps 1 to _maxStep-1 jump the video forward; step _maxStep ends playback.
            if( _currentStep < _maxStep )
            {
                _myWmpVideo.position += _stepSec;
                return true;
            }
            // Parks the video 0.01 s short of its end and leaves it paused there.
            _myWmpVideo.position = _myWmpVideo.length - 0.01;
            _myWmpVideo.play();
            _myWmpVideo.pause();

            _state = emState.EM_STATE_LASTPIC;
            return false;
        }

        /// <summary>
        /// step 経過中に挿入する配信経過感のキャプションをつける
        /// 時間と分で表す
        /// </summary>
        /// <returns>"本日の配信ダイジェスト"、"2時間15分経過・・・"、"30分経過・・・"</returns>
        public string getCastingTimeText()
        {
            // A position of 0 or less means playback has not moved yet.
            if( _myWmpVideo.position <= 0 )
            {
                return "本日の配信ダイジェスト";
            }
            // Example: 8100 s gives 2時間15分経過・・・, and 1800 s gives 30分経過・・・ with no hour part.
            int hour = (int)( _myWmpVideo.position / 3600 );
            int min = (int)( ( _myWmpVideo.position %  3600 ) / 60 );

            string retStr = string.Empty;
            if( hour > 0 )
            {
                retStr = retStr + hour.ToString() + "時間";
            }
            retStr = retStr + min.ToString() + "分経過・・・";

            return retStr;
        }

        /// <summary>
        /// PicFileを取得する
        /// </summary>
        /// <returns>PicFileのインスタンス</returns>
        public PicFile GetPicFile()
        {
            if( _picFileList.Count == 0 )
            {
                return null;
            }

            // Step 1 shows the first list picture. At step 0, idx is -1, and C# % keeps the sign,
            // so looping still gives null.
            int idx = _currentStep - 1;
            if( _fgLoopPics )
            {
                // Example: with 3 pictures at step 5, idx 4 wraps to 1.
                idx = idx % _picFileList.Count;
            }
            // Without looping, steps past the end of the list give no picture.
            if( idx < 0 || idx >= _picFileList.Count )
            {
                return null;
            }
            return _picFileList[idx];
        }

        /// <summary>
        /// 再生中はリストから取り出した画像を返す。
        /// 最初の状態の時はFプレフィックス画像、最後まで行った状態ではLプレフィックス画像を返す。
        /// </summary>
        /// <returns>画像</returns>
        public Image GetStateImage()
        {
            switch( _state )
            {
            case emState.EM_STATE_PLAYING:
                return GetImage();
            case emState.EM_STATE_STOP:
                return GetFirstPicImage();
            case emState.EM_STATE_FIRSTPIC:
                return GetFirstPicImage();
            case emState.EM_STATE_LASTPIC:
                // With no L picture, the list picture for the current step is shown.
                Image ret = GetLastPicImage();
                if( ret == null )
                {
                    ret = GetImage();
                }
                return  ret;
            }
            return null;
        }


        /// <summary>
        /// /pics フォルダから取得した写真だけの配列からPicFileを取得し、その画像を返す
        /// </summary>
        /// <returns>PicFileのImageインスタンス</returns>
        public Image GetImage()
        {
            if( GetPicFile() == null )
            {
                return null;
            }
            return GetPicFile().Image;
        }


        /// <summary>
        /// 最初の話画像を取得する
        /// </summary>
        /// <returns>PicFileのインスタンス</returns>
        public PicFile GetFirstPicFile()
        {
            return _firstPicFile;
        }

        /// <summary>
        /// 最初の話画像を取得する
        /// </summary>
        /// <returns>PicFileのImageインスタンス</returns>
        public Image GetFirstPicImage()
        {
            if( GetFirstPicFile() == null )
            {
                return null;
            }
            return GetFirstPicFile().Image;
        }

        /// <summary>
        /// 最後の話画像を取得する
        /// </summary>
        /// <returns>PicFileのインスタンス</returns>
        public PicFile GetLastPicFile()
        {
            return _lastPicFile;
        }

        /// <summary>
        /// 最後の話画像を取得する
        /// </summary>
        /// <returns>PicFileのImageインスタンス</returns>
        public Image GetLastPicImage()
        {
            if( GetLastPicFile() == null )
            {
                return null;
            }
            return GetLastPicFile().Image;
        }

        /// <summary>
        /// /pics のフォルダから取得した開始と終了以外の画像の数
        /// </summary>
        /// <returns></returns>
        public int getPicNumWithoutFirstLast()
        {
            return _picFileList.Count;
        }

        /// <summary>
        /// length フィールド
        /// </summary>
        /// <returns></returns>
        public double getLength()
        {
            return _myWmpVideo.length;
        }

        /// <summary>
        /// lengthStr フィールド
        /// </summary>
        /// <returns></returns>
        public string getLengthStr()
        {
            return _myWmpVideo.lengthStr;
        }

        /// <summary>
        /// ステップ数を計算し、タイマーの間隔を設定する
        /// </summary>
        /// <param name="movieSec">movie のlength</param>
        public void setTimer(Timer tm, int musicSec, double movieSec )
        {
            // The number of steps needed to cover the video less the 3 s end buffer, rounded up
            // for whole-second lengths. Example: 7203 s with a step of 1800 gives
            // (7200+1799)/1800, which is 4.
            _maxStep = (int)( ( movieSec - END_BUFFER_SEC + stepSec - 1 ) / stepSec );
            _tm = tm;
            // Spreads the music time less 3 s over the steps, capped by the remaining video time,
            // in ms. The result is at least 1 because a Timer needs a positive interval. Example:
            // music 123 s over 4 steps gives 30000 ms.
            _tm.Interval = (int)Math.Max( Math.Min( ( musicSec - END_BUFFER_SEC )/ _maxStep * 1000, ( _myWmpVideo.length - _myWmpVideo.position )* 1000 ), 1 );
        }

        /// <summary>
        /// VideoWMPのボリュームを設定する
        /// </summary>
        /// <param name="vol">ボリューム</param>
        public void setVideoVolume( int vol )
        {
            _myWmpVideo.volume = vol;
        }

        /// <summary>
        /// MusicWMPのボリュームを設定する
        /// </summary>
        /// <param name="vol">ボリューム</param>
        public void setMusicVolume( int vol )
        {
            _myWmpMusic.volume = vol;
        }

        /// <summary>
        /// 動画、音楽の再生を開始する
        /// </summary>
        /// <param name="fgFastForward">動画を早送りで再生する場合はtrue</param>
        public void Start( bool fgFastForward, bool fgLoopPic )
        {
            _fgLoopPics = fgLoopPic;

            // step計算用カウント
            _currentStep = 0;

            // 各再生位置をリセット
            _myWmpVideo.position = 0;
            _myWmpMusic.position = 0;

            // Only the video is fast-forwarded, after play; the music runs at normal speed.
            if( fgFastForward )
            {
                _myWmpVideo.play();
                _myWmpMusic.play();
                _myWmpVideo.fastforward();
            }
            else
            {
                _myWmpVideo.play();
                _myWmpMusic.play();
            }
            // The form times the scroll from this value.
            _startTime = DateTime.Now;
            _state = emState.EM_STATE_FIRSTPIC;
        }

        /// <summary>
        /// 再生位置を初期化し、写真を読み込む
        /// </summary>
        public void Init( string picsPath )
        {
            // Looping stays off until Start sets it.
            _fgLoopPics = false;

            // step計算用カウント
            _currentStep = 0;

            // 各再生位置をリセット
            _myWmpVideo.position = 0;
            _myWmpMusic.position = 0;

            // 写真
            _loadPics( picsPath);

            _state = emState.EM_STATE_STOP;
        }

        /// <summary>
        /// 選択された（フルパス）フォルダの写真をSystem.Drawing.Imageのインスタンスとして読み込んで、リスト_picFileListへ格納する。
        /// </summary>
        /// <param name="picDir">フルパスのピクチャーフォルダ</param>
        private void _loadPics( string picDir  )
        {
            List<PicFile> tmpPicFileList = new List<PicFile>();
            List<string> fileNames = new List<string>();

            
            // A missing folder gives no pictures and no first or last picture.
            if( Directory.Exists(picDir) )
            {
                fileNames = new List<string>(Directory.GetFiles(picDir));
            }
            else
            {
                fileNames = new List<string>();
            }

            // The first and last checks below rely on this order.
            fileNames.Sort( PicFile.ComparePicFileName );

            Image tmpImg;
            PicFile picFile;

            foreach( string fileName in fileNames )
            {
                tmpImg = null;
                try
                {
                    // Files that are not images throw here and are skipped.
                    tmpImg = Image.FromFile( fileName );
                }
                catch( Exception )
                {
                    continue;
                }
                picFile = new PicFile( tmpImg, fileName );
                tmpPicFileList.Add( picFile );
            }

            _firstPicFile = null;
            _lastPicFile = null;
            // Only the first file in sort order can be the F picture, and only the last can be the
            // L picture. Both are removed, so the list count leaves them out.
            if( tmpPicFileList.Count > 0 && tmpPicFileList[0].IsFirstPic() )
            {
                _firstPicFile = tmpPicFileList[0];
                tmpPicFileList.Remove( _firstPicFile );

            }

            if( tmpPicFileList.Count > 0 && tmpPicFileList[tmpPicFileList.Count-1].IsLastPic() )
            {
                _lastPicFile = tmpPicFileList[tmpPicFileList.Count-1];
                tmpPicFileList.Remove( _lastPicFile );
            }
            _picFileList = tmpPicFileList;
        }

    }
}
