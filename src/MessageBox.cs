/*
 * Shows short feedback to the user on Android. Show pops up a long toast through the application
 * context, so it needs no activity. bprompt builds an alert dialog with OK and Cancel on the given
 * context and turns the button press into the result of a task.
 */
using System;
using Android.Widget;
using Android.Content;
using System.Threading.Tasks;

namespace MisaRen
{
    public class MessageBox
    {
        public static void Show(string msgtext)
        {
            Toast.MakeText(Android.App.Application.Context, msgtext, ToastLength.Long).Show();
        }

        /// <summary>
        /// The dialog is shown without blocking. The task returned ends with the user's answer.
        /// </summary>
        public static Task<bool> bprompt(string msgtext, Android.Content.Context context)
        {
            // The positive button completes this with true and the negative button with false.
            var result = new TaskCompletionSource<bool>();
            var alert = new Android.App.AlertDialog.Builder(context);
            alert.SetMessage(msgtext);
            alert.SetPositiveButton(Resource.String.okay, delegate
            {
                result.SetResult(true);
            });
            alert.SetNegativeButton(Resource.String.cancel, delegate
            {
                result.SetResult(false);
            });
            Android.App.Dialog dialog = alert.Create();
            dialog.Show();
            return result.Task;
        }
    }
}
