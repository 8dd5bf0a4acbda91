using System.Windows;
using System.Windows.Media;

namespace DalveTroSetupUI.Util
{
   internal static class Extensions
   {
      /// <summary>
      /// Searches the visual tree children for an item of the specified type.
      /// </summary>
      /// <typeparam name="T">Type of child</typeparam>
      /// <param name="depObj">Starting point</param>
      /// <returns>The child found or null</returns>
      // ReSharper disable once UnusedMember.Global
      public static T FindVisualChild<T>( DependencyObject depObj ) where T : DependencyObject
      {
         if (null == depObj)
         {
            return null;
         }

         // Depth first, pre-order: the first match in child order is returned, even when a
         // shallower match sits under a later sibling.
         for (int i = 0 ; i < VisualTreeHelper.GetChildrenCount( depObj ) ; i++)
         {
            var child = VisualTreeHelper.GetChild( depObj , i );

            if (child is T)
               return (T)child;

            // search deeping into the tree
            var childOfChild = FindVisualChild<T>( child );
            if (childOfChild != null)
               return childOfChild;
         }

         return null;
      }    
   }
}
