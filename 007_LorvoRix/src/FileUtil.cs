/*
 * Reads and writes plain-text string lists through one shared instance. SaveToFile writes a Title
 * header line and then each entry, and ReadCustomFile reads such a file back, dropping that
 * header, blank lines and repeats.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace LorvoRix
{
    class FileUtil
    {
        #region Singleton methods
        private static FileUtil _instance = new FileUtil();

        public static FileUtil Instance
        {
            get { return _instance; }
        }
        #endregion

        #region App Utilities

        public List<string> ReadCustomFile(string Name)
        {
            List<string> retList = new List<string>() ;

            try
            {
                string strLine;
                using (StreamReader sr = new StreamReader(Name))
                {
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        string strTemp = strLine.Trim();
                        if (strTemp.Length > 0)
                        {
                            // The header check uses the untrimmed line, so a line is skipped only
                            // when it is exactly Title or Default in any case. Repeats of a kept
                            // trimmed line are dropped, so A, B, A gives A, B.
                            string strUpperCase = strLine.ToUpper();
                            if ((strUpperCase != "TITLE") && (strUpperCase != "DEFAULT") && !retList.Contains(strTemp))
                            {
                                retList.Add(strTemp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors show a message box instead of being thrown, and the lines read before the
                // failure are still returned.
                MessageBox.Show(ex.Message);
            }
            return retList;
        }
        public List<string> SaveToFile (string Name, ref List<string> lst)
        {
            try
            {
                // Passing false overwrites any existing file. The Title line goes first so that
                // ReadCustomFile skips it on reading back.
                using (StreamWriter sw = new StreamWriter (Name, false))
                {
                    sw.WriteLine("Title");

                    foreach (string strLine in lst)
                    {
                        sw.WriteLine(strLine);
                    
                    }
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return lst;
        }

        #endregion
    }
}
