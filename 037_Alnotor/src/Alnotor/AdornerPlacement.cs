namespace Alnotor
{
  /// <summary>
  /// The AdornerPlacement enumeration.
  /// </summary>
  public enum AdornerPlacement
  {
    /// <summary>
    /// Inside has value 0, so it is the default placement.
    /// </summary>
    Inside,
    Outside
  }
}
