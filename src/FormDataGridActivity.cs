/*
 * Shows one table from a data set held by the application's PDABase as an editable grid whose
 * first row holds the column names. OnCreate picks the data set from the "DataSet" extra and the
 * table from "TableName", then wires a text view that appends an empty row and redraws the grid.
 * OnResume builds a DataTableGridAdapter, which lays the header and the rows out as one row-major
 * sequence of cells. It also sets the grid's column count to the table's, so each grid row shows
 * one table row.
 */
using System;
using System.Linq;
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
    [Activity(Label = "Datei Beispiel", Icon = "@drawable/icon")]
    public class FormDataGridActivity : Activity, View.IOnTouchListener
    {
        DataSet dataSet;
        DataTable dataTable;
        GridView gridView;
        PDABase pdabase;
        String TableName;
        HorizontalScrollView horzScrollView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            horzScrollView = FindViewById<HorizontalScrollView>(Resource.Id.horScrollView);
            pdabase = ((MainApp)Application).m_PDABase;
            String DataSetName = Intent.GetStringExtra("DataSet");
            TableName = Intent.GetStringExtra("TableName");
            
            // An unknown data set name returns before SetContentView, so no layout is shown and
            // gridView stays null.
            if (DataSetName == "PDAData") { dataSet = pdabase.m_dsPDAData; }
            else if (DataSetName == "PDAExport") { dataSet = pdabase.m_dsPDAExport; }
            else if (DataSetName == "LRU") { dataSet = pdabase.m_dsLRU; }
            else if (DataSetName == "Translations") { dataSet = pdabase.m_dsTranslations; }
            else return;

            // A missing table name yields null here, which the next line turns into an early
            // return.
            dataTable = dataSet.Tables[TableName];
            if (dataTable==null) return;

            SetContentView(Resource.Layout.datagrid_layout);
            gridView = FindViewById<GridView>(Resource.Id.gridView);

            TextView textNeuerDatensatz = FindViewById<TextView>(Resource.Id.textNeuerDatensatz);
            Title = "Datei " + TableName;

            textNeuerDatensatz.Click += delegate {
                DataRow dr;
                // The new row takes the table's schema; unset values show as empty cells because
                // the adapter maps DBNull to "".
                dr = dataTable.NewRow();
                dataTable.Rows.Add(dr);
                // The adapter reads the table directly, so the redraw picks up the extra row and
                // Count grows by one column count.
                gridView.InvalidateViews();
            };
        }
        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // An early return in OnCreate leaves gridView null; the screen then stays empty.
            if (gridView == null) return;
            DataTableGridAdapter adapter = new DataTableGridAdapter(this, dataTable);
            // The column count must match the adapter's modulo or the cells shift.
            gridView.SetNumColumns(dataTable.Columns.Count);
            gridView.Adapter = adapter;
        }


    }
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------

    public class DataTableGridAdapter : BaseAdapter<string>
    {
        Activity context;
        /// <summary>
        /// Reference to the table itself, so rows added by the activity show up without a new
        /// adapter.
        /// </summary>
        DataTable itemTable;
        public DataTableGridAdapter(Activity context, DataTable itemTable)
        {
            this.context = context;
            this.itemTable = itemTable;
        }

        /// <summary>
        /// Example with 3 columns: position 7 gives column 7 % 3 = 1 and grid row 7 / 3 = 2.
        /// </summary>
        private int GetCol(int pos)
        {
            return pos % itemTable.Columns.Count;
        }

        private int GetRow(int pos)
        {
            return (pos / itemTable.Columns.Count);
        }

        /// <summary>
        /// Grid row 0 is the header; grid row n shows table row n - 1, so position 7 with 3 columns
        /// reads Rows[1][1].
        /// </summary>
        private String PositionToString(int pos)
        {
            int Row = GetRow(pos);
            int Col = GetCol(pos);
            if (Row == 0)
            {
                return itemTable.Columns[Col].ColumnName;
            }
            else
            {
                // DBNull cells are shown as empty text.
                if (itemTable.Rows[Row - 1][Col] != DBNull.Value)
                {
                    return itemTable.Rows[Row - 1][Col].ToString();
                }
                else
                {
                    return "";
                }
            }
        }

        public override string this[int position]
        {
            get
            {
                // return item at position
                return PositionToString(position);
            }
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override int Count
        {
            get
            {
                // One extra grid row for the header: 4 rows and 3 columns give (4 + 1) * 3 = 15
                // cells.
                return (itemTable.Rows.Count + 1) * itemTable.Columns.Count;
            }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int Row = GetRow(position);
            String text = PositionToString(position);



            // A recycled EditText is reused; otherwise a new one is created for the cell.
            EditText view = (convertView as EditText ?? new EditText(context));
            if (Row == 0)
            {
                // Header cells get a blue background with black text.
                view.SetBackgroundColor(new Color(13, 18, 245));
                view.SetTextColor(new Color(0, 0, 0));
            }
            view.SetText(text, TextView.BufferType.Normal);

            return view;
        }
    }

}
