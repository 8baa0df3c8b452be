/*
 * Declares two placement values, Inside and Outside, with no attached behaviour.
 */
namespace AdornedControl
{
	public enum AdornerPlacement
	{
		Inside,
		Outside,
	}
}
