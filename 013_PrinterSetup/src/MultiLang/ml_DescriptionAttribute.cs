using System.ComponentModel;
using System.Resources;

namespace MultiLang
{
  /// <summary>
  /// Multilanguage version of the DescriptionAttribute
  /// </summary>
  class ml_DescriptionAttribute : DescriptionAttribute
  {

    /// <summary>
    /// Constructs class instance
    /// </summary>
    public ml_DescriptionAttribute(string StringID, string Text)
      : base(TR.Translate(StringID, Text))
    {
    }
  }
}
