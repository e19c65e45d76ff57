using System;
using Android.Widget;
using Android.Content;

namespace MisaRen
{
    /// <summary>
    /// Short user notices and a yes/no dialog.
    /// </summary>
    public class MessageBox
    {
        public static void Show(string msgtext)
        {
            // This uses the application context, so it needs no Activity and can be called from
            // non-UI classes such as PDABase.
            Toast.MakeText(Android.App.Application.Context, msgtext, ToastLength.Long).Show();
        }

        /// <summary>
        /// The dialog is shown without blocking. The value returned is the one held when Show
        /// returns.
        /// </summary>
        public static bool bprompt(string msgtext, Android.Content.Context context)
        {
            bool result = false;
            var alert = new Android.App.AlertDialog.Builder(context);
            alert.SetMessage(msgtext);
            alert.SetPositiveButton(Resource.String.okay, delegate
            {
                result = true;
            });
            alert.SetNegativeButton(Resource.String.cancel, delegate
            {
                result = false;
            });
            Android.App.Dialog dialog = alert.Create();
            dialog.Show();
            return result;
        }
    }
}
