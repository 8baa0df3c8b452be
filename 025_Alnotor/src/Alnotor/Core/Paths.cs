/*
 * Builds paths under the machine-wide common application data folder from a fixed company name and
 * a given program name, creating folders as paths are resolved. GetApplicationDataFilePath creates
 * only the parent folder of the file, so a name such as Sub\data.json creates Sub but not the
 * file.
 */
using System;
using System.IO;

namespace Alnotor.Core
{
  public static class Paths
  {
    #region Const

    public const string Company = "Alnotor";

    #endregion

    #region Folders

    public static string ToApplicationDataCompany
    {
      get
      {
        var result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company);
        CreateFolderIfNotExist(result);
        return result;
      }
    }

    public static string GetApplicationDataProgramPath(string programName)
    {
      var result = Path.Combine(ToApplicationDataCompany, programName);
      Directory.CreateDirectory(result);

      return result;
    }

    #endregion

    #region ApplicationData

    public static string GetApplicationDataFilePath(string programName, string fileName)
    {
      var result = Path.Combine(GetApplicationDataProgramPath(programName), fileName);
      CreateFolderIfNotExist(result);

      return result;
    }

    #endregion

    private static void CreateFolderIfNotExist(string path)
    {
      // Takes a path and creates its parent folder, not the path itself.
      var f = Path.GetDirectoryName(path);
      if (!Directory.Exists(f))
        Directory.CreateDirectory(f);
    }
  }
}
