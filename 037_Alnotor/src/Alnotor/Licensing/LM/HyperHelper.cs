/*
 * Opens a link through the Windows shell, choosing the launch style from the link's text, and
 * catches and drops any failure, so callers get no result.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace Alnotor.Licensing.LM
{
    class HyperHelper
    {
        public static void CallHyperLink(string link)
        {
            if (!string.IsNullOrEmpty(link))
            {
                try
                {
                    ProcessStartInfo psi = null;

                    if (link.EndsWith("exe"))
                        psi = new ProcessStartInfo(link, string.Empty);
                    else
                    {
                      // Links that do not start with "http", such as local paths, go to
                      // explorer.exe in quotes so a path with spaces stays one argument.
                      if (!link.StartsWith("http"))
                      {
                        link = "\"" + link + "\"";
                        psi = new ProcessStartInfo("explorer.exe", link);
                      }
                      else
                        psi = new ProcessStartInfo(link);
                    }

                    Process.Start(psi);
                }
                catch (Exception)
                {

                }
            }
        }
    } 
}
