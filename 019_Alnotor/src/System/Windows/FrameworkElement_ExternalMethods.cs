/*
 * These extension methods walk WPF element trees. FindParent climbs Parent and TemplatedParent
 * links to the first ancestor of a requested type. FindChild descends through ContentControl
 * content and Panel children. FindResource looks in each element's Resources along the same upward
 * links. Every search is depth-first, tries Parent before TemplatedParent, and returns null when
 * nothing matches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace System.Windows {
  public static class FrameworkElement_ExternalMethods {
    /// <summary>
    /// Dispatches to the overload for the element's kind. Any other DependencyObject returns null
    /// without searching.
    /// </summary>
    public static TParent FindParent<TParent>(this DependencyObject element) where TParent : DependencyObject {
      if (element is FrameworkElement)
        return (element as FrameworkElement).FindParent<TParent>();
      if (element is FrameworkContentElement)
        return (element as FrameworkContentElement).FindParent<TParent>();

      return null;
    }

    /// <summary>
    /// A direct Parent or TemplatedParent match wins before any deeper search. A templated parent
    /// one step away therefore beats a farther logical ancestor.
    /// </summary>
    public static TParent FindParent<TParent>(this FrameworkContentElement element) where TParent : DependencyObject {
      if (element.Parent is TParent)
        return element.Parent as TParent;
      if (element.TemplatedParent is TParent)
        return element.TemplatedParent as TParent;

      TParent p_parent = null;

      if (element.Parent is FrameworkElement) {
        p_parent = FindParent<TParent>(element.Parent as FrameworkElement);
        if (p_parent != null) return p_parent;
      }
      // Content elements can nest, such as a Run inside a Paragraph, so this branch keeps climbing
      // through them.
      if (element.Parent is FrameworkContentElement) {
        p_parent = FindParent<TParent>(element.Parent as FrameworkContentElement);
        if (p_parent != null) return p_parent;
      }

      if (element.TemplatedParent is FrameworkElement) {
        p_parent = FindParent<TParent>(element.TemplatedParent as FrameworkElement);
        if (p_parent != null) return p_parent;
      }

      return null;
    }

    /// <summary>
    /// Unlike the content-element overload, this one does not climb through a
    /// FrameworkContentElement parent.
    /// </summary>
    public static TParent FindParent<TParent>(this FrameworkElement element) where TParent : DependencyObject {
      if (element.Parent is TParent)
        return element.Parent as TParent;
      if (element.TemplatedParent is TParent)
        return element.TemplatedParent as TParent;

      TParent p_parent = null;

      if (element.Parent is FrameworkElement) {
        p_parent = FindParent<TParent>(element.Parent as FrameworkElement);
        if (p_parent != null) return p_parent;
      }

      if (element.TemplatedParent is FrameworkElement) {
        p_parent = FindParent<TParent>(element.TemplatedParent as FrameworkElement);
        if (p_parent != null) return p_parent;
      }

      return null;
    }

    /// <summary>
    /// Only the first match is returned. Panel children are searched in order, each one fully
    /// before the next. Controls that are neither ContentControl nor Panel, such as Border, are not
    /// entered.
    /// </summary>
    public static TChild FindChild<TChild>(this FrameworkElement element) where TChild : class {
      if (element is ContentControl)
      {
        var content = (element as ContentControl).Content;
        if (content is TChild)
          return content as TChild;
        else if (content is FrameworkElement)
          return FindChild<TChild>(content as FrameworkElement);
      }
      else if (element is Panel) {
        foreach (var child in (element as Panel).Children) {
          if (child is TChild)
            return child as TChild;
          if (child is FrameworkElement) {
            var item = FindChild<TChild>(child as FrameworkElement);
            if (item != null) return item;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// An entry under the key that is not a TResource counts as missing, and the search goes on
    /// upward.
    /// </summary>
    public static TResource FindResource<TResource>(this FrameworkElement element, object key) where TResource : class {
      var value = element.Resources[key] as TResource;
      if (value != null)
        return value;

      if (element.Parent is FrameworkElement) {
        value = FindResource<TResource>(element.Parent as FrameworkElement, key);
        if (value != null) return value;
      }

      if (element.TemplatedParent is FrameworkElement) {
        value = FindResource<TResource>(element.TemplatedParent as FrameworkElement, key);
        if (value != null) return value;
      }

      return null;
    }
  }
}
