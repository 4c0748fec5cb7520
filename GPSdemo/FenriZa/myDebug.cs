/*
 * Appends timestamped debug lines to a text file; its folder and name are held in static fields,
 * which the two properties can change before any call.
 */
using System;

using System.IO;

namespace FenriZa
{
    static class myDebug
    {
        #region Variables
        private static String m_strFilePath = "C:\\";
        private static String m_strFileName = "Debug.txt";
        #endregion

        #region Properties
        public static String DebugFilePath
        {
            get { return m_strFilePath; }
            set { m_strFilePath = value; }
        }

        public static String DebugFileName
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }

        #endregion

        /// <summary>
        /// Opens the file in append mode, which creates it if it does not exist, then writes one
        /// line and closes it again on every call.
        /// </summary>
        public static void DebugToFile(String Message)
        {
            String fullPath;
            String strMessage;
            StreamWriter file;

            // set the full path and name
            fullPath = m_strFilePath + "\\" + m_strFileName;

            // set the message line
            strMessage = DateTime.Now.ToString();
            // A tab separates the local DateTime.Now text from the caller's message.
            strMessage = strMessage + "\t" + Message;

            // write the file
            file = new System.IO.StreamWriter(fullPath, true);

            file.WriteLine(strMessage);

            file.Close();
        }
    }
}
