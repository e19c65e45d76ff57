/*
 * Application object that holds the state all activities share: the PDABase, the device id and the
 * chosen theme id. MainActivity fills these in, and every activity calls SetOutfit to apply the
 * theme.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace MisaRen
{
    [Application]
    public class MainApp : Application
    {
        //
        // Felder
        //

        public PDABase m_PDABase;
        public string m_DeviceID;
        /// <summary>
        /// A resource style id, where 0 means no theme is applied.
        /// </summary>
        public int m_Theme;

        //
        // Konstruktoren
        //

        public MainApp(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
        }

        /// <summary>
        /// Does nothing below API 11. Otherwise it sets the theme when one is chosen, and for
        /// HoloValmetra it gives the action bar the Actionbar bitmap, stretched horizontally and
        /// aligned to the bottom.
        /// </summary>
        public void SetOutfit(Activity activity)
        {
            if(Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb) {
                if(m_Theme != 0)
                    activity.SetTheme(m_Theme);
                if(activity.ActionBar != null) {
                    if(m_Theme == Resource.Style.HoloValmetra) {
                        var background = new Android.Graphics.Drawables.BitmapDrawable(Android.Graphics.BitmapFactory.DecodeResource(Resources, Resource.Drawable.Actionbar));
                        background.Gravity = Android.Views.GravityFlags.FillHorizontal | Android.Views.GravityFlags.Bottom;
                        activity.ActionBar.SetBackgroundDrawable(background);
                    }
                }
            }
        }
    }
}
