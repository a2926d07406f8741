/*
 * Lets list templates show View objects as their own items, with each cell displaying whatever
 * view it is bound to. ToCell wraps one view in a CustomViewCell, while the two templates build
 * ViewCells that swap in the bound view on every binding change.
 */
using System;
using Xamarin.Forms;

namespace Shared.Views
{

    public static class ViewUtils
    {
        public static CustomViewCell ToCell(this View view, bool selectionVisualEnabled = true)
        {
            return new CustomViewCell(selectionVisualEnabled) { View = view };
        }

        public static DataTemplate CreateViewDataTemplate<T>(Func<T, double> heightProvider) where T : View
        {
            return new DataTemplate(() =>
                       {
                           var cell = new ViewCell();

                           cell.BindingContextChanged += (s, a) =>
                                                         {
                                                             // The cast fails if a bound item is not a T, and
                                                             // heightProvider runs again with each new view, so
                                                             // the height follows the item.
                                                             T view = (T) cell.BindingContext;
                                                             cell.View = view;
                                                             cell.Height = heightProvider(view);
                                                         };

                           return cell;
                       }
                   );
        }

        /// <summary>
        /// One shared template instance, whose cells never set Height.
        /// </summary>
        public static DataTemplate ViewDataTemplate { get; } = new DataTemplate(() =>
        {
            var cell = new ViewCell();

            cell.BindingContextChanged += (s, a) =>
                                          {
                                              cell.View = (View) cell.BindingContext;
                                          };

            return cell;
        }
        );
    }
}
