using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace PecaEnding
{
    public class PicFile
    {
        private const string STR_LAST_PIC = "L";         // エンド写真の先頭にLをつける
        private const string STR_FIRST_PIC = "F";        // 開始写真の先頭にFをつける

        private Image _img;         // 画像
        private string _fullPath;   // フルパス

        //------------------
        // Property
        public Image Image
        {
            get { return _img; }
        }
        public string FileName
        {
            get { return Path.GetFileName( _fullPath ); }
        }
        public string FullPath
        {
            get { return _fullPath; }
        }

        //------------------
        // function

        /// <summary>
        /// ファイル名Lがついていたらエンディング画像
        /// </summary>
        /// <returns>エンド画像ならtrue、そうでなければfalse</returns>
        private static bool _isLastPic( string fileName )
        {
            // The prefix test ignores case, so any name starting with "L" or "l" counts as an end
            // picture. An empty name never matches.
            return string.Compare( fileName, 0, STR_LAST_PIC, 0, STR_LAST_PIC.Length, true ) == 0;
        }
        public bool IsLastPic()
        {
            return _isLastPic( FileName );
        }

        /// <summary>
        /// ファイル名Fがついていたら開始画像
        /// </summary>
        /// <returns>開始画像ならtrue、そうでなければfalse</returns>
        private static bool _isFirstPic( string fileName )
        {
            return string.Compare( fileName, 0, STR_FIRST_PIC, 0, STR_FIRST_PIC.Length, true ) == 0;
        }
        public bool IsFirstPic()
        {
            return _isFirstPic( FileName );
        }

        //------------------
        // コンストラクタ
        public PicFile( Image img, string fullPath )
        {
            _img = img;
            _fullPath = fullPath;
        }

        //------------
        // static
        /// <summary>
        ///  開始写真が一番先、終了写真が一番後、それ以外はファイル名順で前後が決まるCompare関数
        /// </summary>
        /// <param name="aFullPath">アイテム１（ファイルフルパス）</param>
        /// <param name="bFullPath">アイテム２（ファイルフルパス）</param>
        /// <returns>a>bが+、a<bが-、a==bが0を返す</returns>
        public static int ComparePicFileName( string aFullPath, string bFullPath )
        {
            string aFileName = Path.GetFileName( aFullPath );
            string bFileName = Path.GetFileName( bFullPath );

            // Start pictures are checked before end pictures, so an "F" name always sorts ahead of
            // everything else. Two names with the same prefix fall through to the name comparison.
            if( _isFirstPic( aFileName ) && !_isFirstPic( bFileName ) )
            {
                return -1;
            }
            if( !_isFirstPic( aFileName ) && _isFirstPic( bFileName ) )
            {
                return 1;
            }

            if( _isLastPic( aFileName ) && !_isLastPic( bFileName ) )
            {
                return 1;
            }
            if( !_isLastPic( aFileName ) && _isLastPic( bFileName ) )
            {
                return -1;
            }

            // This uses the current culture's ordering, not an ordinal one. For example, "F1.jpg",
            // "a.jpg" and "L1.jpg" sort in that order.
            return aFileName.CompareTo( bFileName );
        }
    }
}
