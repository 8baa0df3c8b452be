/*
 * Defines the two values, Inside and Outside, for where an adorner is placed.
 */
using System.Windows;
using System.Windows.Controls;

namespace AdornedControl
{
    public enum AdornerPlacement { Inside, Outside }
}
