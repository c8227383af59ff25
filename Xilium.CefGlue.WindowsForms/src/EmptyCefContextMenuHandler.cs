/*
 * Prunes a CEF context menu before it is shown. OnBeforeContextMenu hands the incoming model to
 * RemoveMenus, which deletes separators and any item whose label contains "(&O)", "(&B)" or
 * "(&F)". The pruned model is then passed on to the base handler.
 */
using System;
using System.Linq;

namespace Xilium.CefGlue.WindowsForms
{
    public class EmptyCefContextMenuHandler : CefContextMenuHandler
    {
        private CefMenuModel RemoveMenus(CefMenuModel model)
        {
            try
            {
                int count = 0;
                while ( count < model.Count )
                {
                    CefMenuItemType menuItem = model.GetItemTypeAt( count );
                    if ( menuItem == CefMenuItemType.Separator )
                    {
                        model.RemoveAt( count );
                        // Scanning restarts from index 0 after each removal. With [Back(&B),
                        // Separator, Copy], it removes Back, then the separator, keeps Copy and
                        // stops once count reaches 1.
                        count = 0;
                    }
                    else
                    {
                        string name = model.GetLabelAt( count );
                        if ( string.IsNullOrWhiteSpace( name )
                            || !( name.Contains( "(&O)" ) || name.Contains( "(&B)" ) || name.Contains( "(&F)" ) ) )
                        {
                            count++;
                        }
                        else
                        {
                            model.RemoveAt( count );
                            count = 0;
                        }
                    }
                }
            }
            catch ( Exception )
            {
                // Any exception while walking the menu empties the whole menu instead of leaving
                // it partly pruned.
                model.Clear();
            }

            // The same model instance is returned, modified in place.
            return model;
        }

        override protected void OnBeforeContextMenu( CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model )
        {
            // remove separators and the items with the access keys O, B and F
            CefMenuModel newmodel = RemoveMenus( model );
            // call base
            base.OnBeforeContextMenu( browser, frame, state, newmodel );
        }
    }
}
