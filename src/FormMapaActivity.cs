/*
 * Collects one booking entry per save on an Android screen whose fields and handlers depend on the
 * integer "Modus" passed in the starting intent. Mode 8 books hours for a work date, and mode 18
 * shows a day total and can start mode 8 or a day overview. Modes 13 and 14 work with earlier
 * entries held in the LRU data set, and the other modes store an entry tagged with the code from
 * Modus2BDEVorgang. Lookup lists, barcode scans and date or time dialogs each first store their
 * target field in a field of this class, and OnActivityResult or the dialog callback writes the
 * result there and moves focus on. Saving runs ErfassungsDatenPruefen first, and only if it passes
 * does DatensatzSpeichern reload the export data, append one BDEProtokoll row, write it back,
 * optionally sync, update the LRU lists, and then finish or clear the form.
 */
using System;
using Java.Interop;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using System.Data;
using System.Globalization;

namespace MisaRen
{
    [Activity(Label = "Valmetra BDE", MainLauncher = false)]
    public class FormMapaActivity : Activity
    {
        /// <summary>
        /// Mode from the intent's "Modus" extra, 1 when the extra is missing. It is set once in
        /// OnCreate and read by most handlers afterwards, including the visibility setup, the save
        /// path and OnWindowFocusChanged.
        /// </summary>
        private int m_iModus = 0;
        /// <summary>
        /// General cap for LRU lists from "LRU EINTRAEGE MAX" (5 when unset). When it is zero or
        /// below, DatensatzSpeichern skips all LRU upkeep, including the per-table caps that
        /// otherwise default to it.
        /// </summary>
        int m_lruentriesmax = 0;

        /// <summary>
        /// Row index into the LRU BDEProtokoll table chosen through the earlier-entry list. A value
        /// of -1 means nothing was chosen, and mode 13 then refuses to save.
        /// </summary>
        int LRUBDEProtokollIndex = -1;
        /// <summary>
        /// Field the pending lookup list (request 101) writes into. DoF8 sets it, and
        /// OnActivityResult clears it on cancel or after a non-empty result has moved focus.
        /// </summary>
        private EditText AktF8Edit;
        /// <summary>
        /// Field the pending scan (request 102) writes into. OnActivityResult may switch it to
        /// editTextAP when an order barcode also carries a position, so focus then continues after
        /// the position field.
        /// </summary>
        private EditText AktBarcodeEdit;
        /// <summary>
        /// Field that OnDatePickerReturn fills. DoDatePicker sets it just before the dialog opens.
        /// </summary>
        private EditText AktDatePickerEdit;
        /// <summary>
        /// Field that OnTimePickerReturn fills. DoTimePicker sets it just before the dialog opens.
        /// </summary>
        private EditText AktTimePickerEdit;
        /// <summary>
        /// Last of the employee, order, work type or text fields to gain focus. It is tracked only
        /// when barcodes are allowed. The barcode button scans into whichever field it holds and
        /// does nothing while it is null. The position field is never tracked, so focusing it
        /// leaves the previous field here.
        /// </summary>
        private EditText LRUEdit;

        /// <summary>
        /// Shared data and settings object taken from the application in OnCreate. Every setting,
        /// lookup and save on this screen goes through it.
        /// </summary>
        private PDABase pdabase;

        /// <summary>
        /// Buttons found in OnCreate, where each one's visibility is set per mode and per setting.
        /// A lookup button only gets a click handler when its setting allows the lookup, so a
        /// visible button can do nothing.
        /// </summary>
        private Button buttonSpeichern;
        private Button buttonBarcode;
        private Button ButtonMA;
        private Button ButtonAU;
        private Button ButtonAP;
        private Button ButtonAA;
        private Button ButtonText;
        private Button ButtonVorgang;

        private Button ButtonDatum;
        private Button ButtonUhrzeitBeginn;
        private Button ButtonUhrzeitEnde;
        private Button ButtonPauseStunden;
        private Button ButtonStunden;
        private Button ButtonMinuten;

        /// <summary>
        /// Input fields. ErfassungsDatenPruefen and DatensatzSpeichern test IsShown to decide
        /// whether a field is checked and stored, so hiding a field in OnCreate also drops it from
        /// validation and from the saved row.
        /// </summary>
        private EditText editTextMA;
        private EditText editTextAU;
        private EditText editTextAP;
        private EditText editTextAA;
        private EditText editTextText;
        private EditText editTextVorgang;
        private EditText editTextDatum;
        private EditText editTextUhrzeitBeginn;
        private EditText editTextUhrzeitEnde;
        private EditText editTextPauseStunden;
        private EditText editTextStunden;
        private EditText editTextMinuten;

        /// <summary>
        /// Controls of the mode 18 day-total screen. They are hidden in every other mode.
        /// </summary>
        private Button ButtonVorauswahlDlgArbeitsDatum;
        private DatePicker datepickerVorauswahlDlgArbeitsDatum;
        private Button ButtonVorauswahlDlgSummeStunden;
        private EditText editTextVorauswahlDlgSummeStunden;
        private Button ButtonVorauswahlDlgStundenErfassung;
        private Button ButtonVorauswahlDlgTagesuebersicht;

        /// <summary>
        /// Employee and work date passed when mode 18 starts mode 8. When they are non-empty, they
        /// prefill the matching fields and hide them.
        /// </summary>
        private string m_sMitarbeiter;
        private string m_sArbeitsDatum;
        /// <summary>
        /// True when hours and minutes are entered directly instead of begin, end and break times.
        /// It is read from settings only in modes 8 and 18 and stays false otherwise.
        /// </summary>
        private bool m_StundenErfassung_StundenMinuten = false;

        /// <summary>
        /// Recomputes the day total whenever the mode 18 screen regains window focus, for example
        /// on return from a mode 8 entry started from it. The sum is therefore taken from the
        /// export data as it stands at that moment.
        /// </summary>
        public override void OnWindowFocusChanged(bool focus)
        {
            if (m_iModus == 18 && focus)
            {
                StundenErfassungCalcAndDisplayTagesSumme();
            }
        }

        /// <summary>
        /// Handlers are attached before visibility is set, and many are attached only when a
        /// setting allows them. Changing a setting therefore takes effect the next time the screen
        /// opens.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // When "SYNC STAMMDATEN" contains VORGANG, master data transfer is started each time
            // this screen opens, before the mode is even read. The default "START" does not
            // trigger it.
            if (((MainApp)Application).m_PDABase.GetEinstellungString("SYNC STAMMDATEN", "START").Contains("VORGANG"))
            {
                ((MainApp)Application).m_PDABase.StammdatenUebertragen(false);
            }

            // Only mode 8 reads the employee and date extras. Mode 18 passes them when it launches
            // mode 8.
            m_iModus = Intent.GetIntExtra("Modus", 1);
            if (m_iModus == 8)
            {
                m_sMitarbeiter = Intent.GetStringExtra("Mitarbeiter");
                m_sArbeitsDatum = Intent.GetStringExtra("ArbeitsDatum");
            }

            ((MainApp)Application).SetOutfit(this);

            // The layout must be in place before any FindViewById below, or the lookups find no
            // views.
            SetContentView(Resource.Layout.mapaactivity);

            pdabase = ((MainApp)Application).m_PDABase;

            // Mode 18 sums saved hours and mode 8 takes the begin time from them, so the stored
            // booking data is loaded into memory first.
            if ((m_iModus == 8) || (m_iModus == 18))
            {
                pdabase.ErfassungsdatenLesen();
            }

            // Read once here, and DatensatzSpeichern later uses this copy rather than the setting.
            m_lruentriesmax = pdabase.GetEinstellungInt("LRU EINTRAEGE MAX", 5);

            if ((m_iModus == 8) || (m_iModus == 18))
            {
                m_StundenErfassung_StundenMinuten = pdabase.GetEinstellungBool("STUNDEN-ERFASSUNG STUNDEN MINUTEN", false);
            }

            // Mode 8 with a passed date puts that date in the title. Other cases use the mode's
            // display name, which is empty for modes 13, 14 and 18, leaving just "BDE ".
            if (m_iModus == 8 && m_sArbeitsDatum != null && (m_sArbeitsDatum.Length > 0))
            {
                Title = "Stundenerfassung für " + m_sArbeitsDatum;
            }
            else
            {
                Title = "BDE " + Modus2BDEVorgangsName();
            }

            buttonSpeichern = FindViewById<Button>(Resource.Id.buttonspeichern);
            // ErfassungsDatenPruefen shows its own message and focuses the failing field, so a
            // failed check simply skips saving.
            buttonSpeichern.Click += (object sender, EventArgs e) =>
            {
                if (ErfassungsDatenPruefen())
                {
                    DatensatzSpeichern();
                }
            };
            // With automatic OK, focus landing on the save button fires the click, so validation
            // and saving run without a tap. DoFocusOnNextControl can move focus there after the
            // last field is filled from a dialog, list or scan.
            if (pdabase.GetEinstellungBool("BDE ERFASSUNG OK AUTOMATISCH", false))
            {
                buttonSpeichern.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus)
                    {
                        buttonSpeichern.PerformClick();
                    }
                };
            }

            ButtonVorauswahlDlgArbeitsDatum = FindViewById<Button>(Resource.Id.buttonVorauswahlDlgArbeitsDatum);
            datepickerVorauswahlDlgArbeitsDatum = FindViewById<DatePicker>(Resource.Id.datepickerVorauswahlDlgArbeitsDatum);
            editTextVorauswahlDlgSummeStunden = FindViewById<EditText>(Resource.Id.editTextVorauswahlDlgSummeStunden);
            editTextDatum = FindViewById<EditText>(Resource.Id.editTextDatum);

            editTextMA = FindViewById<EditText>(Resource.Id.editTextMA);
            // In mode 18 the day total follows the employee field as it is typed or filled from a
            // lookup.
            editTextMA.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                if (m_iModus == 18)
                {
                    StundenErfassungCalcAndDisplayTagesSumme();
                }
            };
            editTextAU = FindViewById<EditText>(Resource.Id.editTextAU);
            editTextAP = FindViewById<EditText>(Resource.Id.editTextAP);
            editTextAA = FindViewById<EditText>(Resource.Id.editTextAA);
            editTextText = FindViewById<EditText>(Resource.Id.editTextText);
            editTextVorgang = FindViewById<EditText>(Resource.Id.editTextVorgang);

            editTextUhrzeitBeginn = FindViewById<EditText>(Resource.Id.editTextUhrzeitBeginn);
            // Two independent focus handlers sit on the begin field. On gaining focus, an empty
            // field is prefilled with the latest saved end time. On losing focus, the text is
            // normalised to "HH:MM" by UhrzeitAufbereiten.
            if (pdabase.GetEinstellungBool("STUNDEN-ERFASSUNG UHRZEIT BEGINN AUTOMATISCH", true))
            {
                editTextUhrzeitBeginn.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus && editTextUhrzeitBeginn.Text.Length == 0)
                    {
                        StundenErfassungCalcUhrzeitBeginn();
                    }
                };
            }
            // Normalising on every focus loss means "7" becomes "07:00" and "8.3" becomes "08:30".
            // An empty field also becomes "00:00".
            editTextUhrzeitBeginn.FocusChange += (sender, focusChangeEventArgs) =>
            {
                if (!focusChangeEventArgs.HasFocus) UhrzeitAufbereiten(editTextUhrzeitBeginn);
            };

            editTextUhrzeitEnde = FindViewById<EditText>(Resource.Id.editTextUhrzeitEnde);
            editTextUhrzeitEnde.FocusChange += (sender, focusChangeEventArgs) =>
            {
                if (!focusChangeEventArgs.HasFocus) UhrzeitAufbereiten(editTextUhrzeitEnde);
            };
            editTextPauseStunden = FindViewById<EditText>(Resource.Id.editTextPauseStunden);
            editTextStunden = FindViewById<EditText>(Resource.Id.editTextStunden);
            editTextMinuten = FindViewById<EditText>(Resource.Id.editTextMinuten);

            ButtonMA = FindViewById<Button>(Resource.Id.buttonMA);
            // The employee lookup button gets its handler only when no fixed employee is
            // configured and the lookup is allowed.
            if (pdabase.GetEinstellungString("MA FEST", "") == "" &&
                pdabase.GetEinstellungBool("MA F8 ERLAUBT", true))
            {
                ButtonMA.Click += (object sender, EventArgs e) => DoF8("Mitarbeiter", editTextMA, "Auswahl Mitarbeiter");
            }
            ButtonAU = FindViewById<Button>(Resource.Id.buttonAU);
            if (pdabase.GetEinstellungBool("AU F8 ERLAUBT", true))
            {
                ButtonAU.Click += (object sender, EventArgs e) => DoF8("Auftraege", editTextAU, "Auswahl Auftrag");
            }
            ButtonAP = FindViewById<Button>(Resource.Id.buttonAP);
            if (pdabase.GetEinstellungBool("AP F8 ERLAUBT", true))
            {
                ButtonAP.Click += (object sender, EventArgs e) => DoF8("AuftrPos", editTextAP, "Auswahl Auftrags-Position");
            }
            ButtonAA = FindViewById<Button>(Resource.Id.buttonAA);
            if (pdabase.GetEinstellungBool("AA F8 ERLAUBT", true))
            {
                ButtonAA.Click += (object sender, EventArgs e) => DoF8("Arbeitsarten", editTextAA, "Auswahl Arbeitsart");
            }
            ButtonText = FindViewById<Button>(Resource.Id.buttonText);
            if (pdabase.GetEinstellungBool("TEXT F8 ERLAUBT", true))
            {
                ButtonText.Click += (object sender, EventArgs e) => DoF8("Texte", editTextText, "Auswahl Text");
            }
            ButtonVorgang = FindViewById<Button>(Resource.Id.buttonvorgang);
            // Mode 13 picks an earlier entry to book again, with the list filtered to "AB" entries
            // in DoF8. Mode 14 only shows the list and finishes this activity right after opening
            // it, so this screen does not stay behind the list.
            ButtonVorgang.Click += (object sender, EventArgs e) =>
            {
                if (m_iModus == 13)
                {
                    DoF8("BDEProtokoll", editTextVorgang, "Auswahl Vorgang");
                }
                else if (m_iModus == 14)
                {
                    DoF8("BDEProtokoll", editTextVorgang, "Stempel-Liste Vorgänge");
                    Finish();
                }
            };
            ButtonDatum = FindViewById<Button>(Resource.Id.buttonDatum);
            // With the date picker on, both the button and focusing the field open the dialog, so
            // the date normally comes from the dialog rather than from typing.
            if (pdabase.GetEinstellungBool("DATUM PICKER AKTIV", true))
            {
                ButtonDatum.Click += (object sender, EventArgs e) => DoDatePicker("Datum", editTextDatum);
                editTextDatum.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus) DoDatePicker("Datum", editTextDatum);
                };
            }
            ButtonUhrzeitBeginn = FindViewById<Button>(Resource.Id.buttonUhrzeitBeginn);
            if (pdabase.GetEinstellungBool("UHRZEIT PICKER AKTIV", true))
            {
                ButtonUhrzeitBeginn.Click += (object sender, EventArgs e) =>
                {
                    // The begin button prefills an empty field from the latest saved end time
                    // before opening the dialog, so the dialog starts at that time instead of now.
                    if (pdabase.GetEinstellungBool("STUNDEN-ERFASSUNG UHRZEIT BEGINN AUTOMATISCH", true) && editTextUhrzeitBeginn.Text.Length == 0)
                    {
                        StundenErfassungCalcUhrzeitBeginn();
                    }
                    DoTimePicker("Beginn Uhrzeit", editTextUhrzeitBeginn);
                };
                // This focus handler is added after the prefill handler above, and event handlers
                // run in the order they were added. On focus, the field is therefore prefilled
                // first and the dialog then opens at that time.
                editTextUhrzeitBeginn.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus) DoTimePicker("Beginn Uhrzeit", editTextUhrzeitBeginn);
                };
            }
            ButtonUhrzeitEnde = FindViewById<Button>(Resource.Id.buttonUhrzeitEnde);
            if (pdabase.GetEinstellungBool("UHRZEIT PICKER AKTIV", true))
            {
                ButtonUhrzeitEnde.Click += (object sender, EventArgs e) => DoTimePicker("Ende Uhrzeit", editTextUhrzeitEnde);
                editTextUhrzeitEnde.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus) DoTimePicker("Ende Uhrzeit", editTextUhrzeitEnde);
                };
            }
            ButtonPauseStunden = FindViewById<Button>(Resource.Id.buttonPauseStunden);
            ButtonStunden = FindViewById<Button>(Resource.Id.buttonStunden);
            ButtonMinuten = FindViewById<Button>(Resource.Id.buttonMinuten);

            // Without a fixed employee, the field either opens the scanner on every focus
            // (barcodes allowed and "MA NUR BARCODE" set) or opens the lookup list on focus while
            // it is empty and the employee table has rows.
            if (pdabase.GetEinstellungString("MA FEST", "") == "")
            {
                if (pdabase.GetEinstellungBool("BARCODE ERLAUBT", true) &&
                    pdabase.GetEinstellungBool("MA NUR BARCODE", false))
                {
                    editTextMA.FocusChange += (sender, focusChangeEventArgs) =>
                    {
                        if (focusChangeEventArgs.HasFocus)
                            DoBarcode("Mitarbeiter", pdabase.GetEinstellungString("MA BARCODE PRÄFIX", "$"), editTextMA);
                    };
                }
                else if (pdabase.GetEinstellungBool("MA AUTO F8", true) &&
                         pdabase.GetEinstellungBool("MA F8 ERLAUBT", true))
                {
                    editTextMA.FocusChange += (sender, focusChangeEventArgs) =>
                    {
                        if (focusChangeEventArgs.HasFocus && editTextMA.Text.Length == 0 &&
                            pdabase.m_dsPDAData.Tables["Mitarbeiter"].Rows.Count > 0)
                        {
                            ButtonMA.PerformClick();
                        }
                    };
                }
            }
            else
            {
                // A fixed employee from settings is written in and the field is locked. The
                // barcode focus tracking below also leaves it out.
                editTextMA.Text = pdabase.GetEinstellungString("MA FEST", "");
                editTextMA.Enabled = false;
                editTextMA.Focusable = false;
            }

            // Order field: it is either scan-only, or it opens the lookup list on focus while
            // empty if the order table has rows. This follows the same pattern as the employee
            // field.
            if (pdabase.GetEinstellungBool("BARCODE ERLAUBT", true) &&
                pdabase.GetEinstellungBool("AU NUR BARCODE", false))
            {
                editTextAU.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus)
                        DoBarcode("Auftrag", pdabase.GetEinstellungString("AU BARCODE PRÄFIX", "%"), editTextAU);
                };
            }
            else if (pdabase.GetEinstellungBool("AU AUTO F8", true) &&
                     pdabase.GetEinstellungBool("AU F8 ERLAUBT", true))
            {
                editTextAU.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus && editTextAU.Text.Length == 0 &&
                        pdabase.m_dsPDAData.Tables["Auftraege"].Rows.Count > 0)
                    {
                        ButtonAU.PerformClick();
                    }
                };
            }

            // The position list opens automatically only when the position table has a row for the
            // order field's full current text. An empty order field, or one without matching
            // positions, leaves the position field alone.
            if (pdabase.GetEinstellungBool("AP AUTO F8", true) &&
                pdabase.GetEinstellungBool("AP F8 ERLAUBT", true))
            {
                editTextAP.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus && editTextAP.Text.Length == 0 &&
                        pdabase.SearchRow(pdabase.GetCustomTableName("AuftrPos"),
                                          pdabase.GetCustomTableFieldName("AuftrPos", "Auftrag"),
                                          editTextAU.Text) != null)
                    {
                        ButtonAP.PerformClick();
                    }
                };
            }

            if (pdabase.GetEinstellungBool("BARCODE ERLAUBT", true) &&
                pdabase.GetEinstellungBool("AA NUR BARCODE", false))
            {
                editTextAA.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus)
                        DoBarcode("Arbeitsart", pdabase.GetEinstellungString("AA BARCODE PRÄFIX", "/"), editTextAA);
                };
            }
            else if (pdabase.GetEinstellungBool("AA AUTO F8", true) &&
                     pdabase.GetEinstellungBool("AA F8 ERLAUBT", true))
            {
                editTextAA.FocusChange += (sender, focusChangeEventArgs) =>
                {
                    if (focusChangeEventArgs.HasFocus && editTextAA.Text.Length == 0 &&
                        pdabase.m_dsPDAData.Tables["Arbeitsarten"].Rows.Count > 0)
                    {
                        ButtonAA.PerformClick();
                    }
                };
            }

            // In mode 14 any focus change, whether gained or lost, opens the list as long as the
            // LRU BDEProtokoll table has rows. In other modes only gaining focus while empty does.
            editTextVorgang.FocusChange += (sender, focusChangeEventArgs) =>
            {
                if ((m_iModus == 14) || (focusChangeEventArgs.HasFocus && editTextVorgang.Text.Length == 0))
                {
                    if (pdabase.m_dsLRU.Tables["BDEProtokoll"].Rows.Count > 0) ButtonVorgang.PerformClick();
                }
            };

            System.DateTime aktuellesDatum = System.DateTime.Now;
            // DatePicker months are zero-based, hence Month - 1. The handler object recalculates
            // the day total on each date change.
            datepickerVorauswahlDlgArbeitsDatum.Init(aktuellesDatum.Year, aktuellesDatum.Month - 1, aktuellesDatum.Day,
                                                     new DatePickerChangeHandler(this));

            ButtonVorauswahlDlgSummeStunden = FindViewById<Button>(Resource.Id.buttonVorauswahlDlgSummeStunden);
            ButtonVorauswahlDlgSummeStunden.Click += (object sender, EventArgs e) =>
            {
                StundenErfassungCalcAndDisplayTagesSumme();
            };
            editTextVorauswahlDlgSummeStunden = FindViewById<EditText>(Resource.Id.editTextVorauswahlDlgSummeStunden);
            ButtonVorauswahlDlgStundenErfassung = FindViewById<Button>(Resource.Id.buttonVorauswahlDlgStundenErfassung);
            ButtonVorauswahlDlgStundenErfassung.Click += (object sender, EventArgs e) =>
            {

                // Starts another instance of this screen in mode 8 with the full employee text and
                // the chosen date as a short date string. Mode 8 then shows the date in its title
                // and hides both fields.
                Intent intent = new Intent(this, typeof(FormMapaActivity));
                intent.PutExtra("Modus", 8);
                intent.PutExtra("Mitarbeiter", editTextMA.Text);
                intent.PutExtra("ArbeitsDatum", datepickerVorauswahlDlgArbeitsDatum.DateTime.ToShortDateString());
                this.StartActivity(intent);
            };
            ButtonVorauswahlDlgTagesuebersicht = FindViewById<Button>(Resource.Id.buttonVorauswahlDlgTagesuebersicht);
            ButtonVorauswahlDlgTagesuebersicht.Click += (object sender, EventArgs e) =>
            {
                Intent intent = new Intent(this, typeof(FormTagesuebersichtStunden));
                // The day overview gets the employee clipped to the key before the first comma,
                // unlike the mode 8 launch above.
                intent.PutExtra("Mitarbeiter", ClipEntry(editTextMA.Text));
                intent.PutExtra("ArbeitsDatum", datepickerVorauswahlDlgArbeitsDatum.DateTime.ToShortDateString());
                this.StartActivity(intent);
            };

            // Every mode except 18 hides the day-total controls. The mode 18 branch below shows
            // them again.
            if (m_iModus != 18)
            {
                ButtonVorauswahlDlgArbeitsDatum.Visibility = ViewStates.Gone;
                datepickerVorauswahlDlgArbeitsDatum.Visibility = ViewStates.Gone;
                ButtonVorauswahlDlgSummeStunden.Visibility = ViewStates.Gone;
                editTextVorauswahlDlgSummeStunden.Visibility = ViewStates.Gone;
                ButtonVorauswahlDlgStundenErfassung.Visibility = ViewStates.Gone;
                ButtonVorauswahlDlgTagesuebersicht.Visibility = ViewStates.Gone;
            }

            // Modes 1 and 5 use order, position, work type and text. Time fields are made
            // Invisible, which keeps their space in the layout, while the hours and minutes
            // buttons are Gone.
            if ((m_iModus == 1) || (m_iModus == 5))
            {
                editTextMA.Visibility = ViewStates.Visible;
                editTextAU.Visibility = ViewStates.Visible;
                editTextAP.Visibility = ViewStates.Visible;
                editTextAA.Visibility = ViewStates.Visible;
                editTextText.Visibility = ViewStates.Visible;

                editTextDatum.Visibility = ViewStates.Invisible;
                editTextUhrzeitBeginn.Visibility = ViewStates.Invisible;
                editTextUhrzeitEnde.Visibility = ViewStates.Invisible;
                editTextPauseStunden.Visibility = ViewStates.Invisible;
                editTextStunden.Visibility = ViewStates.Invisible;
                editTextMinuten.Visibility = ViewStates.Invisible;

                ButtonMA.Visibility = ViewStates.Visible;
                ButtonAU.Visibility = ViewStates.Visible;
                ButtonAP.Visibility = ViewStates.Visible;
                ButtonAA.Visibility = ViewStates.Visible;
                ButtonText.Visibility = ViewStates.Visible;

                ButtonDatum.Visibility = ViewStates.Invisible;
                ButtonUhrzeitBeginn.Visibility = ViewStates.Invisible;
                ButtonUhrzeitEnde.Visibility = ViewStates.Invisible;
                ButtonPauseStunden.Visibility = ViewStates.Invisible;
                ButtonStunden.Visibility = ViewStates.Gone;
                ButtonMinuten.Visibility = ViewStates.Gone;
            }
            else if (m_iModus == 8)
            {
                // An employee passed from mode 18 is written in and hidden. ErfassungsDatenPruefen
                // then skips it because it checks IsShown, but DatensatzSpeichern still stores it
                // because it also accepts mode 8.
                if ((m_sMitarbeiter == null) || (m_sMitarbeiter.Length == 0))
                {
                    ButtonMA.Visibility = ViewStates.Visible;
                    editTextMA.Visibility = ViewStates.Visible;
                }
                else
                {
                    ButtonMA.Visibility = ViewStates.Gone;
                    editTextMA.Visibility = ViewStates.Gone;
                    editTextMA.Text = m_sMitarbeiter;
                }

                editTextAU.Visibility = ViewStates.Visible;
                editTextAP.Visibility = ViewStates.Visible;
                editTextAA.Visibility = ViewStates.Visible;
                editTextText.Visibility = ViewStates.Visible;

                if ((m_sArbeitsDatum == null) || (m_sArbeitsDatum.Length == 0))
                {
                    ButtonDatum.Visibility = ViewStates.Visible;
                    editTextDatum.Visibility = ViewStates.Visible;
                }
                else
                {
                    ButtonDatum.Visibility = ViewStates.Gone;
                    editTextDatum.Visibility = ViewStates.Gone;
                    editTextDatum.Text = m_sArbeitsDatum;
                }
                // The two entry styles are exclusive. Either hours and minutes are shown, or
                // begin, end and break are shown, and the other set is Gone so it is neither
                // checked nor saved.
                if (m_StundenErfassung_StundenMinuten)
                {
                    editTextStunden.Visibility = ViewStates.Visible;
                    editTextMinuten.Visibility = ViewStates.Visible;
                    editTextUhrzeitBeginn.Visibility = ViewStates.Gone;
                    editTextUhrzeitEnde.Visibility = ViewStates.Gone;
                    editTextPauseStunden.Visibility = ViewStates.Gone;
                }
                else
                {
                    editTextUhrzeitBeginn.Visibility = ViewStates.Visible;
                    editTextUhrzeitEnde.Visibility = ViewStates.Visible;
                    editTextPauseStunden.Visibility = ViewStates.Visible;
                    editTextStunden.Visibility = ViewStates.Gone;
                    editTextMinuten.Visibility = ViewStates.Gone;
                }

                ButtonAU.Visibility = ViewStates.Visible;
                ButtonAP.Visibility = ViewStates.Visible;
                ButtonAA.Visibility = ViewStates.Visible;
                ButtonText.Visibility = ViewStates.Visible;

                if (m_StundenErfassung_StundenMinuten)
                {
                    ButtonStunden.Visibility = ViewStates.Visible;
                    ButtonMinuten.Visibility = ViewStates.Visible;
                    ButtonUhrzeitBeginn.Visibility = ViewStates.Gone;
                    ButtonUhrzeitEnde.Visibility = ViewStates.Gone;
                    ButtonPauseStunden.Visibility = ViewStates.Gone;
                }
                else
                {
                    ButtonUhrzeitBeginn.Visibility = ViewStates.Visible;
                    ButtonUhrzeitEnde.Visibility = ViewStates.Visible;
                    ButtonPauseStunden.Visibility = ViewStates.Visible;
                    ButtonStunden.Visibility = ViewStates.Gone;
                    ButtonMinuten.Visibility = ViewStates.Gone;
                }

                // Without a passed date, the date field starts at today in the current culture's
                // short date format, the same format the date dialog writes.
                if (editTextDatum.Text.Length == 0)
                {
                    editTextDatum.Text = aktuellesDatum.ToShortDateString();
                }
            }
            else if (m_iModus == 18)
            {
                // Mode 18 only selects employee and date. The sum field gets InputTypes.Null so no
                // keyboard edits it, and the save button is removed because entries are booked
                // through the mode 8 launch button.
                editTextMA.Visibility = ViewStates.Visible;
                editTextAU.Visibility = ViewStates.Gone;
                editTextAP.Visibility = ViewStates.Gone;
                editTextAA.Visibility = ViewStates.Gone;
                editTextText.Visibility = ViewStates.Gone;

                editTextDatum.Visibility = ViewStates.Gone;
                editTextUhrzeitBeginn.Visibility = ViewStates.Gone;
                editTextUhrzeitEnde.Visibility = ViewStates.Gone;
                editTextPauseStunden.Visibility = ViewStates.Gone;

                editTextStunden.Visibility = ViewStates.Gone;
                editTextMinuten.Visibility = ViewStates.Gone;

                ButtonMA.Visibility = ViewStates.Visible;
                ButtonAU.Visibility = ViewStates.Gone;
                ButtonAP.Visibility = ViewStates.Gone;
                ButtonAA.Visibility = ViewStates.Gone;
                ButtonText.Visibility = ViewStates.Gone;

                ButtonDatum.Visibility = ViewStates.Gone;
                ButtonUhrzeitBeginn.Visibility = ViewStates.Gone;
                ButtonUhrzeitEnde.Visibility = ViewStates.Gone;
                ButtonPauseStunden.Visibility = ViewStates.Gone;
                ButtonStunden.Visibility = ViewStates.Gone;
                ButtonMinuten.Visibility = ViewStates.Gone;

                ButtonVorauswahlDlgArbeitsDatum.Visibility = ViewStates.Visible;
                datepickerVorauswahlDlgArbeitsDatum.Visibility = ViewStates.Visible;
                ButtonVorauswahlDlgSummeStunden.Visibility = ViewStates.Gone;
                editTextVorauswahlDlgSummeStunden.Visibility = ViewStates.Visible;
                editTextVorauswahlDlgSummeStunden.InputType = InputTypes.Null;
                ButtonVorauswahlDlgStundenErfassung.Visibility = ViewStates.Visible;
                ButtonVorauswahlDlgTagesuebersicht.Visibility = ViewStates.Visible;

                buttonSpeichern.Visibility = ViewStates.Gone;
            }
            else
            {
                // All remaining modes, including 2, 3, 4, 13 and 14, need only the employee. Other
                // fields are Invisible rather than Gone, so the layout keeps its positions.
                editTextMA.Visibility = ViewStates.Visible;
                editTextAU.Visibility = ViewStates.Invisible;
                editTextAP.Visibility = ViewStates.Invisible;
                editTextAA.Visibility = ViewStates.Invisible;
                editTextText.Visibility = ViewStates.Invisible;

                editTextDatum.Visibility = ViewStates.Invisible;
                editTextUhrzeitBeginn.Visibility = ViewStates.Invisible;
                editTextUhrzeitEnde.Visibility = ViewStates.Invisible;
                editTextPauseStunden.Visibility = ViewStates.Invisible;

                editTextStunden.Visibility = ViewStates.Gone;
                editTextMinuten.Visibility = ViewStates.Gone;

                ButtonMA.Visibility = ViewStates.Visible;
                ButtonAU.Visibility = ViewStates.Invisible;
                ButtonAP.Visibility = ViewStates.Invisible;
                ButtonAA.Visibility = ViewStates.Invisible;
                ButtonText.Visibility = ViewStates.Invisible;

                ButtonDatum.Visibility = ViewStates.Invisible;
                ButtonUhrzeitBeginn.Visibility = ViewStates.Invisible;
                ButtonUhrzeitEnde.Visibility = ViewStates.Invisible;
                ButtonPauseStunden.Visibility = ViewStates.Invisible;
                ButtonStunden.Visibility = ViewStates.Invisible;
                ButtonMinuten.Visibility = ViewStates.Invisible;
            }

            buttonBarcode = FindViewById<Button>(Resource.Id.buttonBarcode);
            // Modes 13 and 14 add the earlier-entry picker and drop the scan button. Mode 14 is
            // view-only and loses the save button as well.
            if ((m_iModus == 13) || (m_iModus == 14))
            {
                ButtonVorgang.Visibility = ViewStates.Visible;
                editTextVorgang.Visibility = ViewStates.Visible;
                buttonBarcode.Visibility = ViewStates.Gone;

                if (m_iModus == 14)
                {
                    buttonSpeichern.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                ButtonVorgang.Visibility = ViewStates.Gone;
                editTextVorgang.Visibility = ViewStates.Gone;
            }

            // Settings can remove position and text in any mode. Gone makes IsShown false, so
            // neither field is then checked or stored.
            if (!pdabase.GetEinstellungBool("BDE ERFASSUNG POSITION", true))
            {
                ButtonAP.Visibility = ViewStates.Gone;
                editTextAP.Visibility = ViewStates.Gone;
            }
            if (!pdabase.GetEinstellungBool("BDE ERFASSUNG TEXT", true))
            {
                ButtonText.Visibility = ViewStates.Gone;
                editTextText.Visibility = ViewStates.Gone;
            }

            if (pdabase.GetEinstellungBool("BARCODE ERLAUBT", true))
            {
                // The scan button works on the last focused tracked field. Text scans pass an
                // empty prefix, while the other fields take their prefix from settings.
                buttonBarcode.Click += (object sender, EventArgs e) =>
                {
                    if (LRUEdit != null)
                    {
                        if (LRUEdit == editTextMA) DoBarcode("Mitarbeiter", pdabase.GetEinstellungString("MA BARCODE PRÄFIX", "$"), editTextMA);
                        else if (LRUEdit == editTextAU) DoBarcode("Auftrag", pdabase.GetEinstellungString("AU BARCODE PRÄFIX", "%"), editTextAU);
                        else if (LRUEdit == editTextAA) DoBarcode("Arbeitsart", pdabase.GetEinstellungString("AA BARCODE PRÄFIX", "/"), editTextAA);
                        else if (LRUEdit == editTextText) DoBarcode("Text", "", editTextText);
                    }
                };
                // Focus tracking for the scan button. The employee field is left out when it is
                // fixed.
                if (pdabase.GetEinstellungString("MA FEST", "") == "")
                {
                    editTextMA.FocusChange += (sender, focusChangeEventArgs) => { if (focusChangeEventArgs.HasFocus) LRUEdit = editTextMA; };
                }
                editTextAU.FocusChange += (sender, focusChangeEventArgs) => { if (focusChangeEventArgs.HasFocus) LRUEdit = editTextAU; };
                editTextAA.FocusChange += (sender, focusChangeEventArgs) => { if (focusChangeEventArgs.HasFocus) LRUEdit = editTextAA; };
                editTextText.FocusChange += (sender, focusChangeEventArgs) => { if (focusChangeEventArgs.HasFocus) LRUEdit = editTextText; };
            }
            else
            {
                buttonBarcode.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Maps the mode to the code stored in the BDEVorgang column. Modes 2 and 9 share "AE", and
        /// modes above 11 get an empty string. Mode 8 writes "S", the code that the day-total and
        /// begin-time routines filter on. Mode 13 never calls this, because it copies the code from
        /// the chosen entry.
        /// </summary>
        private string Modus2BDEVorgang()
        {
            switch (m_iModus)
            {
                case 1: return "AB";
                case 2: return "AE";
                case 3: return "K";
                case 4: return "G";
                case 5: return "UB";
                case 6: return "UE";
                case 7: return "UM";
                case 8: return "S";
                case 9: return "AE";
                case 10: return "PB";
                case 11: return "PE";
            }
            return "";
        }
        /// <summary>
        /// Display name for the title, passed through GetCustomText. Modes 13, 14 and 18, and any
        /// unknown mode, give an empty name.
        /// </summary>
        private string Modus2BDEVorgangsName()
        {
            switch (m_iModus)
            {
                case 1: return pdabase.GetCustomText("Auftrags-Beginn");
                case 2: return pdabase.GetCustomText("Auftrags-Ende");
                case 3: return pdabase.GetCustomText("Kommt");
                case 4: return pdabase.GetCustomText("Geht");
                case 5: return pdabase.GetCustomText("Unterbrechung Beginn");
                case 6: return pdabase.GetCustomText("Unterbrechung Ende");
                case 7: return pdabase.GetCustomText("Unterbrechung Minuten");
                case 8: return pdabase.GetCustomText("Stunden-Erfassung");
                case 9: return pdabase.GetCustomText("Auftrags-Ende Mehrere Aufträge");
                case 10: return pdabase.GetCustomText("Pause Beginn");
                case 11: return pdabase.GetCustomText("Pause Ende");
                case 12: return pdabase.GetCustomText("Mitarbeiter-Info anzeigen");
            }
            return "";
        }

        /// <summary>
        /// Returns the text before the first comma, or the whole text when there is no comma. For
        /// example, "A7,Text" gives "A7" and "A7" stays "A7". It is used wherever a field may hold
        /// a full lookup result but only the leading key is wanted.
        /// </summary>
        private string ClipEntry(string str)
        {
            int iPos = str.IndexOf(',');
            return (iPos >= 0) ? str.Substring(0, iPos) : str;
        }

        /// <summary>
        /// Moves focus to the next focusable view below. If there is none, the current control
        /// requests focus again, so focus always ends on some view. Moving on like this can land on
        /// the save button and trigger automatic saving.
        /// </summary>
        private void DoFocusOnNextControl(View AktControl)
        {
            View NextFocusableView = AktControl.FocusSearch(FocusSearchDirection.Down);
            if (NextFocusableView == null) NextFocusableView = AktControl;
            NextFocusableView.RequestFocus();
        }

        /// <summary>
        /// Opens a date dialog starting at the field's date, or at today when the field is empty.
        /// Text that is no date in the current culture also starts it at today.
        /// </summary>
        private void DoDatePicker(string FeldName, EditText edit)
        {
            AktDatePickerEdit = edit;

            System.DateTime dt;
            if (edit.Length() > 0)
            {
                if (!System.DateTime.TryParse(edit.Text, out dt)) dt = System.DateTime.Today;
            }
            else
            {
                dt = System.DateTime.Today;
            }

            // The dialog month is zero-based, hence Month - 1.
            DatePickerDialog dialog = new DatePickerDialog(this, OnDatePickerReturn, dt.Year, dt.Month - 1, dt.Day);
            dialog.SetTitle(FeldName);
            dialog.Show();
        }

        /// <summary>
        /// Writes the chosen date as a short date in the current culture. This is the same format
        /// DoDatePicker parses back and mode 8 stores as ArbeitsDatum.
        /// </summary>
        private void OnDatePickerReturn(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            AktDatePickerEdit.Text = e.Date.ToShortDateString();
            DoFocusOnNextControl(AktDatePickerEdit);
        }

        private void DoTimePicker(string FeldName, EditText edit)
        {
            AktTimePickerEdit = edit;

            int iHour = 0;
            int iMinute = 0;
            // Text with neither '.' nor ':' leaves the dialog at 0:00. Only an empty field starts
            // it at the current time.
            if (edit.Length() > 0)
            {
                int iPos = edit.Text.IndexOfAny(new Char[] { '.', ':' });
                if (iPos >= 0)
                {
                    // A value such as "07:30" gives hour 7 and minute 30. A part that is no number
                    // gives 0.
                    int.TryParse(edit.Text.Substring(0, iPos), out iHour);
                    int.TryParse(edit.Text.Substring(iPos + 1, edit.Text.Length - iPos - 1), out iMinute);
                }
            }
            else
            {
                System.DateTime dt = System.DateTime.Now;
                iHour = dt.Hour;
                iMinute = dt.Minute;
            }

            // The last argument selects 24-hour display.
            TimePickerDialog dialog = new TimePickerDialog(this, OnTimePickerReturn, iHour, iMinute, true);
            dialog.SetTitle(FeldName);
            dialog.Show();
        }

        /// <summary>
        /// Writes the choice zero-padded as "HH:MM", so hour 7 and minute 5 give "07:05". This is
        /// the form UhrzeitAufbereiten also produces.
        /// </summary>
        private void OnTimePickerReturn(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            string sHour = e.HourOfDay.ToString().PadLeft(2, '0');
            string sMinute = e.Minute.ToString().PadLeft(2, '0');
            AktTimePickerEdit.Text = sHour + ":" + sMinute;
            DoFocusOnNextControl(AktTimePickerEdit);
        }

        /// <summary>
        /// Opens the scan screen with request code 102, passing the field label and the prefix. The
        /// target is stored first, so OnActivityResult knows which field gets the scanned text.
        /// </summary>
        private void DoBarcode(string FeldName, string Leadin, EditText edit)
        {
            Intent intent = new Intent(this, typeof(BarcodeScanActivity));
            intent.PutExtra("FeldName", FeldName);
            intent.PutExtra("Leadin", Leadin);
            AktBarcodeEdit = edit;
            StartActivityForResult(intent, 102);
        }

        /// <summary>
        /// Builds the lookup-list request (code 101). It sets the table, the key column, up to two
        /// display columns, up to two filter column and value pairs, and an optional return column.
        /// Column names go through GetCustomTableFieldName. Tables without their own branch use
        /// their Kurzzeichen and Name columns.
        /// </summary>
        private void DoF8(string TableName, EditText edit, string Header)
        {
            AktF8Edit = edit;

            Intent intent = new Intent(this, typeof(FormF8Activity));

            string KurzzeichenFeldname = "";
            string AnzeigeFeldname1 = "";
            string AnzeigeFeldname2 = "";
            string SelectFeldname1 = "";
            string SelectValue1 = "";
            string SelectFeldname2 = "";
            string SelectValue2 = "";

            string RueckgabeFeldname = "";
            if (TableName == "Auftraege")
            {
                // "BDEAU F8 SORTNR" = 1 swaps the roles: the customer code becomes the key column
                // and the order code a display column.
                if (pdabase.GetEinstellungInt("BDEAU F8 SORTNR", 0) == 1)
                {
                    KurzzeichenFeldname = pdabase.GetCustomTableFieldName(TableName, "Kunden-Kurzz.");
                    AnzeigeFeldname1 = pdabase.GetCustomTableFieldName(TableName, "Auftrags-Kurzz.");
                    AnzeigeFeldname2 = pdabase.GetCustomTableFieldName(TableName, "Auftrags-Text");
                }
                else
                {
                    KurzzeichenFeldname = pdabase.GetCustomTableFieldName(TableName, "Auftrags-Kurzz.");
                    AnzeigeFeldname1 = pdabase.GetCustomTableFieldName(TableName, "Kunden-Kurzz.");
                    AnzeigeFeldname2 = pdabase.GetCustomTableFieldName(TableName, "Auftrags-Text");
                }
            }
            else if (TableName == "AuftrPos")
            {
                // Positions are filtered by the order key, which is ClipEntry of the order field.
                KurzzeichenFeldname = pdabase.GetCustomTableFieldName(TableName, "Position");
                AnzeigeFeldname1 = pdabase.GetCustomTableFieldName(TableName, "Text");
                AnzeigeFeldname2 = "";
                SelectFeldname1 = pdabase.GetCustomTableFieldName(TableName, "Auftrag");
                SelectValue1 = ClipEntry(FindViewById<EditText>(Resource.Id.editTextAU).Text);

                // "RAPPORTPOS EINTRAG" holds "key,text". For example, "P1,Extra" gives key "P1"
                // and text "Extra", and without a comma the text is empty. If the current order
                // has no such position, a row is added to the in-memory position table, so the
                // list offers it for that order.
                string sRapportPosEintrag = pdabase.GetEinstellungString("RAPPORTPOS EINTRAG", "");

                if (sRapportPosEintrag.Length > 0)
                {
                    int iPos = sRapportPosEintrag.IndexOf(',');

                    string sKurzzeichen;
                    string sText;
                    if (iPos >= 0)
                    {
                        sKurzzeichen = sRapportPosEintrag.Substring(0, iPos);
                        sText = sRapportPosEintrag.Substring(iPos + 1);
                    }
                    else
                    {
                        sKurzzeichen = sRapportPosEintrag;
                        sText = "";
                    }

                    DataRow drAP = pdabase.SearchRow(TableName, SelectFeldname1, SelectValue1, KurzzeichenFeldname, sKurzzeichen, pdabase.m_dsPDAData);

                    if (drAP == null)
                    {
                        DataTable dtAP = pdabase.m_dsPDAData.Tables[TableName];
                        if (dtAP != null)
                        {
                            DataRow dr = dtAP.NewRow();
                            dr[SelectFeldname1] = SelectValue1;
                            dr[KurzzeichenFeldname] = sKurzzeichen;
                            dr[AnzeigeFeldname1] = sText;
                            dtAP.Rows.Add(dr);
                        }
                    }
                }
            }
            else if (TableName == "Texte")
            {
                KurzzeichenFeldname = pdabase.GetCustomTableFieldName(TableName, "Text");
                AnzeigeFeldname1 = "";
                AnzeigeFeldname2 = "";
            }
            else if (TableName == "BDEProtokoll")
            {
                // Earlier entries are filtered by the employee key. Mode 13 also filters on
                // BDEVorgang "AB" and sets the key and display columns. The return column
                // "RowIndex" goes with the request, and OnActivityResult stores the result's
                // F8ResultRowIndex for the earlier-entry field.
                SelectFeldname1 = "Mitarbeiter";
                SelectValue1 = ClipEntry(FindViewById<EditText>(Resource.Id.editTextMA).Text);

                if (m_iModus == 13)
                {
                    KurzzeichenFeldname = pdabase.GetCustomTableFieldName(TableName, "Auftrag");
                    AnzeigeFeldname1 = pdabase.GetCustomTableFieldName(TableName, "Position");
                    AnzeigeFeldname2 = pdabase.GetCustomTableFieldName(TableName, "Arbeitsart");
                    SelectFeldname2 = "BDEVorgang";
                    SelectValue2 = "AB";
                }

                RueckgabeFeldname = "RowIndex";
            }
            else
            {
                KurzzeichenFeldname = pdabase.GetCustomTableFieldName(TableName, "Kurzzeichen");
                AnzeigeFeldname1 = pdabase.GetCustomTableFieldName(TableName, "Name");
                AnzeigeFeldname2 = "";
            }

            intent.PutExtra("TableName", TableName);
            intent.PutExtra("KurzzeichenFeldname", KurzzeichenFeldname);
            intent.PutExtra("AnzeigeFeldname1", AnzeigeFeldname1);
            intent.PutExtra("AnzeigeFeldname2", AnzeigeFeldname2);
            intent.PutExtra("SelectFeldname1", SelectFeldname1);
            intent.PutExtra("SelectValue1", SelectValue1);
            intent.PutExtra("SelectFeldname2", SelectFeldname2);
            intent.PutExtra("SelectValue2", SelectValue2);
            intent.PutExtra("Header", Header);
            intent.PutExtra("RueckgabeFeldname", RueckgabeFeldname);
            StartActivityForResult(intent, 101);
        }

        /// <summary>
        /// Handles the two requests this screen starts: 101 for the lookup list and 102 for the
        /// scan. On success, the stored target field gets the text and, if the text is non-empty,
        /// focus moves down. On cancel, the target is cleared.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == 101)
            {
                if (resultCode == Result.Ok)
                {
                    if (AktF8Edit == editTextVorgang)
                    {
                        LRUBDEProtokollIndex = data.GetIntExtra("F8ResultRowIndex", -1);
                    }

                    // "F8 RÜCKGABE KOMPLETT" (default true) keeps the whole result text. Otherwise
                    // only the key before the first comma is written.
                    if (pdabase.GetEinstellungBool("F8 RÜCKGABE KOMPLETT", true))
                    {
                        AktF8Edit.Text = data.GetStringExtra("F8Result");
                    }
                    else
                    {
                        AktF8Edit.Text = ClipEntry(data.GetStringExtra("F8Result"));
                    }
                    // The target is cleared before RequestFocus because the new focus can fire
                    // handlers that open another list and set a new target. Clearing it afterwards
                    // would wipe that new target.
                    if (AktF8Edit.Text.Length > 0)
                    {
                        View NextFocusableView = AktF8Edit.FocusSearch(FocusSearchDirection.Down);
                        if (NextFocusableView == null) NextFocusableView = AktF8Edit;
                        AktF8Edit = null;
                        NextFocusableView.RequestFocus();
                    }
                }
                else
                {
                    AktF8Edit = null;
                }
            }
            else if (requestCode == 102)
            {
                if ((resultCode == Result.Ok) && (AktBarcodeEdit != null))
                {
                    AktBarcodeEdit.Text = data.GetStringExtra("Barcode");

                    if (AktBarcodeEdit == editTextAU)           // Split "Auftrag.Position" bei Barcode-Eingabe in "Auftrag" und "Position"
                    {
                        // The order is split only when something follows the dot. "4711.3" gives
                        // order "4711" and position "3", while "4711." stays whole. After a split,
                        // focus continues from the position field.
                        int iPos = editTextAU.Text.IndexOf('.');
                        if ((iPos >= 0) && (editTextAU.Text.Length - 1 > iPos))
                        {
                            editTextAP.Text = editTextAU.Text.Substring(iPos + 1);
                            editTextAU.Text = editTextAU.Text.Remove(iPos);
                            AktBarcodeEdit = editTextAP;
                        }

                    }

                    if (AktBarcodeEdit.Text.Length > 0)
                    {
                        View NextFocusableView = AktBarcodeEdit.FocusSearch(FocusSearchDirection.Down);
                        if (NextFocusableView == null) NextFocusableView = AktBarcodeEdit;
                        AktBarcodeEdit = null;
                        NextFocusableView.RequestFocus();
                    }
                }
                else
                {
                    AktBarcodeEdit = null;
                }
            }
        }

        /// <summary>
        /// Adds up the hours of saved "S" rows in the export data whose employee equals the clipped
        /// employee field and whose ArbeitsDatum equals the picker date as a short date string.
        /// Each row adds Stunden plus Minuten/60, so 2 h 30 min and 1 h 15 min give 3.75, shown
        /// with two decimals in the current culture. Without export data it shows 0. A missing
        /// table or column returns without touching the text.
        /// </summary>
        public void StundenErfassungCalcAndDisplayTagesSumme()
        {
            string Mitarbeiter = ClipEntry(editTextMA.Text);
            string Datum = datepickerVorauswahlDlgArbeitsDatum.DateTime.ToShortDateString();
            double TagesSumme = 0;

            if (pdabase.m_dsPDAExport != null)
            {
                DataTable dtBDEProtokoll = pdabase.m_dsPDAExport.Tables[pdabase.GetCustomTableName("BDEProtokoll")];
                if (dtBDEProtokoll == null) return;

                int idxMitarbeiter = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "Mitarbeiter"));
                if (idxMitarbeiter < 0) return;
                int idxDatum = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "ArbeitsDatum"));
                if (idxDatum < 0) return;
                int idxVorgang = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "BDEVorgang"));
                if (idxVorgang < 0) return;
                int idxStunden = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "Stunden"));
                if (idxStunden < 0) return;
                int idxMinuten = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "Minuten"));
                if (idxMinuten < 0) return;

                foreach (DataRow dr in dtBDEProtokoll.Rows)
                {
                    // An exact string compare, so a row matches only if mode 8 stored its date in
                    // the same short date format. The date dialog and the mode 18 launch both use
                    // that format.
                    if ((dr[idxVorgang].ToString() == "S") && (dr[idxMitarbeiter].ToString() == Mitarbeiter) && (dr[idxDatum].ToString() == Datum))
                    {
                        double dEintragSumme = (double.Parse(dr[idxStunden].ToString(), CultureInfo.InvariantCulture)) + Convert.ToDouble(dr[idxMinuten]) / 60;
                        TagesSumme += dEintragSumme;
                    }
                }
            }

            editTextVorauswahlDlgSummeStunden.Text = "Tagessumme Stunden: " + TagesSumme.ToString("F2");
        }

        /// <summary>
        /// Finds the latest UhrzeitEnde among saved "S" rows for this employee and the date field's
        /// text, and writes it into the begin field. End times are stored as "HH.MM", so "16.45"
        /// parses to 16.45, formats back to "16.45" and shows as "16:45" when the picker is active.
        /// With no match, the field gets "0:00" or "0.00". A missing table or column leaves the
        /// field untouched.
        /// </summary>
        public void StundenErfassungCalcUhrzeitBeginn()
        {
            string Mitarbeiter = ClipEntry(editTextMA.Text);
            string Datum = editTextDatum.Text;
            double UhrzeitMax = 0;

            if (pdabase.m_dsPDAExport != null)
            {
                DataTable dtBDEProtokoll = pdabase.m_dsPDAExport.Tables[pdabase.GetCustomTableName("BDEProtokoll")];
                if (dtBDEProtokoll == null) return;

                int idxMitarbeiter = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "Mitarbeiter"));
                if (idxMitarbeiter < 0) return;
                int idxDatum = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "ArbeitsDatum"));
                if (idxDatum < 0) return;
                int idxVorgang = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "BDEVorgang"));
                if (idxVorgang < 0) return;
                int idxEnde = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "UhrzeitEnde"));
                if (idxEnde < 0) return;

                foreach (DataRow dr in dtBDEProtokoll.Rows)
                {
                    if ((dr[idxVorgang].ToString() == "S") && (dr[idxMitarbeiter].ToString() == Mitarbeiter) && (dr[idxDatum].ToString() == Datum))
                    {
                        double Uhrzeit = double.Parse(dr[idxEnde].ToString(), CultureInfo.InvariantCulture);
                        if (Uhrzeit > UhrzeitMax)
                        {
                            UhrzeitMax = Uhrzeit;
                        }
                    }
                }
            }

            string sUhrzeit = UhrzeitMax.ToString("F2", CultureInfo.InvariantCulture);
            if (pdabase.GetEinstellungBool("UHRZEIT PICKER AKTIV", true))
            {
                editTextUhrzeitBeginn.Text = sUhrzeit.Replace(".", ":");
            }
            else
            {
                editTextUhrzeitBeginn.Text = sUhrzeit;
            }
        }

        /// <summary>
        /// Blocks booking on an order whose actual hours exceed its limit, so actual 41.5 with
        /// limit 40 fails. A limit of 0 means no limit. If either column cannot be read as a
        /// number, the catch leaves the limit at 0 and nothing is blocked. An order not found in
        /// master data passes.
        /// </summary>
        private bool TestAuftragsIstzeitenLimit()
        {
            if (editTextAU.Text.Length > 0)
            {
                DataRow drAufträge = pdabase.SearchRow(
                    pdabase.GetCustomTableName("Auftraege"),
                    pdabase.GetCustomTableFieldName("Auftraege", "Auftrags-Kurzz."),
                    editTextAU.Text.ToUpper());

                if (drAufträge != null)
                {
                    double dIstzeit = 0;
                    double dIstzeitlimit = 0;
                    try
                    {
                        dIstzeit = Convert.ToDouble(drAufträge[pdabase.GetCustomTableFieldName("Auftraege", "Ist-Stunden")]);
                        dIstzeitlimit = Convert.ToDouble(drAufträge[pdabase.GetCustomTableFieldName("Auftraege", "IstzeitenLimitStd")]);
                    }
                    catch
                    {
                    }

                    if ((dIstzeitlimit != 0) && (dIstzeit > dIstzeitlimit))
                    {
                        MessageBox.Show(pdabase.GetCustomText("Die Erfassung für diesen Auftrag ist wegen Überschreitung des Istzeiten-Limits gesperrt"));
                        editTextAU.RequestFocus();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks only visible fields. A position without an order fails. An unknown order fails
        /// only when "AU NICHT IN LISTE ERLAUBT" is false, and a known order then goes through the
        /// hours limit. A position is looked up together with the order text and fails only if it
        /// is not found and "AP NICHT IN LISTE ERLAUBT" is false.
        /// </summary>
        private bool TestAuftragUndPosition()
        {
            if (editTextAU.IsShown)
            {
                if ((editTextAU.Text.Length == 0) && (editTextAP.IsShown) && (editTextAP.Text.Length > 0))
                {
                    MessageBox.Show(pdabase.GetCustomText("Auftrags-Angabe fehlt"));
                    editTextAU.RequestFocus();
                    return false;
                }
                else if (editTextAU.Text.Length > 0)
                {
                    DataRow drAufträge = pdabase.SearchRow(
                        pdabase.GetCustomTableName("Auftraege"),
                        pdabase.GetCustomTableFieldName("Auftraege", "Auftrags-Kurzz."),
                        editTextAU.Text.ToUpper());
                    if ((drAufträge == null) && !pdabase.GetEinstellungBool("AU NICHT IN LISTE ERLAUBT", true))
                    {
                        MessageBox.Show(pdabase.GetCustomText("Auftrag") + " \"" + editTextAU.Text + "\" " + pdabase.GetCustomText("nicht in Liste"));
                        editTextAU.RequestFocus();
                        return false;
                    }

                    if (!TestAuftragsIstzeitenLimit()) return false;
                }
            }
            if (editTextAP.IsShown && editTextAP.Text.Length > 0)
            {
                DataRow drAuftragsPos = pdabase.SearchRow(
                    pdabase.GetCustomTableName("AuftrPos"),
                    pdabase.GetCustomTableFieldName("AuftrPos", "Auftrag"),
                    editTextAU.Text, pdabase.GetCustomTableFieldName("AuftrPos", "Position"),
                    editTextAP.Text);
                if ((drAuftragsPos == null) && !pdabase.GetEinstellungBool("AP NICHT IN LISTE ERLAUBT", true))
                {
                    MessageBox.Show(pdabase.GetCustomText("Position") + " \"" + editTextAP.Text + "\" " + pdabase.GetCustomText("nicht in Liste"));
                    editTextAP.RequestFocus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns one of three values. -1 means no verdict: the field is hidden or empty, or
        /// neither prefix setting is set. 0 means unproductive, because the work type starts with
        /// one of the prefixes. 1 means productive. With prefix "U", "U-KRANK" gives 0 and "MONT"
        /// gives 1. The prefix compare is case-sensitive.
        /// </summary>
        private int TestArbeitsartProduktiv()
        {
            if (!editTextAA.IsShown || editTextAA.Text.Length == 0) return -1;

            string sUnprodAnwesend = pdabase.GetEinstellungString("KS UNPROD ANWESEND", "");
            string sUnprodAbwesend = pdabase.GetEinstellungString("KS UNPROD ABWESEND", "");
            if ((sUnprodAnwesend.Length == 0) && (sUnprodAbwesend.Length == 0)) return -1;

            if ((sUnprodAnwesend.Length > 0) && editTextAA.Text.StartsWith(sUnprodAnwesend)) return 0;
            if ((sUnprodAbwesend.Length > 0) && editTextAA.Text.StartsWith(sUnprodAbwesend)) return 0;

            return 1;
        }

        /// <summary>
        /// Runs the checks in screen order and stops at the first failure, showing a message and
        /// focusing that field. It returns true only when everything passes. Fields hidden in the
        /// current mode are skipped.
        /// </summary>
        private bool ErfassungsDatenPruefen()
        {
            if (editTextMA.IsShown)
            {
                if (editTextMA.Text.Length == 0)
                {
                    MessageBox.Show(pdabase.GetCustomText("Mitarbeiter-Angabe fehlt"));
                    editTextMA.RequestFocus();
                    return false;
                }
                // The employee key is matched on the upper-cased field text, and only when "MA
                // NICHT IN LISTE ERLAUBT" is false.
                if (!pdabase.GetEinstellungBool("MA NICHT IN LISTE ERLAUBT", true) &&
                    pdabase.SearchRow(pdabase.GetCustomTableName("Mitarbeiter"), pdabase.GetCustomTableFieldName("Mitarbeiter", "Kurzzeichen"), editTextMA.Text.ToUpper()) == null)
                {
                    MessageBox.Show(pdabase.GetCustomText(pdabase.GetCustomText("Mitarbeiter") + " \"" + editTextMA.Text + "\" " + pdabase.GetCustomText("nicht in Liste")));
                    editTextMA.RequestFocus();
                    return false;
                }
            }

            // Mode 9 never runs the order and position checks.
            if (m_iModus != 9)
            {
                if (!TestAuftragUndPosition()) return false;
            }
            if (editTextAA.IsShown)
            {
                if (editTextAA.Text.Length == 0)
                {
                    MessageBox.Show(pdabase.GetCustomText("Arbeitsart-Angabe fehlt"));
                    editTextAA.RequestFocus();
                    return false;
                }

                if (!pdabase.GetEinstellungBool("AA NICHT IN LISTE ERLAUBT", true) &&
                    pdabase.SearchRow(pdabase.GetCustomTableName("Arbeitsarten"), pdabase.GetCustomTableFieldName("Arbeitsarten", "Kurzzeichen"), editTextAA.Text.ToUpper()) == null)
                {
                    MessageBox.Show(pdabase.GetCustomText(pdabase.GetCustomText("Arbeitsart") + " \"" + editTextAA.Text + "\" " + pdabase.GetCustomText("nicht in Liste")));
                    editTextAA.RequestFocus();
                    return false;
                }
            }

            // Order and work type must agree. Without an order, only an unproductive work type is
            // allowed, and with an order only a productive one. A -1 from TestArbeitsartProduktiv
            // passes both checks.
            if (editTextAU.IsShown && editTextAA.IsShown)
            {
                if ((editTextAU.Text.Length == 0) && (TestArbeitsartProduktiv() == 1))
                {
                    MessageBox.Show(pdabase.GetCustomText("Ohne Auftrags-Angabe ist nur unproduktive Arbeitsarten-Angabe erlaubt"));
                    editTextAA.RequestFocus();
                    return false;
                }
                else if ((editTextAU.Text.Length > 0) && (TestArbeitsartProduktiv() == 0))
                {
                    MessageBox.Show(pdabase.GetCustomText("Mit Auftrags-Angabe ist nur produktive Arbeitsarten-Angabe erlaubt"));
                    editTextAA.RequestFocus();
                    return false;
                }
            }

            // The date must parse in the current culture and must not lie after now. Today parses
            // to midnight, which is never after now, so today is allowed.
            if (m_iModus == 8)
            {
                if (editTextDatum.Text.Length == 0)
                {
                    MessageBox.Show(pdabase.GetCustomText("Kein Arbeits-Datum angegeben"));
                    editTextDatum.RequestFocus();
                    return false;
                }
                System.DateTime dtArbeitDatum;
                try
                {
                    dtArbeitDatum = System.DateTime.Parse(editTextDatum.Text);
                }
                catch (FormatException)
                {
                    MessageBox.Show(pdabase.GetCustomText("Ungültiges Arbeits-Datum"));
                    editTextDatum.RequestFocus();
                    return false;
                }
                System.DateTime dtJetzt = System.DateTime.Now;
                if (dtArbeitDatum > dtJetzt)
                {
                    MessageBox.Show(pdabase.GetCustomText("Erfassung für in Zukunft liegendes Datum nicht erlaubt"));
                    editTextDatum.RequestFocus();
                    return false;
                }

                // Hours and minutes parse with '.' as decimal point, and empty counts as 0. The
                // total must be above 0 and at most 24. For example, 7 h 30 min gives 7.5 and
                // passes, while 23 h 90 min gives 24.5 and fails.
                if (m_StundenErfassung_StundenMinuten)
                {
                    double dStunden;
                    try
                    {
                        if (editTextStunden.Text != null && (editTextStunden.Text.Length > 0))
                        {
                            dStunden = Double.Parse(editTextStunden.Text, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            dStunden = 0;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Ungültige Angabe in Feld Stunden"));
                        editTextStunden.RequestFocus();
                        return false;
                    }
                    double dMinuten;
                    try
                    {
                        if (editTextMinuten.Text != null && (editTextMinuten.Text.Length > 0))
                        {
                            dMinuten = Double.Parse(editTextMinuten.Text, CultureInfo.InvariantCulture) / 60;
                        }
                        else
                        {
                            dMinuten = 0;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Ungültige Angabe in Feld Minuten"));
                        editTextMinuten.RequestFocus();
                        return false;
                    }

                    double dDauer = dStunden + dMinuten;
                    if (dDauer <= 0 || dDauer > 24)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Gesamtzeit aus Stunden und Minuten muss > 0  und <= 24 Std. sein"));
                        editTextStunden.RequestFocus();
                        return false;
                    }
                }
                else
                {
                    // Empty begin or end fails first. Each value is then normalised and parsed as
                    // a time of today, with '.' turned into ':'.
                    if (editTextUhrzeitBeginn.Text.Length == 0)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Keine Beginn-Uhrzeit angegeben"));
                        editTextUhrzeitBeginn.RequestFocus();
                        return false;
                    }
                    if (editTextUhrzeitEnde.Text.Length == 0)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Keine Ende-Uhrzeit angegeben"));
                        editTextUhrzeitEnde.RequestFocus();
                        return false;
                    }
                    UhrzeitAufbereiten(editTextUhrzeitBeginn);
                    System.DateTime dtBeginn;
                    try
                    {
                        dtBeginn = System.DateTime.Parse(editTextUhrzeitBeginn.Text.Replace('.', ':'));
                    }
                    catch (FormatException)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Ungültige Beginn-Uhrzeit"));
                        editTextUhrzeitBeginn.RequestFocus();
                        return false;
                    }
                    UhrzeitAufbereiten(editTextUhrzeitEnde);
                    System.DateTime dtEnde;
                    try
                    {
                        dtEnde = System.DateTime.Parse(editTextUhrzeitEnde.Text.Replace('.', ':'));
                    }
                    catch (FormatException)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Ungültige Ende-Uhrzeit"));
                        editTextUhrzeitEnde.RequestFocus();
                        return false;
                    }
                    // The duration is end minus begin, and the break, given in hours, is
                    // subtracted in minutes. For example, 07:00 to 16:00 with break 0.5 gives 540
                    // - 30 = 510 minutes and passes. An end before the begin fails, and so does a
                    // break longer than the span.
                    System.TimeSpan tsDauer = dtEnde.Subtract(dtBeginn);
                    double dPause = 0;
                    // The break is in decimal hours with '.', e.g. "0.5" means 30 minutes.
                    try
                    {
                        if (editTextPauseStunden.Text.Length > 0) dPause = Double.Parse(editTextPauseStunden.Text, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Ungültige Angabe in Feld Pause"));
                        editTextPauseStunden.RequestFocus();
                        return false;
                    }
                    if (dPause < 0)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Pause darf nicht negativ sein"));
                        editTextPauseStunden.RequestFocus();
                        return false;
                    }
                    if (tsDauer.TotalMinutes < 0)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Ende-Uhrzeit muss vor Beginn-Uhrzeit liegen"));
                        editTextUhrzeitEnde.RequestFocus();
                        return false;
                    }
                    if ((tsDauer.TotalMinutes - (dPause * 60)) < 0)
                    {
                        MessageBox.Show(pdabase.GetCustomText("Beginn/Ende-Uhrzeit ./. Pause darf nicht negativ sein"));
                        editTextPauseStunden.RequestFocus();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rewrites the text into "HH:MM". The part before the first '.' or ':' is left-padded to
        /// two digits and the part after is right-padded with zeros, with a separator appended
        /// first if there is none. So "7" gives "07:00", "8.3" gives "08:30" and "" gives "00:00".
        /// It only pads, so parsing is left to the caller.
        /// </summary>
        private void UhrzeitAufbereiten(EditText editTextUhrzeit)
        {
            int iPos = editTextUhrzeit.Text.IndexOfAny(new Char[] { '.', ':' });
            if (iPos < 0)
            {
                editTextUhrzeit.Text = editTextUhrzeit.Text + ":";
                iPos = editTextUhrzeit.Text.IndexOfAny(new Char[] { '.', ':' });
            }
            editTextUhrzeit.Text = editTextUhrzeit.Text.Substring(0, iPos).PadLeft(2, '0') + ":" + editTextUhrzeit.Text.Substring(iPos + 1, editTextUhrzeit.Text.Length - iPos - 1).PadRight(2, '0');
        }
        /// <summary>
        /// Reloads the export data, builds one BDEProtokoll row, appends it and writes it back. It
        /// then optionally syncs, updates the LRU lists, and either clears the form for the next
        /// mode 8 entry or finishes. The mode 8 time parsing here has no error handling and relies
        /// on ErfassungsDatenPruefen having passed.
        /// </summary>
        private void DatensatzSpeichern()
        {
            // Called in every mode, even though modes 8 and 18 already read the data in OnCreate,
            // so each save starts from a fresh read.
            pdabase.ErfassungsdatenLesen();

            DataTable dtBDEProtokoll = pdabase.m_dsPDAExport.Tables[pdabase.GetCustomTableName("BDEProtokoll")];
            DataRow drBDEProtokoll = dtBDEProtokoll.NewRow();

            // Mode 13 starts from a copy of the chosen LRU entry, copied column by column by
            // position. The LRU BDEProtokoll table therefore needs the export table's column
            // order. Without a selection, nothing is saved.
            if (m_iModus == 13)  // Vorgang bearbeiten
            {
                if (LRUBDEProtokollIndex >= 0)
                {
                    DataRow drSrc = pdabase.m_dsLRU.Tables[pdabase.GetCustomTableName("BDEProtokoll")].Rows[LRUBDEProtokollIndex];
                    for (int idx = 0; idx < drSrc.ItemArray.Length; idx++)
                    {
                        drBDEProtokoll[idx] = drSrc[idx];
                    }
                }
                else
                {
                    MessageBox.Show("Kein gültiger Vorgang ausgewählt");
                    return;
                }
            }

            // Date stamp. A short date of ten characters shaped MM/DD/YYYY is reordered to
            // DD.MM.YYYY, and any other format is stored as it comes.
            string Datum = System.DateTime.Now.ToShortDateString();
            if ((Datum.Length == 10) && ((Datum[2] == '/') && (Datum[5] == '/')))
            {
                Datum = Datum.Substring(3, 2) + "." + Datum.Substring(0, 2) + "." + Datum.Substring(6, 4);
            }
            drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Datum")] = Datum;
            // Time stamp. A ':' at index 5 is removed and the remaining ':' becomes '.', so
            // "14:05:09" becomes "14.0509". PadLeft(7) adds leading zeros to shorter results.
            string Uhrzeit = System.DateTime.Now.ToLongTimeString();
            if ((Uhrzeit.Length > 5) && (Uhrzeit[5] == ':')) Uhrzeit = Uhrzeit.Remove(5, 1);
            Uhrzeit = Uhrzeit.Replace(':', '.');
            Uhrzeit = Uhrzeit.PadLeft(7, '0');
            drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Uhrzeit")] = Uhrzeit;

            // New entries take their code from the mode and each field only when it is shown.
            // Lookup values are cut to their key, while free text is kept whole.
            if (m_iModus != 13)  // Neuer Vorgang
            {
                drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "BDEVorgang")] = Modus2BDEVorgang();
                EditText edMA = FindViewById<EditText>(Resource.Id.editTextMA);
                if (edMA.IsShown || (m_iModus == 8))
                {
                    drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Mitarbeiter")] = ClipEntry(edMA.Text);
                }
                EditText edAU = FindViewById<EditText>(Resource.Id.editTextAU);
                if (edAU.IsShown)
                {
                    drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Auftrag")] = ClipEntry(edAU.Text);
                }
                EditText edAP = FindViewById<EditText>(Resource.Id.editTextAP);
                if (edAP.IsShown)
                {
                    drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Position")] = ClipEntry(edAP.Text);
                }
                EditText edAA = FindViewById<EditText>(Resource.Id.editTextAA);
                if (edAA.IsShown)
                {
                    drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Arbeitsart")] = ClipEntry(edAA.Text);
                }
                EditText edText = FindViewById<EditText>(Resource.Id.editTextText);
                if (edText.IsShown)
                {
                    drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Text")] = edText.Text;
                }

                // The customer is filled only if the export table has a customer column, the order
                // field is not empty, and the order is found in master data.
                int iIndexKunde = dtBDEProtokoll.Columns.IndexOf(pdabase.GetCustomTableFieldName("BDEProtokoll", "Kunde"));
                if (iIndexKunde >= 0 && editTextAU.Text.Length > 0)
                {
                    DataRow drAufträge = pdabase.SearchRow("Auftraege", "Auftrags-Kurzz.", editTextAU.Text, pdabase.m_dsPDAData, true);
                    if (drAufträge != null)
                    {
                        drBDEProtokoll[iIndexKunde] = drAufträge["Kunden-Kurzz."].ToString();
                    }
                }

                if (m_iModus == 8)
                {
                    drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "ArbeitsDatum")] = editTextDatum.Text;

                    // Hours keep a decimal point, so "7,5" is stored as "7.5", which the day total
                    // parses back. Empty fields are stored as "0".
                    if (m_StundenErfassung_StundenMinuten)
                    {
                        if (editTextStunden.Text != null && editTextStunden.Text.Length > 0)
                        {
                            drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Stunden")] = editTextStunden.Text.Replace(',', '.');
                        }
                        else
                        {
                            drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Stunden")] = "0";
                        }
                        if (editTextMinuten.Text != null && editTextMinuten.Text.Length > 0)
                        {
                            drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Minuten")] = editTextMinuten.Text;
                        }
                        else
                        {
                            drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Minuten")] = "0";
                        }
                    }
                    else
                    {
                        drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "UhrzeitBeginn")] = editTextUhrzeitBeginn.Text.Replace(':', '.');
                        drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "UhrzeitEnde")] = editTextUhrzeitEnde.Text.Replace(':', '.');

                        // The derived split takes whole hours with Floor and rounds the rest to
                        // minutes with Convert.ToInt32. For example, 07:00 to 16:15 with break
                        // 0.75 gives 9.25 - 0.75 = 8.5, stored as 8 hours and 30 minutes.
                        System.TimeSpan tsDauer = System.DateTime.Parse(editTextUhrzeitEnde.Text.Replace('.', ':')).Subtract(System.DateTime.Parse(editTextUhrzeitBeginn.Text.Replace('.', ':')));
                        double dGesamtzeit = tsDauer.TotalHours;
                        double dPause;
                        if (editTextPauseStunden.Text.Length == 0) dPause = 0; else dPause = Double.Parse(editTextPauseStunden.Text, CultureInfo.InvariantCulture);
                        double dDauer = dGesamtzeit - dPause;
                        int iStunden = System.Convert.ToInt32(System.Math.Floor(dDauer));
                        int iMinuten = System.Convert.ToInt32((dDauer - System.Math.Truncate(dDauer)) * 60);

                        drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Stunden")] = System.Convert.ToString(iStunden);
                        drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Minuten")] = System.Convert.ToString(iMinuten);

                        // A non-zero break is appended to the text as "{PauseStunden:0.5}", with
                        // ',' turned into '.', so the break stays with the entry.
                        drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Text")] = drBDEProtokoll[pdabase.GetCustomTableFieldName("BDEProtokoll", "Text")] +
                                            (dPause != 0 ? ("{PauseStunden:" + dPause.ToString().Replace(',', '.') + "}") : "");
                    }
                }
            }

            // The row is added before ErfassungsdatenSchreiben, so the written data contains it.
            dtBDEProtokoll.Rows.Add(drBDEProtokoll);
            pdabase.ErfassungsdatenSchreiben();

            // If "SYNC ERFASSUNGSDATEN" contains VORGANG, entries are transferred after every
            // save. If it contains GEHT (the default), they are transferred only after a mode 4
            // entry, which Modus2BDEVorgang maps to "G".
            string sSync = pdabase.GetEinstellungString("SYNC ERFASSUNGSDATEN", "GEHT");
            if (sSync.Contains("VORGANG") || ((m_iModus == 4) && sSync.Contains("GEHT")))
            {
                ((MainApp)Application).m_PDABase.ErfassungsdatenUebertragen(false);
            }

            // LRU upkeep for each shown field whose lookup is allowed. The master row is passed
            // with its key column and a per-table cap, which comes from its setting or else the
            // general cap. Orders not in master data can get a new LRU row. The saved entry itself
            // is kept, with a default cap of 99, when either menu setting is on.
            int iLRUEintraegeMax = m_lruentriesmax;
            if (iLRUEintraegeMax > 0)
            {
                if (editTextMA.IsShown && pdabase.GetEinstellungBool("MA F8 ERLAUBT", true))
                {
                    DataRow drMitarbeiter = pdabase.SearchRow("Mitarbeiter", "Kurzzeichen", editTextMA.Text.ToUpper());
                    if (drMitarbeiter != null)
                    {
                        pdabase.LRUDatenPflege(drMitarbeiter, "Mitarbeiter", "Kurzzeichen", pdabase.GetEinstellungInt("LRU EINTRAEGE MAX MA", iLRUEintraegeMax));
                    }
                }
                if (editTextAU.IsShown && pdabase.GetEinstellungBool("AU F8 ERLAUBT", true))
                {
                    DataRow drAuftraege = pdabase.SearchRow("Auftraege", "Auftrags-Kurzz.", editTextAU.Text.ToUpper());
                    if (drAuftraege != null)
                    {
                        pdabase.LRUDatenPflege(drAuftraege, "Auftraege", "Auftrags-Kurzz.", pdabase.GetEinstellungInt("LRU EINTRAEGE MAX AU", iLRUEintraegeMax));
                    }
                    else if (pdabase.GetEinstellungBool("LRU EINTRAEGE AU AUCH WENN NICHT IN LISTE", true))
                    {
                        pdabase.LRUDatenPflegeNewRow(ClipEntry(editTextAU.Text.ToUpper()), "Auftraege", "Auftrags-Kurzz.", pdabase.GetEinstellungInt("LRU EINTRAEGE MAX AU", iLRUEintraegeMax));
                    }
                }
                if (editTextAP.IsShown && pdabase.GetEinstellungBool("AP F8 ERLAUBT", true))
                {
                    DataRow drAuftragsPositionen = pdabase.SearchRow("AuftrPos", "Auftrag", editTextAU.Text.ToUpper(), "Position", editTextAP.Text);
                    if (drAuftragsPositionen != null)
                    {
                        pdabase.LRUDatenPflege(drAuftragsPositionen, "AuftrPos", "Auftrag", "Position", pdabase.GetEinstellungInt("LRU EINTRAEGE MAX AP", iLRUEintraegeMax));
                    }
                }
                if (editTextAA.IsShown && pdabase.GetEinstellungBool("AA F8 ERLAUBT", true))
                {
                    DataRow drArbeitsarten = pdabase.SearchRow("Arbeitsarten", "Kurzzeichen", editTextAA.Text.ToUpper());
                    if (drArbeitsarten != null)
                    {
                        pdabase.LRUDatenPflege(drArbeitsarten, "Arbeitsarten", "Kurzzeichen", pdabase.GetEinstellungInt("LRU EINTRAEGE MAX AA", iLRUEintraegeMax));
                    }
                }
                if (editTextText.IsShown && pdabase.GetEinstellungBool("TEXT F8 ERLAUBT", true) && editTextText.Text.Length > 0)
                {
                    // A text has no master row, so a detached new row of the Texte table carries
                    // it, with the text in column 0.
                    DataRow drTexte = pdabase.m_dsPDAData.Tables["Texte"].NewRow();
                    drTexte[0] = editTextText.Text;
                    pdabase.LRUDatenPflege(drTexte, "Texte", "Text", pdabase.GetEinstellungInt("LRU EINTRAEGE MAX TEXT", iLRUEintraegeMax));
                }
                if (pdabase.GetEinstellungBool("BDE MENUE WIEDERAUFNAHME VORGANG", true) ||
                    pdabase.GetEinstellungBool("BDE MENUE STEMPELLISTE ANZEIGEN", true))
                {
                    if (drBDEProtokoll != null)
                    {
                        pdabase.LRUDatenPflege(drBDEProtokoll, "BDEProtokoll", "", pdabase.GetEinstellungInt("LRU EINTRAEGE MAX BDEPROTOKOLL", 99));
                    }
                }
                pdabase.LRUDatenSchreiben();
            }

            // In keep-open mode 8, the per-entry fields are cleared and the end time moves into
            // begin, so entries chain: after 08:00 to 10:30 the next entry begins at 10:30.
            // Employee, order and date stay as they are.
            if ((m_iModus == 8) && pdabase.GetEinstellungBool("STUNDEN-ERFASSUNG BEI OK OFFEN LASSEN", false))
            {
                editTextAP.Text = "";
                editTextAA.Text = "";
                editTextText.Text = "";
                editTextUhrzeitBeginn.Text = editTextUhrzeitEnde.Text;
                editTextUhrzeitEnde.Text = "";
                editTextPauseStunden.Text = "";
                editTextStunden.Text = "";
                editTextMinuten.Text = "";

                editTextAP.RequestFocus();
            }
            else
            {
                Finish();
            }
        }
        /// <summary>
        /// Java listener needed by DatePicker.Init. It holds the activity and refreshes the day
        /// total on every date change.
        /// </summary>
        public class DatePickerChangeHandler : Java.Lang.Object, DatePicker.IOnDateChangedListener
        {
            private FormMapaActivity mapa;
            public DatePickerChangeHandler(FormMapaActivity fma)
            {
                mapa = fma;
            }

            public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                mapa.StundenErfassungCalcAndDisplayTagesSumme();
            }
        }

    }
}
