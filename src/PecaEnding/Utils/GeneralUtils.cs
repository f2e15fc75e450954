/*
 * Builds the path of a settings file in the exe folder from a suffix, e.g. "_night" gives
 * setting_night.xml.
 */
using System;
using System.IO;

namespace PecaEnding.Utils
{
    public static class GeneralUtils
    {
        /// <summary>
        /// exeと同じフォルダの設定ファイル setting + suffix + .xml のパス
        /// </summary>
        public static string GetNamedSettingPath( string suffix )
        {
            return Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "setting" + suffix + ".xml" );
        }
    }
}
