/*
 * Shows Android dialogs and hands back the answer through a TaskCompletionSource that is replaced
 * on each call and completed by either button. bprompt awaits it and returns the yes/no answer.
 * sprompt shows a text input and returns at once; the typed text is obtained by awaiting
 * GetSResult on the same instance before another prompt replaces the completion source.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.App;
using Android.Text;
using System.Threading.Tasks;

namespace MisaRen
{
    public class Prompt
    {
        /// <summary>
        /// Either button completes this with true, so its value carries no answer; the answer is in
        /// bResult or sResult.
        /// </summary>
        TaskCompletionSource<bool> Fertig = new TaskCompletionSource<bool>();
        bool bResult;
        string sResult;

        public async Task<bool> bprompt(string msgtext, string Title, Android.Content.Context context)
        {
            Fertig = new TaskCompletionSource<bool>();
            bResult = false;
            var alert = new Android.App.AlertDialog.Builder(context);
            alert.SetMessage(msgtext);
            alert.SetTitle(Title);
            alert.SetPositiveButton(Resource.String.okay, delegate
            {
                bResult = true;
                Fertig.SetResult(true);
            });
            alert.SetNegativeButton(Resource.String.cancel, delegate
            {
                bResult = false;
                Fertig.SetResult(true);
            });
            Dialog dialog = alert.Create();
            dialog.Show();
            // This waits, without blocking the UI thread, until a button has set Fertig. Fertig is
            // made new at the start of each call.
            await Fertig.Task;
            return bResult;
        }

        public string sprompt(string msgtext, string Title, Android.Content.Context context, InputTypes InputType = InputTypes.ClassText)
        {
            Fertig = new TaskCompletionSource<bool>();
            sResult = "";
            var alert = new Android.App.AlertDialog.Builder(context);
            alert.SetMessage(msgtext);
            alert.SetTitle(Title);
            EditText inputedit = new EditText(context);
            inputedit.InputType = InputType;
            alert.SetView(inputedit);
            alert.SetPositiveButton(Resource.String.ok, delegate
            {
                // The text is read when OK is pressed, not when the dialog opens.
                sResult = inputedit.Text;
                Fertig.SetResult(true);
            });
            alert.SetNegativeButton(Resource.String.abbrechen, delegate
            {
                sResult = "";
                Fertig.SetResult(true);
            });
            Dialog dialog = alert.Create();
            dialog.Show();
            return sResult;
        }

        public async Task<string> GetSResult()
        {
            // Waits for the button press of the most recent prompt on this instance.
            await Fertig.Task;
            return sResult;
        }
    }
}
