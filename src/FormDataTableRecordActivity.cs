/*
 * Builds an edit form for one row of a table taken from the application's PDABase data sets, with
 * one line per column. OnCreate resolves the data set and table from the intent extras. For each
 * column it adds a horizontal line with a fixed-width button captioned with the column name and an
 * EditText filling the rest. The EditText is prefilled from the row given by "RowIndex" when that
 * index is zero or more. Buttons and edit fields are kept in lists in column order, and both OK
 * and Cancel close the activity by calling Finish.
 */
using System;
using System.Collections.Generic;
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
    [Activity(Label = "Datensatz", Icon = "@drawable/icon")]
    public class FormDataTableRecordActivity : Activity
    {
        DataSet dataSet;
        DataTable dataTable;
        PDABase pdabase;
        String TableName;
        /// <summary>
        /// -1 when the extra is absent, which leaves every field empty.
        /// </summary>
        int RowIndex;
        /// <summary>
        /// Entry i of both lists belongs to column i.
        /// </summary>
        List<Button> ButtonList;
        List<EditText> EditTextList;
        int ColAnz;
        Button buttonOK, buttonCancel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            pdabase = ((MainApp)Application).m_PDABase;
            String DataSetName = Intent.GetStringExtra("DataSet");
            TableName = Intent.GetStringExtra("TableName");
            RowIndex = Intent.GetIntExtra("RowIndex", -1);

            // An unknown data set name returns before SetContentView, so no form is built.
            if (DataSetName == "PDAData") { dataSet = pdabase.m_dsPDAData; }
            else if (DataSetName == "PDAExport") { dataSet = pdabase.m_dsPDAExport; }
            else if (DataSetName == "LRU") { dataSet = pdabase.m_dsLRU; }
            else if (DataSetName == "Translations") { dataSet = pdabase.m_dsTranslations; }
            else return;

            dataTable = dataSet.Tables[TableName];
            if (dataTable == null) return;

            ((MainApp)Application).SetOutfit(this);

            SetContentView(Resource.Layout.datatablerow_layout);
            Title = TableName + "-Datensatz bearbeiten";
            LinearLayout fieldLayout = FindViewById<LinearLayout>(Resource.Id.fieldLayout);

            ColAnz = dataTable.Columns.Count;
            ButtonList = new List<Button>(ColAnz);
            EditTextList = new List<EditText>(ColAnz);
            for (int Col = 0; Col < ColAnz; Col++)
            {
                LinearLayout entryLayout = new LinearLayout(this);

                // Full width with weight 1, so the column lines share the layout's height.
                entryLayout.LayoutParameters = new LinearLayout.LayoutParams(
                   LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 1.0f);
                entryLayout.Orientation = Orientation.Horizontal;

                Button button = new Button(this);
                button.Text = dataTable.Columns[Col].ColumnName;
                // Fixed 136 dp caption width, converted to pixels for the current screen density.
                button.LayoutParameters = new LinearLayout.LayoutParams(convertDpToPixel(136), LinearLayout.LayoutParams.MatchParent);
                entryLayout.AddView(button);
                ButtonList.Add(button);

                EditText edittext = new EditText(this); 
                if (RowIndex >= 0)
                {
                    // ItemArray is in column order, so Col matches the caption above; DBNull
                    // values turn into empty text.
                    edittext.Text = dataTable.Rows[RowIndex].ItemArray[Col].ToString();
                }
                edittext.LayoutParameters = new LinearLayout.LayoutParams(
                    LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                entryLayout.AddView(edittext);
                EditTextList.Add(edittext);

                fieldLayout.AddView(entryLayout);
            }
            buttonOK = FindViewById<Button>(Resource.Id.buttonOK);

            buttonOK.Click += delegate {
                Finish();
            };

            buttonCancel = FindViewById<Button>(Resource.Id.buttonCancel);

            buttonCancel.Click += delegate {
                Finish();
            };

        }
        /// <summary>
        /// Multiplies before dividing by the 160 dpi baseline so integer division loses as little
        /// as possible: 136 dp at 240 dpi gives 136 * 240 / 160 = 204 px.
        /// </summary>
        public static int convertDpToPixel(int dp)
        {
            return (dp * (int)Android.App.Application.Context.Resources.DisplayMetrics.DensityDpi / 160);
        }
    }
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------
    // ------------------------------------------------------------------------------------------------
}
