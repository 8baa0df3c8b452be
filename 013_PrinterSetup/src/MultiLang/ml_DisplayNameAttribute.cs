using System.ComponentModel;
using System.Resources;

namespace MultiLang
{
  /// <summary>
  /// Multilanguage version of the DisplayNameAttribute
  /// </summary>
  class ml_DisplayNameAttribute : DisplayNameAttribute
  {

    /// <summary>
    /// Constructs class instance
    /// </summary>
    public ml_DisplayNameAttribute(string StringID, string Text)
      : base(TR.Translate(StringID, Text))
    {
    }
  }
}
