/*
 * Describes one licensing problem as a translated description, a numeric status and a code, and
 * produces the fixed set of problems the license manager can report. Generaterules builds new
 * objects on every call, translating the texts at that moment. It lists them in CodeTypes order,
 * so index i of its result holds the rule whose code is i, and GetTerminalsForSimpleMode picks
 * rules by that index. License.TryAddProblem deduplicates problems by code, and the list builders
 * use the highest status as a row's image index.
 */
namespace LicenseManagerProgram {
   using MultiLang;
   using System.Collections.Generic;

   public class LicenseProblem {
      public string description;
      public int status;
      public int code;

      /// <summary>
      /// Statuses are compared numerically and used as ImageList indexes by the list builders, so
      /// their numeric values matter, not just their names.
      /// </summary>
      public static class Types {
         public enum StatusTypes {
            Warrning = 2,
            Err = 3,
            Info = 3
         }

         /// <summary>
         /// These codes are the keys that TryAddProblem deduplicates on. Their values also match
         /// each rule's position in the Generaterules result.
         /// </summary>
         public enum CodeTypes {
            ANOTHER_PRODUCT_FOUND = 0,
            EQUAL_LICENSE_ID = 1,
            TERMINAL_ID_BANNED = 2,
            FOREIGN_LICENSE_SELECTED = 3,
            LICENSE_EXPIRED = 4,
            LICENSE_NO_TERMINAL_ID = 5,
            LICENSE_NOT_VERIFED = 6,
            TERMINAL_NOT_CONNECT = 7,
            SERVER_SECURITY_EXCEPTION = 8,
            clienthandleerror = 9
         }
      }

      /// <summary>
      /// Правила поведения LM
      /// Указывается тип проблемы, чем больше чиспло у status, тем менее допустим терминал и ниже приоритет
      /// </summary>
      public LicenseProblem(string description, int status, int code) {
         this.description = description;
         this.status = status;
         this.code = code;
      }

      /// <summary>
      /// Adding, removing or reordering entries here shifts the positions that callers index by.
      /// </summary>
      public static List<LicenseProblem> Generaterules() {
         var result = new List<LicenseProblem>() {
            new LicenseProblem(TR.Translate("AU4ZWQ-89", "License from another product"), (int)Types.StatusTypes.Info, (int)Types.CodeTypes.ANOTHER_PRODUCT_FOUND),
            new LicenseProblem(TR.Translate("AU4ZWQ-90", "This mobile device has several licenses. " +
            "Switch to advanced mode to view details."), (int)Types.StatusTypes.Warrning, (int)Types.CodeTypes.EQUAL_LICENSE_ID),
            new LicenseProblem(TR.Translate("AU4ZWg-91", "This terminal is banned"), (int)Types.StatusTypes.Err, (int)Types.CodeTypes.TERMINAL_ID_BANNED),
            new LicenseProblem(TR.Translate("AU4ZWw-92", "License from another product found"), (int)Types.StatusTypes.Warrning, (int)Types.CodeTypes.FOREIGN_LICENSE_SELECTED),
            new LicenseProblem(TR.Translate("AU4ZXQ-93", "License expired"), (int)Types.StatusTypes.Err, (int)Types.CodeTypes.LICENSE_EXPIRED),
            new LicenseProblem(TR.Translate("AU4ZXw-94", "Mobile device not licensed"), (int)Types.StatusTypes.Err, (int)Types.CodeTypes.LICENSE_NO_TERMINAL_ID),
            new LicenseProblem(TR.Translate("AU4ZYA-95", "License is not verified by the terminal server"), (int)Types.StatusTypes.Err, (int)Types.CodeTypes.LICENSE_NOT_VERIFED),
            new LicenseProblem(TR.Translate("AU4ZYg-96", "This mobile device is not connected to the server"), (int)Types.StatusTypes.Warrning, (int)Types.CodeTypes.TERMINAL_NOT_CONNECT),
            new LicenseProblem(TR.Translate("AU4ZYw-97", "Error validating a license. Correct operation not guaranteed"), (int)Types.StatusTypes.Err, (int)Types.CodeTypes.SERVER_SECURITY_EXCEPTION),
            new LicenseProblem(TR.Translate("AU4ZZA-98", "editable text, for an error on an experiment") , (int)Types.StatusTypes.Err, (int)Types.CodeTypes.clienthandleerror)
         };
         return result;
      }
   }
}
