using System.ComponentModel;
using System.Resources;

namespace MultiLang
{
  /// <summary>
  /// Multilanguage version of the CategoryAttribute
  /// </summary>
  class ml_CategoryAttribute : CategoryAttribute
  {
    /// <summary>
    /// Constructs class instance.
    /// </summary>
    public ml_CategoryAttribute(string StringID, string Text)
      : base(TR.Translate(StringID, Text))
    {
    }
  }
}
