using System.ComponentModel;
using System.Resources;

namespace MultiLang
{
  /// <summary>
  /// Multilanguage version of the DefaultValueAttribute.
  /// </summary>
  class ml_DefaultValueAttribute : DefaultValueAttribute
  {
    /// <summary>
    /// Constructs class instance.
    /// </summary>
    public ml_DefaultValueAttribute(string StringID, string Text)
      : base(TR.Translate(StringID, Text))
    {
    }
  }
}
