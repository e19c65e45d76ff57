/*
 * Presents a selection list over one table and returns the chosen entry to the caller.
 * FormF8Activity reads the table name, a key field, two display fields, up to two field/value
 * filters and a header from the intent, and passes them to F8DataTableAdapter. The adapter looks
 * the table up in both the LRU and the PDAData data sets. When it has to filter, merge both tables
 * or reverse the order, it builds a list that maps list positions to row numbers: non-negative for
 * the first table, negative for the second. A click returns the entry's comma-joined text as
 * "F8Result" and the mapped row number as "F8ResultRowIndex".
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Data;
using Android.Graphics;

namespace MisaRen
{
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------
    [Activity(Label = "Auswahl")]
    public class FormF8Activity : ListActivity
    {
        String TableName;
        String KurzzeichenFeldname;
        String AnzeigeFeldname1;
        String AnzeigeFeldname2;
        String SelectFeldname1;
        String SelectValue1;
        String SelectFeldname2;
        String SelectValue2;
        String Header;
        String RueckgabeFeldname;

        protected override void OnCreate(Bundle bundle)
        {
            ((MainApp)Application).SetOutfit(this);

            base.OnCreate(bundle);

            TableName = Intent.GetStringExtra("TableName");
            KurzzeichenFeldname = Intent.GetStringExtra("KurzzeichenFeldname");
            AnzeigeFeldname1 = Intent.GetStringExtra("AnzeigeFeldname1");
            AnzeigeFeldname2 = Intent.GetStringExtra("AnzeigeFeldname2");
            SelectFeldname1 = Intent.GetStringExtra("SelectFeldname1");
            SelectValue1 = Intent.GetStringExtra("SelectValue1");
            SelectFeldname2 = Intent.GetStringExtra("SelectFeldname2");
            SelectValue2 = Intent.GetStringExtra("SelectValue2");
            Header = Intent.GetStringExtra("Header");
            RueckgabeFeldname = Intent.GetStringExtra("RueckgabeFeldname");

            // A null or empty return field name falls back to the key field name.
            if (RueckgabeFeldname == null || RueckgabeFeldname == "")
            {
                RueckgabeFeldname = KurzzeichenFeldname;
            }
            Title = Header;
            Boolean AllFields;
            // This one header always shows all columns. Otherwise a setting decides, keyed by the
            // upper-cased table name and off by default; for example, table "Kunden" reads "F8
            // ALLE FELDER ANZEIGEN KUNDEN".
            if (Header.CompareTo("Stempel-Liste Vorgänge") == 0)
            {
                AllFields = true;
            }
            else
            {
                AllFields = ((MainApp)Application).m_PDABase.GetEinstellungBool("F8 ALLE FELDER ANZEIGEN " + TableName.ToUpper(), false);
            }
            ListAdapter = new F8DataTableAdapter(this, ((MainApp)Application).m_PDABase.m_dsLRU, ((MainApp)Application).m_PDABase.m_dsPDAData, TableName,
                KurzzeichenFeldname, AnzeigeFeldname1, AnzeigeFeldname2, SelectFeldname1, SelectValue1, SelectFeldname2, SelectValue2, AllFields);

            // An empty list still ends with Result.Ok, but with an empty "F8Result" and no row
            // index extra.
            if (ListAdapter.Count == 0)
            {
                MessageBox.Show("Keine Einträge in Auswahl-Liste vorhanden");
                Intent returnIntent = new Intent();
                returnIntent.PutExtra("F8Result", "");
                SetResult(Result.Ok, returnIntent);
                Finish();
            }
        }

        protected override void OnListItemClick(ListView l, View v, int position, long id)
        {
            Intent returnIntent = new Intent();
            // The item is the text built by the adapter's indexer for this position.
            Java.Lang.Object item = ListAdapter.GetItem(position);
            returnIntent.PutExtra("F8Result", item.ToString());
            // Non-negative values are rows of the first table. A negative value n stands for row
            // -n - 1 of the second, so -1 is its row 0. Without a mapping this is simply the
            // position.
            returnIntent.PutExtra("F8ResultRowIndex", ((F8DataTableAdapter)ListAdapter).GetItemRowIndex(position));
            SetResult(Result.Ok, returnIntent);
            Finish();
        }
    }
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------

    public class F8DataTableAdapter : BaseAdapter<string>
    {
        Activity context;
        /// <summary>
        /// First table: the LRU table, or the PDAData table when LRU has none.
        /// </summary>
        DataTable table1;
        /// <summary>
        /// Second table: the PDAData table, only when LRU also has one; otherwise null.
        /// </summary>
        DataTable table2;
        String TableName;
        int KurzzeichenFeldColnr;
        int AnzeigeFeld1Colnr;
        int AnzeigeFeld2Colnr;
        int SelectFeld1Colnr;
        String SelectValue1;
        int SelectFeld2Colnr;
        String SelectValue2;
        Boolean ShowAllColumns;
        int EntryMinHeight;
        Boolean UseTranslation;
        /// <summary>
        /// Position-to-row map, built only when UseTranslation is set: i for row i of table1, -i -
        /// 1 for row i of table2.
        /// </summary>
        System.Collections.ArrayList PositionRowNumbers;

        public F8DataTableAdapter(Activity context, DataSet dataset1, DataSet dataset2, string Tablename,
                                  string KurzzeichenFeldname, string AnzeigeFeldname1, string AnzeigeFeldname2,
                                  string SelectFeldname1, string SelectVal1, string SelectFeldname2, string SelectVal2, bool ShowAllColumns)
        {
            this.context = context;
            this.TableName = Tablename;
            this.table1 = dataset1.Tables[TableName];
            this.table2 = dataset2.Tables[TableName];
            // When only PDAData holds the table, it becomes the first table and nothing is merged.
            if (table1 == null && table2 != null)
            {
                this.table1 = table2;
                this.table2 = null;
            }
            // IndexOf gives -1 for a column name the table lacks, and -1 switches that field or
            // filter off in the code below.
            KurzzeichenFeldColnr = table1.Columns.IndexOf(KurzzeichenFeldname);
            AnzeigeFeld1Colnr = table1.Columns.IndexOf(AnzeigeFeldname1);
            AnzeigeFeld2Colnr = table1.Columns.IndexOf(AnzeigeFeldname2);
            SelectFeld1Colnr = table1.Columns.IndexOf(SelectFeldname1);
            SelectValue1 = SelectVal1;
            SelectFeld2Colnr = table1.Columns.IndexOf(SelectFeldname2);
            SelectValue2 = SelectVal2;
            this.ShowAllColumns = ShowAllColumns;
            EntryMinHeight = ((MainApp)context.Application).m_PDABase.GetEinstellungInt("F8 EINTRAG MINDESTHOEHE", 0);

            // Reversed order applies only to the table "Auftraege" and only when that setting is
            // on.
            Boolean DescendOrder = (TableName == "Auftraege" && ((MainApp)context.Application).m_PDABase.GetEinstellungBool("AU F8 ABSTEIGEND", false));

            // A mapping is needed when both tables contribute, a filter column exists or the order
            // is reversed; otherwise positions are table1 row numbers directly.
            UseTranslation = (table1 != null && table2 != null) || SelectFeld1Colnr >= 0 || SelectFeld2Colnr >= 0 || DescendOrder;

            if (UseTranslation)
            {
                PositionRowNumbers = new System.Collections.ArrayList();

                if (table1 != null)
                {
                    for (int i = 0; i < table1.Rows.Count; i++)
                    {
                        // Both filters must match, compared as text; a filter whose column is
                        // missing accepts every row.
                        if (SelectFeld1Colnr < 0 || table1.Rows[i][SelectFeld1Colnr].ToString() == SelectValue1)
                        {
                            if (SelectFeld2Colnr < 0 || table1.Rows[i][SelectFeld2Colnr].ToString() == SelectValue2)
                            {
                                // First-table rows always come first in the list and keep their
                                // ascending order.
                                PositionRowNumbers.Add(+i);
                            }
                        }
                    }
                }
                if (table2 != null)
                {
                    // Only the second table's rows are reversed; they follow all first-table rows.
                    if (DescendOrder)
                    {
                        for (int i = table2.Rows.Count - 1; i >= 0; i--)
                        {
                            if (SelectFeld1Colnr < 0 || table2.Rows[i][SelectFeld1Colnr].ToString() == SelectValue1)
                            {
                                if (SelectFeld2Colnr < 0 || table2.Rows[i][SelectFeld2Colnr].ToString() == SelectValue2)
                                {
                                    // Row 0 maps to -1, so no second-table entry collides with
                                    // first-table row 0.
                                    PositionRowNumbers.Add(-i - 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < table2.Rows.Count; i++)
                        {
                            if (SelectFeld1Colnr < 0 || table2.Rows[i][SelectFeld1Colnr].ToString() == SelectValue1)
                            {
                                if (SelectFeld2Colnr < 0 || table2.Rows[i][SelectFeld2Colnr].ToString() == SelectValue2)
                                {
                                    PositionRowNumbers.Add(-i - 1);
                                }
                            }
                        }
                    }
                }
            }
        }

        public int GetItemRowIndex(int position)
        {
            if (UseTranslation)
            {
                return (int)PositionRowNumbers[position];
            }
            return position;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Decodes the mapped row number into a table and row, then joins key, first and second
        /// display field with commas, and optionally the remaining columns.
        /// </summary>
        public override string this[int position]
        {
            get
            {
                int drPos;
                if (UseTranslation)
                {
                    drPos = (int)PositionRowNumbers[position];
                }
                else
                {
                    drPos = position;
                }
                DataTable table;
                if (drPos >= 0)
                {
                    table = table1;
                }
                else
                {
                    table = table2;
                    // Reverses the -i - 1 encoding: -3 becomes row 2 of the second table.
                    drPos = -drPos - 1;
                }
                DataRow dr = table.Rows[drPos];

                String RetVal = "";
                if (KurzzeichenFeldColnr >= 0)
                {
                    RetVal = dr[KurzzeichenFeldColnr].ToString();
                }
                if (AnzeigeFeld1Colnr >= 0)
                {
                    RetVal = RetVal + "," + dr[AnzeigeFeld1Colnr].ToString();
                }
                if (AnzeigeFeld2Colnr >= 0)
                {
                    RetVal = RetVal + "," + dr[AnzeigeFeld2Colnr].ToString();
                }
                if (ShowAllColumns)
                {
                    // Extra columns skip those already shown and any empty value, and add a comma
                    // only after existing text.
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        if (i != KurzzeichenFeldColnr && i != AnzeigeFeld1Colnr && i != AnzeigeFeld2Colnr)
                        {
                            if (dr[i].ToString().Length > 0)
                            {
                                if (RetVal.Length > 0)
                                {
                                    RetVal = RetVal + ",";
                                }
                                RetVal = RetVal + dr[i];
                            }

                        }
                    }
                }
                return RetVal;
            }

        }
        public override int Count
        {
            get
            {
                if (UseTranslation)
                {
                    // The filtered count may be smaller than the rows of both tables together.
                    return PositionRowNumbers.Count;
                }
                else
                {
                    return table1.Rows.Count;
                }
            }
        }
        /// <summary>
        /// Fills a recycled or newly inflated single-line list item with the entry text and a
        /// theme-dependent background.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            int theme;

            if (view == null)
            {
                // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
            }

            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = this[position];

            // A setting of 0 or less keeps the item's default height.
            if (EntryMinHeight > 0)
                view.SetMinimumHeight(EntryMinHeight);

            theme = ((MainApp)context.Application).m_Theme;
            // Only mapped entries from the first table get the highlight colour. Without a mapping
            // every entry, including first-table rows, takes the plain colours below.
            if (UseTranslation && (int)PositionRowNumbers[position] >= 0)
            {
                switch (theme)
                {
                    case Android.Resource.Style.ThemeHolo:
                        view.SetBackgroundColor(Color.DarkGray);
                        break;

                    case Android.Resource.Style.ThemeHoloLight:
                        view.SetBackgroundColor(Color.DarkGray);
                        break;

                    case Resource.Style.Theme_pink:
                        view.SetBackgroundColor(Color.Argb(255, 244, 7, 205));
                        break;
                    default:
                        view.SetBackgroundColor(Color.DarkGray);
                        break;
                }
            }
            else
            {
                switch (theme)
                {
                    case Android.Resource.Style.ThemeHolo:
                        view.SetBackgroundColor(Color.Black);
                        break;

                    case Android.Resource.Style.ThemeHoloLight:
                        view.SetBackgroundColor(Color.LightGray);
                        break;

                    case Resource.Style.Theme_pink:
                        view.SetBackgroundColor(Color.DarkGray);
                        break;
                    default:
                        view.SetBackgroundColor(Color.Black);
                        break;
                }
            }
            return view;
        }
    }
}
