/*
 * Reads and writes any object as XML through XmlSerializer, with the type passed by the caller.
 * Loading catches every exception, so a missing file, unreadable XML or a wrong type all give
 * null, and the caller must cast a non-null result.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PecaEnding.Utils.Settings
{
    public static class XMLUtils
    {
        /// <summary>
        /// XMLファイルからオブジェクトを読み込む
        /// </summary>
        /// <returns>読み込んだオブジェクト、ファイルがないか読めなければnull</returns>
        public static object LoadFromXmlFile( Type type, string path )
        {
            try
            {
                using( FileStream fs = new FileStream( path, FileMode.Open, FileAccess.Read ) )
                {
                    return new XmlSerializer( type ).Deserialize( fs );
                }
            }
            catch( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// オブジェクトをXMLファイルへ保存する
        /// </summary>
        public static void SaveToXmlFile( Type type, object obj, string path )
        {
            // FileMode.Create overwrites an existing file; unlike loading, failures here are not
            // caught.
            using( FileStream fs = new FileStream( path, FileMode.Create ) )
            {
                new XmlSerializer( type ).Serialize( fs, obj );
            }
        }
    }
}
