/*
 * Lists the "S" entries of the BDEProtokoll table for one employee and one work date, which arrive
 * as intent extras, and shows their total hours. The activity builds
 * TagesUebersichtStundenDataTableAdapter over the shared export DataSet. The adapter keeps a list
 * that maps each list position to a row index in that table, and every other member of the adapter
 * reads it. Tapping an entry asks for confirmation and then deletes it through the adapter. The
 * adapter removes the table row and shifts the stored indexes, and the activity then writes the
 * capture data and recomputes the total.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace MisaRen
{
    [Activity(Label = "Tagesübersicht Stunden")]
    public class FormTagesuebersichtStunden : ListActivity
    {
        String m_sMitarbeiter;        
        String m_sArbeitsDatum;
        
        EditText editTextTagesuebersichtStundenSumme;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ((MainApp)Application).SetOutfit(this);

            SetContentView(Resource.Layout.FormTagesuebersichtStunden);
            // Both extras are later compared as text with the table's cell values, so they must
            // match the stored form exactly. A missing extra gives null, and then no row matches.
            m_sMitarbeiter = Intent.GetStringExtra("Mitarbeiter");
            m_sArbeitsDatum = Intent.GetStringExtra("ArbeitsDatum");
            Title = "Tagesübersicht MA " + m_sMitarbeiter   + ", " + m_sArbeitsDatum;

            editTextTagesuebersichtStundenSumme = FindViewById<EditText>(Resource.Id.editTextTagesuebersichtStundenSumme);
            
            /* Einträge anzeigen */
            ListAdapter = new TagesUebersichtStundenDataTableAdapter( this, ((MainApp)Application).m_PDABase.m_dsPDAExport, m_sMitarbeiter, m_sArbeitsDatum);
            // Finish only schedules the close, so OnCreate goes on and UpdateTagesSumme runs on
            // the empty list, showing 0.00.
            if( ListAdapter.Count == 0)
            {
                MessageBox.Show("Keine Einträge vorhanden");
                Finish();
            }

            UpdateTagesSumme();
        }

        protected override void OnListItemClick(ListView l, View v, int position, long id)
        {
            // The list position is turned into a table row index before the dialog opens, because
            // DeleteItem works on table row indexes, not on positions.
            var item =  ((TagesUebersichtStundenDataTableAdapter)ListAdapter).GetItemRowIndex(position);

            new AlertDialog.Builder(this)
                .SetMessage("Wollen Sie den gewählten Eintrag wirklich löschen ?")
                .SetTitle("Eintrag löschen ?")
                .SetPositiveButton("Ja", (sender, args) => {
                    if(((TagesUebersichtStundenDataTableAdapter)ListAdapter).DeleteItem(item))
                    {
                       ((MainApp)this.Application).m_PDABase.ErfassungsdatenSchreiben(); 
                       // The total is recomputed so the removed row no longer counts toward it.
                       UpdateTagesSumme();                        
                       MessageBox.Show("Eintrag wurde gelöscht");
                    }
                    else
                        MessageBox.Show("Eintrag wurde nicht gelöscht");
                }
                )
                .SetNegativeButton("Nein", (sender, args) => {  MessageBox.Show("Eintrag wurde nicht gelöscht");  }
                )
                .Show();
        }
        /* UpdateTagesSumme */
        private void UpdateTagesSumme()
        {
            // The sum is shown with two decimals in the current culture. For example, 7.5 hours
            // gives "Summe Stunden: 7.50", or "7,50" under a German culture.
            double Stundensumme = ((TagesUebersichtStundenDataTableAdapter)ListAdapter).CalcStundenSumme();
            editTextTagesuebersichtStundenSumme.Text = "Summe Stunden: " + Stundensumme.ToString("F2");
        }        
    }

    /* TagesUebersichtStundenDataTableAdapter */
    public class TagesUebersichtStundenDataTableAdapter : BaseAdapter<string>
    {
        Activity context;
        DataTable dstable;
        /// <summary>
        /// Column indexes are resolved once in the constructor through the custom field-name
        /// mapping. Any index after the first missing column stays 0.
        /// </summary>
        int colnrMitarbeiter;
        int colnrArbDatum;        
        int colnrVorgang;
        int colnrAuftrag;
        int colnrKunde;
        int colnrArbeitsart;
        int colnrUhrzeitBeginn;
        int colnrUhrzeitEnde;
        int colnrStunden;
        int colnrMinuten;
        /// <summary>
        /// Display format read from the settings, default 2. Format 1 gives three compact lines.
        /// Formats 2 and 3 give detailed lines with lookups. Formats 1 and 2 use the platform's
        /// simple list row, and 3 uses the app's own row layout. Any other value gives empty text.
        /// </summary>
        int AnzeigeFormatNr;        
        /// <summary>
        /// Holds boxed ints, where entry i is the dstable row index shown at list position i. They
        /// are ascending because the constructor adds them in a forward scan.
        /// </summary>
        ArrayList PositionRowNumbers;

        String TableName = "BDEProtokoll";

        public TagesUebersichtStundenDataTableAdapter(Activity context, DataSet dataset, String Mitarbeiter, String ArbeitsDatum)
        {   
            this.context = context;
            dstable = dataset.Tables[TableName];
            // Made before the column checks, so an early return leaves an empty list.
            PositionRowNumbers = new ArrayList();

            // Read before the column checks, so the format is known even when the list stays
            // empty.
            AnzeigeFormatNr = ((MainApp)context.Application).m_PDABase.GetEinstellungInt("STUNDEN-ERFASSUNG TAGESUEBERSICHT ANZEIGEFORMATNR", 2);

            // Each logical column name is mapped to the table's real column name. If any column is
            // missing, the constructor returns with no entries, Count is 0 and the activity
            // closes.
            colnrMitarbeiter = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "Mitarbeiter"));
            if (colnrMitarbeiter < 0)
                return;                        
            colnrArbDatum = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "ArbeitsDatum"));            
            if (colnrArbDatum < 0)
                return;
            colnrVorgang = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "BDEVorgang"));
            if (colnrVorgang < 0)
                return;
            colnrAuftrag = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "Auftrag"));
            if (colnrAuftrag < 0)
                return;
            colnrKunde = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "Kunde"));
            if (colnrKunde < 0)
                return;
            colnrArbeitsart = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "Arbeitsart"));
            if (colnrArbeitsart < 0)
                return;
            colnrUhrzeitBeginn = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "UhrzeitBeginn"));
            if (colnrUhrzeitBeginn < 0)
                return;
            colnrUhrzeitEnde = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "UhrzeitEnde"));
            if (colnrUhrzeitEnde < 0)
                return;
            colnrStunden = dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "Stunden"));
            if (colnrStunden < 0)
                return;
            colnrMinuten= dstable.Columns.IndexOf(((MainApp)context.Application).m_PDABase.GetCustomTableFieldName("BDEProtokoll", "Minuten"));
            if (colnrMinuten < 0)
                return;

            if (dstable != null)
            {
                int i;
                for (i = 0; i < dstable.Rows.Count; i++)
                {
                    DataRow row;                    
                    row = dstable.Rows[i];
                    // A row is listed only when its Vorgang is exactly "S" and its employee and
                    // date cells equal the passed strings as text. A date stored in another format
                    // does not match.
                    if (row[colnrVorgang].ToString() == "S" && row[colnrMitarbeiter].ToString() == Mitarbeiter && row[colnrArbDatum].ToString() == ArbeitsDatum)
                        PositionRowNumbers.Add(i);
                }
            }
        }

        /// <summary>
        /// Maps a list position to its table row index. A position outside the list makes the
        /// ArrayList indexer throw.
        /// </summary>
        public int GetItemRowIndex(int position)
        {
            return (int)PositionRowNumbers[position];
        }

        /// <summary>
        /// The id is the list position, not the table row index.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Builds the text of one entry from its table row, in the layout chosen by
        /// AnzeigeFormatNr.
        /// </summary>
        public override string this[int position] {
            get {
                int rownr;                
                DataRow row;                
                String text;                
                double dblStunden;

                rownr = (int)PositionRowNumbers[position];
                row = dstable.Rows[rownr];
                StringBuilder stInfo = new StringBuilder();

                // Stunden is parsed with the invariant culture, so it needs a '.' decimal point,
                // and Minuten is added as a fraction of an hour. For example, Stunden "7" and
                // Minuten 30 give 7 + 30/60 = 7.5.
                dblStunden = double.Parse(row[colnrStunden].ToString(), CultureInfo.InvariantCulture) + (System.Convert.ToDouble(row[colnrMinuten]) / 60.0);

                switch (AnzeigeFormatNr)
                {
                    case 1:
                        stInfo.AppendLine("Auftrag: " + row[colnrAuftrag].ToString());
                        stInfo.AppendLine("Arbeitsart: " + row[colnrArbeitsart].ToString());
                        // The last line uses Append, so format 1 has no trailing line break. The
                        // customer is not shown in this format.
                        stInfo.Append("Uhrzeit: " + row[colnrUhrzeitBeginn].ToString() + " - " + row[colnrUhrzeitEnde].ToString() + " Std: " +  dblStunden.ToString("F2") );
                        break;                    
                    case 2:
                    case 3:
                        DataRow rowcust;
                        
                        // The order line appears only when the cell is not empty. The order text
                        // is looked up in "Auftraege" by "Auftrags-Kurzz.", and when no row is
                        // found only the code is shown.
                        text = row[colnrAuftrag].ToString();
                        if (text.Length > 0)
                        {
                            rowcust = ((MainApp)context.Application).m_PDABase.SearchRow("Auftraege", "Auftrags-Kurzz.", text, ((MainApp)context.Application).m_PDABase.m_dsPDAData, false);
                            stInfo.AppendLine("Auftrag: " + text + ((rowcust != null) ? ", " + rowcust["Auftrags-Text"].ToString() : ""));
                        }
                        text = row[colnrKunde].ToString();
                        if (text.Length > 0)
                            stInfo.AppendLine("Kunde: " + text);
                        text = row[colnrArbeitsart].ToString();
                        // Unlike the order, the work-type line is always written. Its name is
                        // looked up in "Arbeitsarten" by "Kurzzeichen", and the code alone is
                        // shown when the lookup finds nothing.
                        rowcust = ((MainApp)context.Application).m_PDABase.SearchRow("Arbeitsarten", "Kurzzeichen", text, ((MainApp)context.Application).m_PDABase.m_dsPDAData, false);                        
                        stInfo.AppendLine("Arbeitsart: " + text + ((rowcust != null) ? ", " + rowcust["Name"].ToString() : ""));
                        stInfo.AppendLine("Uhrzeit: " + row[colnrUhrzeitBeginn].ToString() + " - " + row[colnrUhrzeitEnde].ToString());
                        stInfo.AppendLine("Stunden: " + dblStunden.ToString("F2"));
                        break;
                }
                
                return stInfo.ToString();
            }
        }
        public override int Count
        {
            get { return PositionRowNumbers.Count; }
        }
        /// <summary>
        /// A recycled convertView is reused without checking its layout. This works because
        /// AnzeigeFormatNr is fixed for the adapter's lifetime, so every row uses the same layout
        /// and Text1 id.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) 
        {   
            View view = convertView;

            if (view == null)
            {

                if (AnzeigeFormatNr <= 2 )
                {   /* vordefiniertes Layout für ListActivity */
                    view = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
                }
                else
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.FormTagesuebersichtStundenRowLayout, null);
                }                
            }

            if (AnzeigeFormatNr <= 2 )
                view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = this[position];
            else
                view.FindViewById<TextView>(Resource.Id.Text1).Text = this[position];

            /* View-Hintergrundfarbe aktuelles Theme */            
            switch(((MainApp)context.Application).m_Theme)
            {
                // The background follows the theme id stored in MainApp. Theme 0, the device
                // default and any other theme fall to black.
                case Android.Resource.Style.ThemeHolo:
                    view.SetBackgroundColor(Android.Graphics.Color.Black);
                    break;
                case Android.Resource.Style.ThemeHoloLight:
                    view.SetBackgroundColor(Android.Graphics.Color.LightGray);
                    break;
                case Resource.Style.HoloValmetra:
                    view.SetBackgroundColor(Android.Graphics.Color.DarkGray);
                    break;
                default:
                    view.SetBackgroundColor(Android.Graphics.Color.Black);
                    break;
            }
            
            return view;
        }
        
        /// <summary>
        /// Takes a table row index, not a list position. Removing a row shifts every later row down
        /// by one, so larger stored indexes are decremented. For example, [2, 5, 9] with 5 deleted
        /// becomes [2, 8]. The backward walk keeps RemoveAt(i) from skipping an entry.
        /// </summary>
        public bool DeleteItem(int rowindex)
        {
            dstable.Rows.RemoveAt(rowindex);
            for (int i = PositionRowNumbers.Count - 1; i >= 0; i--)
            {
               int Pos;
               Pos = (int)PositionRowNumbers[i];
               if( Pos == rowindex)
                   PositionRowNumbers.RemoveAt(i);
               else if (Pos > rowindex)
                   PositionRowNumbers[i] = Pos - 1;
            }            
           
            // Tells the ListView to reread Count and redraw the rows.
            NotifyDataSetChanged();
            return true;
        }

        /// <summary>
        /// Adds up the same per-row hours as the indexer over all listed rows and returns 0 for an
        /// empty list. The backward order does not change the sum.
        /// </summary>
        public double CalcStundenSumme()
        {
            double summestunden = 0;
            
            for (int i = PositionRowNumbers.Count - 1; i >= 0; i--)
            {   
                DataRow row;  
                int rownr;
                double dblStunden;

                rownr = (int)PositionRowNumbers[i];
                row = dstable.Rows[rownr];
                
                dblStunden = double.Parse(row[colnrStunden].ToString(), CultureInfo.InvariantCulture) + (System.Convert.ToDouble(row[colnrMinuten]) / 60.0);
                summestunden = summestunden + dblStunden;
            }

            return summestunden;
        }
    }
}
