/*
 * A Windows Forms window that edits, saves and plays an ending: a video with music, photos flipped
 * over the video at each step, an elapsed-time caption and a scrolling line of text. Named
 * Settings objects live in cmbSetting. Selecting one copies its values into the controls, and
 * _controlsToSetting copies them back before Start, Save and closing. EndingManage runs playback
 * through three timers: tmStep advances the steps, tmFlip hides each photo after FlippingMilliSec,
 * and tmScroll moves the scroll text. Fonts and colours are kept as strings in fields, since only
 * the font dialog changes them, and an empty string means the design-time look.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PecaEnding.Forms
{
    public partial class frmPeCaEnding : Form
    {
        /// <summary>
        /// Owns both players and the photo list; created once in the constructor and reused for
        /// every setting and every run.
        /// </summary>
        private EndingManage _endingManage;
        /// <summary>
        /// The setting currently shown in the controls; Save and closing write into this object,
        /// and it stays set while the combo has no selection.
        /// </summary>
        private Settings _setting;

        // フォントと色（空ならデザイン時のまま）
        private string _fontComment, _colorComment, _fontScroll, _colorScroll, _fontIntervalText, _colorIntervalText;
        /// <summary>
        /// Design-time font and colour of lblIntervalText, so an empty font or colour string in a
        /// setting can restore them after another setting has replaced them.
        /// </summary>
        private Font _designFontIntervalText;
        private Color _designColorIntervalText;

        //------------------
        // コンストラクタ
        //------------------
        public frmPeCaEnding()
        {
            InitializeComponent();
            // Captured right after InitializeComponent and before the SelectedItem change below,
            // which already applies a setting's font.
            _designFontIntervalText = lblIntervalText.Font;
            _designColorIntervalText = lblIntervalText.ForeColor;
            // Must exist before cmbSetting.SelectedItem is set, because the selection handler uses
            // it at once.
            _endingManage = new EndingManage( axWmpVideo, axWmpMusic );

            // exeと同じフォルダの設定を読み込む
            Settings setting = new Settings();
            // The default setting is the first item; when its file is missing, the freshly
            // constructed object is kept as it is.
            Settings.LoadFromXmlFile( setting.GetSettingPath(), ref setting );
            cmbSetting.Items.Add( setting );
            // Named settings come from setting_*.xml files in the exe folder; a file whose load
            // leaves named null is skipped.
            foreach( string path in Directory.GetFiles( AppDomain.CurrentDomain.BaseDirectory, "setting_*.xml" ) )
            {
                Settings named = null;
                Settings.LoadFromXmlFile( path, ref named );
                if( named != null )
                {
                    cmbSetting.Items.Add( named );
                }
            }
            // Selecting the item raises cmbSetting_SelectedIndexChanged, which fills every control
            // from this setting.
            cmbSetting.SelectedItem = setting;

            // A width of zero means no window size was ever saved; bounds are read here only from
            // the default setting in setting.xml, while closing writes them into whichever setting
            // is selected.
            if( setting.FormWidth > 0 )
            {
                // Manual start position keeps Show from moving the window away from the restored
                // bounds.
                StartPosition = FormStartPosition.Manual;
                Bounds = new Rectangle( setting.FormX, setting.FormY, setting.FormWidth, setting.FormHeight );
                splitBottomMessage.SplitterDistance = setting.BottomMessageSplitterPosX;
            }
        }

        //------------------
        // 設定
        //------------------
        private void cmbSetting_SelectedIndexChanged( object sender, EventArgs e )
        {
            // With nothing selected the handler returns and the previous setting stays current.
            if( cmbSetting.SelectedItem == null )
            {
                return;
            }
            _setting = (Settings)cmbSetting.SelectedItem;

            txtVideoPath.Text = _setting.VideoPath;
            txtMusicPath.Text = _setting.MusicPath;
            txtPicsFolderPath.Text = _setting.PicsFolderPath;
            txtScrollPath.Text = _setting.ScrollPath;
            // Each NumericUpDown throws ArgumentOutOfRangeException when the stored value lies
            // outside its Minimum..Maximum range.
            numMusicSec.Value = _setting.MusicSec;
            numStepMin.Value = _setting.StepMin;
            numFlippingMilliSec.Value = _setting.FlippingMilliSec;
            numVolVideo.Value = _setting.VolVideo;
            numVolMusic.Value = _setting.VolMusic;
            numVolVideoFlip.Value = _setting.VolVideoFlip;
            numVolMusicFlip.Value = _setting.VolMusicFlip;
            numIntervalTextX.Value = _setting.IntervalTextX;
            numIntervalTextY.Value = _setting.IntervalTextY;
            txtBottomRight1.Text = _setting.BottomRight1;
            txtBottomRight2.Text = _setting.BottomRight2;
            _fontComment = _setting.FontComment;
            _colorComment = _setting.ColorComment;
            _fontScroll = _setting.FontScroll;
            _colorScroll = _setting.ColorScroll;
            _fontIntervalText = _setting.FontIntervalText;
            _colorIntervalText = _setting.ColorIntervalText;
            // Flags are stored as ints: only 1 checks a box, any other value leaves it unchecked.
            chkIntervalTextXCenter.Checked = _setting.IntervalTextXCenter == 1;
            chkIntervalTextYCenter.Checked = _setting.IntervalTextYCenter == 1;
            chkDispIntervalTextOverPic.Checked = _setting.DispIntervalTextOverPic == 1;
            chkRotationPic.Checked = _setting.RotationPic == 1;
            chkExpandPic.Checked = _setting.ExpandPic == 1;
            chkReductPic.Checked = _setting.ReductPic == 1;
            chkCenterPic.Checked = _setting.CenterPic == 1;
            chkHideSettingPanelsOnPlay.Checked = _setting.HideSettingPanelsOnPlay == 1;
            chkMaximizeWindowOnPlay.Checked = _setting.MaximizeWindowOnPlay == 1;
            chkIntervalPattern.Checked = _setting.IntervalPattern == 1;

            // The fields and controls above must be set first, because _initPics sizes the opening
            // photo by the picture checkboxes and _applyFonts places the caption by the position
            // controls.
            _setVideo();
            _endingManage.urlMusic = txtMusicPath.Text;
            _initPics();
            _applyFonts();
        }

        /// <summary>
        /// 画面の値を今の設定へ入れる
        /// </summary>
        private void _controlsToSetting()
        {
            _setting.VideoPath = txtVideoPath.Text;
            _setting.MusicPath = txtMusicPath.Text;
            _setting.PicsFolderPath = txtPicsFolderPath.Text;
            _setting.ScrollPath = txtScrollPath.Text;
            _setting.MusicSec = (int)numMusicSec.Value;
            _setting.StepMin = (int)numStepMin.Value;
            _setting.FlippingMilliSec = (int)numFlippingMilliSec.Value;
            _setting.VolVideo = (int)numVolVideo.Value;
            _setting.VolMusic = (int)numVolMusic.Value;
            _setting.VolVideoFlip = (int)numVolVideoFlip.Value;
            _setting.VolMusicFlip = (int)numVolMusicFlip.Value;
            _setting.IntervalTextX = (int)numIntervalTextX.Value;
            _setting.IntervalTextY = (int)numIntervalTextY.Value;
            _setting.BottomRight1 = txtBottomRight1.Text;
            _setting.BottomRight2 = txtBottomRight2.Text;
            // Fonts and colours come from the fields that _chooseFont fills, not from any control.
            _setting.FontComment = _fontComment;
            _setting.ColorComment = _colorComment;
            _setting.FontScroll = _fontScroll;
            _setting.ColorScroll = _colorScroll;
            _setting.FontIntervalText = _fontIntervalText;
            _setting.ColorIntervalText = _colorIntervalText;
            // Checkboxes become 1 or 0, matching the == 1 tests used when loading.
            _setting.IntervalTextXCenter = chkIntervalTextXCenter.Checked ? 1 : 0;
            _setting.IntervalTextYCenter = chkIntervalTextYCenter.Checked ? 1 : 0;
            _setting.DispIntervalTextOverPic = chkDispIntervalTextOverPic.Checked ? 1 : 0;
            _setting.RotationPic = chkRotationPic.Checked ? 1 : 0;
            _setting.ExpandPic = chkExpandPic.Checked ? 1 : 0;
            _setting.ReductPic = chkReductPic.Checked ? 1 : 0;
            _setting.CenterPic = chkCenterPic.Checked ? 1 : 0;
            _setting.HideSettingPanelsOnPlay = chkHideSettingPanelsOnPlay.Checked ? 1 : 0;
            _setting.MaximizeWindowOnPlay = chkMaximizeWindowOnPlay.Checked ? 1 : 0;
            _setting.IntervalPattern = chkIntervalPattern.Checked ? 1 : 0;
        }

        /// <summary>
        /// コンボの名前の設定へ画面の値を入れて保存する。新しい名前なら設定を増やす
        /// </summary>
        private void btnSave_Click( object sender, EventArgs e )
        {
            // The combo's typed text names the target; when several items share the name the last
            // one wins, and an unknown name creates a new Settings with its own file.
            string name = cmbSetting.Text.Trim();
            Settings setting = null;
            foreach( Settings item in cmbSetting.Items )
            {
                if( item.SettingName == name )
                {
                    setting = item;
                }
            }
            if( setting == null )
            {
                setting = new Settings( name );
                cmbSetting.Items.Add( setting );
            }
            _setting = setting;
            // Only the chosen setting receives the controls' values; the previously shown object
            // is left as it was in memory.
            _controlsToSetting();
            Settings.SaveToXmlFile( _setting.GetSettingPath(), _setting );
            // Reselecting reloads the controls from the saved setting, which also reloads the
            // video length and the photo folder.
            cmbSetting.SelectedItem = _setting;
        }

        private void frmPeCaEnding_FormClosing( object sender, FormClosingEventArgs e )
        {
            _controlsToSetting();
            // When the window is maximised or minimised, RestoreBounds gives its normal-state
            // rectangle, so the saved size is the one to restore at the next start.
            Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            _setting.FormX = bounds.X;
            _setting.FormY = bounds.Y;
            _setting.FormWidth = bounds.Width;
            _setting.FormHeight = bounds.Height;
            _setting.BottomMessageSplitterPosX = splitBottomMessage.SplitterDistance;
            // Saving on close keeps unsaved control edits in the selected setting's file even
            // without pressing Save.
            Settings.SaveToXmlFile( _setting.GetSettingPath(), _setting );
        }

        //------------------
        // ファイル選択
        //------------------
        private void btnVideo_Click( object sender, EventArgs e )
        {
            if( _browseFile( txtVideoPath ) )
            {
                _setVideo();
            }
        }

        private void btnMusic_Click( object sender, EventArgs e )
        {
            if( _browseFile( txtMusicPath ) )
            {
                _endingManage.urlMusic = txtMusicPath.Text;
            }
        }

        private void btnPicsFolder_Click( object sender, EventArgs e )
        {
            if( dlgFolder.ShowDialog( this ) == DialogResult.OK )
            {
                txtPicsFolderPath.Text = dlgFolder.SelectedPath;
                _initPics();
            }
        }

        private void btnScrollFile_Click( object sender, EventArgs e )
        {
            // The scroll file is read only when Start is pressed, so nothing is reloaded here.
            _browseFile( txtScrollPath );
        }

        /// <summary>
        /// ファイルを選ばせてtxtへ入れる。選んだらtrue
        /// </summary>
        private bool _browseFile( TextBox txt )
        {
            // Cancelling leaves the text box unchanged and returns false, so callers skip
            // reloading.
            if( dlgOpenFile.ShowDialog( this ) != DialogResult.OK )
            {
                return false;
            }
            txt.Text = dlgOpenFile.FileName;
            return true;
        }

        private void _setVideo()
        {
            _endingManage.urlVideo = txtVideoPath.Text;
            // Shows whatever length string EndingManage reports right after the URL is set.
            lblVideoLength.Text = _endingManage.getLengthStr();
        }

        /// <summary>
        /// 写真を読み込み直し、枚数と開始写真を出す
        /// </summary>
        private void _initPics()
        {
            _endingManage.Init( _pathOrDefault( txtPicsFolderPath.Text, EndingManage.PICS_FOLDER ) );
            // A folder with F.png, a.png, b.png and L.png shows 2枚 because the opening and closing
            // photos are not counted; a missing folder shows 0枚 and the picture is hidden.
            lblPicNum.Text = _endingManage.getPicNumWithoutFirstLast() + "枚";
            _showPic( _endingManage.GetStateImage() );
        }

        /// <summary>
        /// 空ならexeと同じフォルダのdefaultName
        /// </summary>
        private static string _pathOrDefault( string path, string defaultName )
        {
            // Only an exact empty string falls back, so a path of spaces passes through and null
            // returns null; an empty photo path becomes PICS_FOLDER under the exe folder.
            return path == string.Empty ? Path.Combine( AppDomain.CurrentDomain.BaseDirectory, defaultName ) : path;
        }

        //------------------
        // フォント
        //------------------
        private void btnFontComment_Click( object sender, EventArgs e )
        {
            _chooseFont( lblBottomRight1, ref _fontComment, ref _colorComment );
        }

        private void btnFontScroll_Click( object sender, EventArgs e )
        {
            _chooseFont( lblScroll, ref _fontScroll, ref _colorScroll );
        }

        private void btnFontIntervalText_Click( object sender, EventArgs e )
        {
            _chooseFont( lblIntervalText, ref _fontIntervalText, ref _colorIntervalText );
        }

        private void _chooseFont( Label lbl, ref string font, ref string color )
        {
            // The dialog opens on the label's current look, and cancelling changes nothing.
            dlgFont.Font = lbl.Font;
            dlgFont.Color = lbl.ForeColor;
            if( dlgFont.ShowDialog( this ) == DialogResult.OK )
            {
                // Stored as invariant strings such as Arial, 12pt, and as HTML colours (a name for
                // named colours, #RRGGBB otherwise), so they round-trip through the XML file.
                font = new FontConverter().ConvertToInvariantString( dlgFont.Font );
                color = ColorTranslator.ToHtml( dlgFont.Color );
                _applyFonts();
            }
        }

        private void _applyFonts()
        {
            // Comment and scroll labels fall back to the bottom panel's font and colour, while the
            // caption falls back to its own design-time values.
            _applyFont( lblBottomRight1, splitBottomMessage.Font, splitBottomMessage.ForeColor, _fontComment, _colorComment );
            _applyFont( lblBottomRight2, splitBottomMessage.Font, splitBottomMessage.ForeColor, _fontComment, _colorComment );
            _applyFont( lblScroll, splitBottomMessage.Font, splitBottomMessage.ForeColor, _fontScroll, _colorScroll );
            _applyFont( lblIntervalText, _designFontIntervalText, _designColorIntervalText, _fontIntervalText, _colorIntervalText );
            // Placed again because a new font can change the label's Width and Height, which the
            // centring uses.
            _placeIntervalText();
        }

        private static void _applyFont( Label lbl, Font designFont, Color designColor, string font, string color )
        {
            // An empty or null string picks the fallback; otherwise the string is parsed the same
            // way _chooseFont wrote it.
            lbl.Font = string.IsNullOrEmpty( font ) ? designFont : (Font)new FontConverter().ConvertFromInvariantString( font );
            lbl.ForeColor = string.IsNullOrEmpty( color ) ? designColor : ColorTranslator.FromHtml( color );
        }

        //------------------
        // 再生
        //------------------
        private void btnStart_Click( object sender, EventArgs e )
        {
            // Unsaved edits in the controls are used for this run without being written to a file.
            _controlsToSetting();
            // Reloading resets EndingManage to the opening photo and picks up files added to the
            // folder since the last load.
            _initPics();
            // Steps are counted in seconds of video, e.g. StepMin 15 gives 900.
            _endingManage.stepSec = _setting.StepMin * 60;
            _endingManage.Start( _setting.IntervalPattern == 1, _setting.RotationPic == 1 );
            // setTimer derives tmStep's interval from MusicSec and the video length; with a 7200 s
            // video, 1800 s steps and MusicSec 60 it is 14250 ms.
            _endingManage.setTimer( tmStep, _setting.MusicSec, _endingManage.getLength() );
            tmStep.Start();

            string scrollPath = _pathOrDefault( _setting.ScrollPath, EndingManage.SCROLL_FILE );
            // The file's lines are joined with a full-width space into one line; a missing file
            // gives an empty scroll.
            lblScroll.Text = File.Exists( scrollPath ) ? string.Join( "　", File.ReadAllLines( scrollPath ) ) : string.Empty;
            // Starting at the panel's width puts the text just past the right edge.
            lblScroll.Left = splitBottomMessage.Panel1.Width;
            tmScroll.Start();
            lblBottomRight1.Text = _setting.BottomRight1;
            lblBottomRight2.Text = _setting.BottomRight2;

            if( _setting.HideSettingPanelsOnPlay == 1 )
            {
                panelSetting.Visible = false;
            }
            if( _setting.MaximizeWindowOnPlay == 1 )
            {
                WindowState = FormWindowState.Maximized;
            }
            lblIntervalText.Text = _endingManage.getCastingTimeText();
            // The opening photo is flipped, so tmFlip hides it after FlippingMilliSec.
            _flip( true );
        }

        private void btnStop_Click( object sender, EventArgs e )
        {
            // All three timers and both players stop, and _initPics then puts the opening photo
            // back for the next Start.
            tmStep.Stop();
            tmFlip.Stop();
            tmScroll.Stop();
            axWmpVideo.Ctlcontrols.stop();
            axWmpMusic.Ctlcontrols.stop();
            _initPics();
            lblIntervalText.Visible = false;
            panelSetting.Visible = true;
            WindowState = FormWindowState.Normal;
        }

        private void frmPeCaEnding_KeyDown( object sender, KeyEventArgs e )
        {
            if( e.KeyCode == Keys.Escape )
            {
                btnStop_Click( sender, e );
            }
        }

        private void tmStep_Tick( object sender, EventArgs e )
        {
            // step returns false once the end is reached, and the final state holds the closing
            // photo.
            bool fgContinue = _endingManage.step();
            if( fgContinue )
            {
                lblIntervalText.Text = _endingManage.getCastingTimeText();
            }
            else
            {
                // The caption is not updated on the final step, so it keeps the last elapsed text,
                // e.g. 45分経過・・・ for a one-hour video with 15-minute steps.
                tmStep.Stop();
            }
            // Passing false on the final step leaves the closing photo on screen instead of hiding
            // it.
            _flip( fgContinue );
        }

        /// <summary>
        /// 今の状態の写真を動画の上に出す。fgFlipならFlippingMilliSec後に隠す、そうでなければ出したまま
        /// </summary>
        private void _flip( bool fgFlip )
        {
            _placeIntervalText();
            Image img = _endingManage.GetStateImage();
            _showPic( img );
            // The caption shows when there is no photo, and over a photo only when
            // DispIntervalTextOverPic is 1.
            lblIntervalText.Visible = img == null || _setting.DispIntervalTextOverPic == 1;
            // While a photo is shown the Flip volumes apply, otherwise the normal ones.
            _setVolume( img != null );
            // Stopping first cancels a hide still pending from the previous step, so the new photo
            // gets its full time; Timer.Interval rejects values below 1.
            tmFlip.Stop();
            tmFlip.Interval = _setting.FlippingMilliSec;
            // With no photo, or on the final step, the timer stays off and nothing is hidden
            // later.
            tmFlip.Enabled = img != null && fgFlip;
        }

        private void tmFlip_Tick( object sender, EventArgs e )
        {
            // One-shot: the timer stops itself, then the photo is hidden, the caption shown and
            // the normal volumes restored.
            tmFlip.Stop();
            picMain.Visible = false;
            lblIntervalText.Visible = true;
            _setVolume( false );
        }

        private void _setVolume( bool fgFlip )
        {
            _endingManage.setVideoVolume( fgFlip ? _setting.VolVideoFlip : _setting.VolVideo );
            _endingManage.setMusicVolume( fgFlip ? _setting.VolMusicFlip : _setting.VolMusic );
        }

        /// <summary>
        /// 写真を動画の大きさに合わせて出す。nullなら隠す
        /// </summary>
        private void _showPic( Image img )
        {
            picMain.Image = img;
            picMain.Visible = img != null;
            if( img == null )
            {
                return;
            }
            // A photo counts as larger when it exceeds the video area in either direction, e.g.
            // 1920x1080 in a 1280x720 player.
            bool fgLarger = img.Width > axWmpVideo.Width || img.Height > axWmpVideo.Height;
            // Larger photos are zoomed to fit, keeping their aspect ratio, only with ReductPic,
            // and smaller ones only with ExpandPic; otherwise the photo keeps its size, centred
            // with CenterPic or at the top left.
            if( fgLarger ? chkReductPic.Checked : chkExpandPic.Checked )
            {
                picMain.SizeMode = PictureBoxSizeMode.Zoom;
            }
            else
            {
                picMain.SizeMode = chkCenterPic.Checked ? PictureBoxSizeMode.CenterImage : PictureBoxSizeMode.Normal;
            }
        }

        private void _placeIntervalText()
        {
            // Positions are relative to the video control's bounds: a 200-wide label centred in a
            // 1280-wide video sits at Left + (1280 - 200) / 2 = Left + 540, and without centring
            // the X and Y values are offsets from its top left.
            Rectangle area = axWmpVideo.Bounds;
            lblIntervalText.Location = new Point(
                area.Left + ( chkIntervalTextXCenter.Checked ? ( area.Width - lblIntervalText.Width ) / 2 : (int)numIntervalTextX.Value ),
                area.Top + ( chkIntervalTextYCenter.Checked ? ( area.Height - lblIntervalText.Height ) / 2 : (int)numIntervalTextY.Value ) );
        }

        private void axWmpVideo_SizeChanged( object sender, EventArgs e )
        {
            // Keeps the caption aligned when the player is resized, such as on maximising at
            // Start.
            _placeIntervalText();
        }

        /// <summary>
        /// スクロールをMusicSecで右から左へ流す
        /// </summary>
        private void tmScroll_Tick( object sender, EventArgs e )
        {
            int width = splitBottomMessage.Panel1.Width;
            // rate is the elapsed fraction of MusicSec since EndingManage's start time. Over rate
            // 0 to 1 the label travels the panel width plus its own width, e.g. panel 800, label
            // 400, 30 s of 60: 800 - 600 = 200. The timer runs until Stop, so past 1 the text
            // moves on out of sight.
            double rate = ( DateTime.Now - _endingManage.startTime ).TotalSeconds / _setting.MusicSec;
            lblScroll.Left = width - (int)( ( width + lblScroll.Width ) * rate );
        }
    }
}
