/*
 * Launcher activity that sets up the shared application state and the main menu. It takes a device
 * id and creates MainApp's PDABase with it, so everything else here depends on PDABase existing
 * first. It then picks and applies the theme and wires each menu button, or hides it when its
 * setting is false. Most buttons open FormMapaActivity with a "Modus" number, and the service
 * button opens FormServiceActivity. After that it loads master data, optionally syncing it first,
 * and the LRU data. When the activity is destroyed, capture data is uploaded only if the sync
 * setting asks for it.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Provider;


namespace MisaRen
{
    [Activity(Label = "MisaRen BDE", MainLauncher = true)]

    public class MainActivity : Activity
    {
        /* OnCreate */
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Build.Serial can be null or empty, and then the secure Android ID is used instead.
            string sDeviceID = Build.Serial;
            if (sDeviceID == null || sDeviceID.Length == 0)
            {
                sDeviceID = Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId);
            }
            ((MainApp)Application).m_DeviceID = sDeviceID;

            ((MainApp)Application).m_PDABase = new PDABase(false, sDeviceID);
 
            // All settings come from PDABase, so it must be created first. An empty THEME picks a
            // theme by API level: the device default from 14 up, HoloValmetra for 11 to 13, and
            // none for older levels. The inner chain ends in its own else, so the following else
            // if binds to the empty test. An unknown name gives 0, which means no theme.
            var strTheme = ((MainApp)Application).m_PDABase.GetEinstellungString("THEME", "");
            if(strTheme.Length == 0)
                if (Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
                    ((MainApp)Application).m_Theme = Android.Resource.Style.ThemeDeviceDefault;
                else if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    ((MainApp)Application).m_Theme = Resource.Style.HoloValmetra;   
                else
                    ((MainApp)Application).m_Theme = 0; //Vor SDK-Level 11 (Honeycomb) wurde Styles/Themes noch nicht voll unterstützt
            else if(strTheme == "HoloValmetra")
                ((MainApp)Application).m_Theme = Resource.Style.HoloValmetra;
            else if(strTheme == "Holo")
                ((MainApp)Application).m_Theme = Android.Resource.Style.ThemeHolo;
            else if(strTheme == "HoloLight")
                ((MainApp)Application).m_Theme = Android.Resource.Style.ThemeHoloLight;
            else
                ((MainApp)Application).m_Theme = 0;

            ((MainApp)Application).SetOutfit(this);

            // SetOutfit runs before this because a theme set on an activity only affects views
            // inflated afterwards.
            SetContentView(Resource.Layout.Main);
            // The same pattern repeats for each button: a setting that defaults to true decides
            // whether the button gets a click handler or is hidden with Gone, which frees its
            // space. One local variable is reused for every button.
            Button button = FindViewById<Button>(Resource.Id.ButtonAuftragsBeginn);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE AUFTRAGS-BEGINN", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 1);
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonAuftragsEnde);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE AUFTRAGS-ENDE", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 2);
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonKommt);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE KOMMT", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 3);
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonGeht);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE GEHT", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 4);
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonUnterbrechungBeginn);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE UNTERBRECHUNG BEGINN", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 5); 
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonUnterbrechungEnde);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE UNTERBRECHUNG ENDE", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                              innerIntent.PutExtra("Modus", 6);
                                              StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonPauseBeginn);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE PAUSE BEGINN", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 10); 
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonPauseEnde);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE PAUSE ENDE", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 11); 
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonStundenErfassung);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE STUNDEN-ERFASSUNG", true))
                button.Click += delegate { int iModus = (((MainApp)Application).m_PDABase.GetEinstellungBool("STUNDEN-ERFASSUNG MIT VORAUSWAHL MA/DATUM", true)) ? 18 : 8;                                             
                                             var innerIntent = new Intent(this, typeof(FormMapaActivity));                                             
                                             innerIntent.PutExtra("Modus", iModus );
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonWiederaufnahmeVorgang);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE WIEDERAUFNAHME VORGANG", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 13); 
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonStempelListeAnzeigen);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE STEMPELLISTE ANZEIGEN", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormMapaActivity));
                                             innerIntent.PutExtra("Modus", 14); 
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            button = FindViewById<Button>(Resource.Id.ButtonServiceUndSetup);
            if (((MainApp)Application).m_PDABase.GetEinstellungBool("BDE MENUE SERVICE SETUP", true))
                button.Click += delegate { var innerIntent = new Intent(this, typeof(FormServiceActivity));
                                             StartActivity (innerIntent); };
            else
                button.Visibility = ViewStates.Gone;

            // The setting is checked as a substring, so any value containing "START" triggers a
            // transfer, including the default. When the transfer returns false, the local master
            // data is read instead. When it succeeds, no separate read happens here.
            if(((MainApp)Application).m_PDABase.GetEinstellungString("SYNC STAMMDATEN", "START").Contains("START"))
            {
                if(!((MainApp)Application).m_PDABase.StammdatenUebertragen(false))
                    ((MainApp)Application).m_PDABase.StammdatenLesen();
            }
            else
                ((MainApp)Application).m_PDABase.StammdatenLesen();

            // LRU data is read only when the maximum entry count is above 0. The default is 5.
            if( ((MainApp)Application).m_PDABase.GetEinstellungInt("LRU EINTRAEGE MAX", 5)  > 0)
                ((MainApp)Application).m_PDABase.LRUDatenLesen();

        }

        /* OnDestroy */
        protected override void OnDestroy()
        {
            // The default "GEHT" does not contain "ENDE", so the upload runs only when the setting
            // is changed to include it. It runs before base.OnDestroy.
            if(((MainApp)Application).m_PDABase.GetEinstellungString("SYNC ERFASSUNGSDATEN", "GEHT").Contains("ENDE"))
                ((MainApp)Application).m_PDABase.ErfassungsdatenUebertragen(false);

            base.OnDestroy();   
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();

            base.Finish();
        }
    }
}
