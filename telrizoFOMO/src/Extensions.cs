/*
 * Android UI helpers written as extensions and static methods. ColorWithAlpha copies a colour with
 * a new opacity. SetShiftMode turns shifting on or off for a BottomNavigationView, changing a
 * private field by reflection and then updating each item view. The DpToPixel overloads turn dp
 * into pixels, from a given context's metrics or from the application's. Drawable and Drawable<T>
 * load drawable resources through the application context.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gestures;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Internal;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Text;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using Java.Lang.Reflect;
using telrizo.FOMO.Core;
using Color = Android.Graphics.Color;
using FileProvider = Android.Support.V4.Content.FileProvider;
using Object = Java.Lang.Object;
using String = System.String;

namespace telrizo.FOMO
{
    public static class Extensions
    {
        public static Color ColorWithAlpha(this Color dis, float alpha)
        {
            // Alpha is scaled to 0–255 and truncated, so 0.5 gives 127 and 1.0 gives 255; values
            // outside 0–1 are not clamped here.
            return new Color(dis.R, dis.G, dis.B, (int)(alpha * 255));
        }

        public static void SetShiftMode(this BottomNavigationView bottomNavigationView, bool enableShiftMode, bool enableItemShiftMode)
        {
            // Any exception, a missing reflected field included, is caught and shown through
            // CoreApp.DoToastNoti and not rethrown.
            try
            {
                // get BottomNavigationMenuView
                var menuView = bottomNavigationView.GetChildAt(0) as BottomNavigationMenuView;

                // If the first child is not a BottomNavigationMenuView, nothing is changed.
                if (menuView == null)
                {
                    return;
                }

                // BottomNavigationMenuView - enable/disable the shifting mode for menu
                var shiftingMode = menuView.Class.GetDeclaredField("mShiftingMode");
                // The field is private, so access is opened only for the write and then closed;
                // the Java field wrapper is disposed after that.
                shiftingMode.Accessible = true;
                shiftingMode.SetBoolean(menuView, enableShiftMode);
                shiftingMode.Accessible = false;
                shiftingMode.Dispose();

                // BottomNavigationItemView - enable/disable the shifting mode for each item
                for (int i = 0; i < menuView.ChildCount; i++)
                {
                    if (menuView.GetChildAt(i) is BottomNavigationItemView item)
                    {
                        item.SetShiftingMode(enableItemShiftMode);
                        // After the shifting mode changes, the item's checked state is set again
                        // from its menu item data.
                        item.SetChecked(item.ItemData.IsChecked);
                    }
                }

                // Runs once, after the menu flag and every item flag are set.
                menuView.UpdateMenuView();
            }
            catch (System.Exception ex)
            {
                CoreApp.DoToastNoti(ex);
            }
        }



        /// <summary>
        /// Applies the device's dp scaling to the given value.
        /// </summary>
        /// <param name="dp">Dp.</param>
        /// <param name="ctx">Context.</param>
        public static int DpToPixel(this int dp, Context ctx)
        {
            // Uses the given context's display metrics and truncates toward zero; for example, 10
            // dp at density 2.75 is 27.5, which becomes 27 pixels.
            return (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, dp, ctx.Resources.DisplayMetrics);
        }

        public static int DpToPixel(this int dp)
        {
            // Same scaling, but it takes its density from the application context, so no context
            // argument is needed.
            return (int)(dp * Application.Context.Resources.DisplayMetrics.Density);
        }
        public static Drawable Drawable(int id)
        {
            return Drawable<Drawable>(id);
        }

        public static T Drawable<T>(int id) where T : Drawable
        {
            // The cast throws if the resource is not a T; a null result stays null.
            return (T)Android.Support.V4.Content.ContextCompat.GetDrawable(Application.Context, id);
        }
    }
}
