/*
 * Declares two attached properties: a progress label string that defaults to empty and a
 * close-button Visibility that defaults to Visible. Each has a static Get/Set pair that reads or
 * writes the value on any DependencyObject. Both are registered with Inherits, so a value set on
 * an ancestor flows down to descendants that set none of their own. Both also bind two-way by
 * default.
 */
using System.Windows;

namespace DalveTroSetupUI.Util
{
   public static class AttachedProperties
   {
      public static DependencyProperty ProgressLabelProperty = DependencyProperty.RegisterAttached("ProgressLabel", typeof(string), typeof(AttachedProperties), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
      public static DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.RegisterAttached("CloseButtonVisibility", typeof(Visibility), typeof(AttachedProperties), new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

      public static string GetProgressLabel( DependencyObject obj )
      {
         return (string)obj.GetValue( ProgressLabelProperty );
      }

      public static void SetProgressLabel( DependencyObject obj , string value )
      {
         obj.SetValue( ProgressLabelProperty , value );
      }

      public static Visibility GetCloseButtonVisibility( DependencyObject obj )
      {
         return (Visibility)obj.GetValue( CloseButtonVisibilityProperty );
      }

      public static void SetCloseButtonVisibility( DependencyObject obj , Visibility value )
      {
         obj.SetValue( CloseButtonVisibilityProperty , value );
      }
   }
}
