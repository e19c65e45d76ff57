/*
 * Builds the service/setup screen from values and settings read through the application's PDABase.
 * It appends the device ID and the data directory to layout labels, and the sync directory too
 * when the sync mode is SYNCDIR. Each action button is wired when its menu setting, true by
 * default, allows it, and hidden when it does not. The actions open a record form, transfer master
 * data, transfer captured data and then broadcast a media event for the data directory, or ask for
 * a password before changing settings.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;

namespace MisaRen
{
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------

    [Activity(Label = "Service / Setup")]
    public class FormServiceActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ((MainApp)Application).SetOutfit(this);

            SetContentView(Resource.Layout.service_layout);

            // += appends the values to the captions already in the layout.
            FindViewById<TextView>(Resource.Id.textDeviceID).Text += ((MainApp)Application).m_DeviceID;
            FindViewById<TextView>(Resource.Id.textPDADir).Text += ((MainApp)Application).m_PDABase.PDADir;

            TextView textSyncDir = FindViewById<TextView>(Resource.Id.textSYNCDIR);
            // The sync mode defaults to "SYNCDIR", and the sync directory defaults to the data
            // directory plus "sync/".
            if (((MainApp)Application).m_PDABase.GetEinstellungString("SYNCMODE", "SYNCDIR") == "SYNCDIR")
                textSyncDir.Text += ((MainApp)Application).m_PDABase.GetEinstellungString("SYNCDIR", ((MainApp)Application).m_PDABase.PDADir + "sync/");
            else
                textSyncDir.Visibility = ViewStates.Gone;

            Button buttonDateiverwaltung = FindViewById<Button>(Resource.Id.buttonDateiverwaltung);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE DATEIVERWALTUNG", true))
            { 
                buttonDateiverwaltung.Click += delegate {
                    // Opens the record form on row 0 of "Arbeitsarten" in the PDAData set.
                    Intent myIntent = new Intent(this, typeof(FormDataTableRecordActivity));
                    myIntent.PutExtra("DataSet", "PDAData");
                    myIntent.PutExtra("TableName", "Arbeitsarten");
                    myIntent.PutExtra("RowIndex", 0);
                    StartActivity(myIntent);
                };
            }
            else
            { 
                buttonDateiverwaltung.Visibility = ViewStates.Gone;
            }
            buttonDateiverwaltung.Visibility = ViewStates.Gone;

            Button buttonStammdatenUebertragen = FindViewById<Button>(Resource.Id.buttonStammdatenUebertragen);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE STAMMDATEN UEBERTRAGEN", true))
            {
                buttonStammdatenUebertragen.Click += delegate {
                    
                    ((MainApp)Application).m_PDABase.StammdatenUebertragen(true);
                };
            }
            else
            {
                buttonStammdatenUebertragen.Visibility = ViewStates.Gone;
            }

            Button buttonErfassungsdatenUebertragen = FindViewById<Button>(Resource.Id.buttonErfassungsdatenUebertragen);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE ERFASSUNGDATEN UEBERTRAGEN", true))
            {
                buttonErfassungsdatenUebertragen.Click += delegate {

                    ((MainApp)Application).m_PDABase.ErfassungsdatenUebertragen(true);

                    // Runs only after the transfer call has returned.
                    DoMediaScan();
                };
            }
            else
            {
                buttonErfassungsdatenUebertragen.Visibility = ViewStates.Gone;
            }

            Button buttonEinstellungenBearbeiten = FindViewById<Button>(Resource.Id.buttonEinstellungenBearbeiten);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE EINSTELLUNGEN BEARBEITEN", true))
            {
                buttonEinstellungenBearbeiten.Click += async delegate {
                    Prompt prompt = new Prompt();
                    // The input is masked as a password; the awaited text is compared with a fixed
                    // value and only a message box reports the outcome.
                    prompt.sprompt("Für Bearbeiten der Einstellungen wird ein Passwort benötigt", "Passwort ?", this, Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword);
                    if (await prompt.GetSResult() == "0815")
                        MessageBox.Show("OK");
                    else
                        MessageBox.Show("FalschesPW");
                };
            }
            else
            {
                buttonEinstellungenBearbeiten.Visibility = ViewStates.Gone;
            }
            buttonEinstellungenBearbeiten.Visibility = ViewStates.Gone;
        }
        public void DoMediaScan()
        {
            try
            {
                string folder = ((MainApp)Application).m_PDABase.PDADir;
                SendBroadcast(new Intent(
                    Intent.ActionMediaMounted,
                    Android.Net.Uri.Parse("file://" + folder)));
            }
            catch (Java.Lang.SecurityException)
            {
                // no access 
            }
        }

    }
}
