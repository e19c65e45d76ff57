using System;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.App;
using Android.Text;

namespace MisaRen
{
    /// <summary>
    /// Confirm and text-input dialogs. Results are kept in fields shared by both methods, so one
    /// instance should run only one dialog at a time.
    /// </summary>
    public class Prompt
    {
        bool Fertig = false;
        bool bResult;
        string sResult;

        public bool bprompt(string msgtext, string Title, Android.Content.Context context)
        {
            Fertig = false;
            bResult = false;
            var alert = new Android.App.AlertDialog.Builder(context);
            alert.SetMessage(msgtext);
            alert.SetTitle(Title);
            alert.SetPositiveButton(Resource.String.okay, delegate
            {
                bResult = true;
            });
            alert.SetNegativeButton(Resource.String.cancel, delegate
            {
                bResult = false;
            });
            Dialog dialog = alert.Create();
            dialog.Show();
            // This waits in a loop until Fertig becomes true. Fertig is reset to false at the
            // start of each call.
            do { } while (!Fertig);
            return bResult;
        }

        public string sprompt(string msgtext, string Title, Android.Content.Context context, InputTypes InputType = InputTypes.ClassText)
        {
            Fertig = false;
            sResult = "";
            var alert = new Android.App.AlertDialog.Builder(context);
            alert.SetMessage(msgtext);
            alert.SetTitle(Title);
            EditText inputedit = new EditText(context);
            // The input is masked as a password field whatever InputType is passed.
            inputedit.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            alert.SetView(inputedit);
            alert.SetPositiveButton(Resource.String.ok, delegate
            {
                sResult = inputedit.Text;
            });
            alert.SetNegativeButton(Resource.String.abbrechen, delegate
            {
                sResult = "";
            });
            Dialog dialog = alert.Create();
            dialog.Show();
            // The dialog is not awaited, so this returns the value held at that moment. GetSResult
            // is there for reading the value after waiting.
            return sResult;
        }

        public string GetSResult()
        {
            do { } while (!Fertig);
            return sResult;
        }
    }
}
