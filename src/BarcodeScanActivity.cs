/*
 * Opens the ZXing camera scanner with a custom overlay as soon as the activity is created, and
 * keeps scanning until a result is accepted. OnCreate reads the field name and prefix extras,
 * creates the scanner and starts DoScan. DoScan loops over Scan and hands each result to
 * HandleScanResult. A code without the expected prefix shows a toast and starts another scan; any
 * other result, with the prefix removed, goes back to the caller as the "Barcode" extra and the
 * activity finishes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;

using ZXing.Mobile;

namespace MisaRen
{
    [Activity(Label = "Barcode scannen", MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]

    public class BarcodeScanActivity : Activity
    {

        /// <summary>
        /// Created in OnCreate and shared by DoScan, the torch button handler and the scan loop.
        /// </summary>
        private MobileBarcodeScanner scanner;
        private string FeldName;
        /// <summary>
        /// Prefix a scanned code must start with; an empty value lets every code through unchanged.
        /// </summary>
        private string Leadin;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FeldName = Intent.GetStringExtra("FeldName");
            Leadin = Intent.GetStringExtra("Leadin");

            MobileBarcodeScanner.Initialize(Application);

            scanner = new ZXing.Mobile.MobileBarcodeScanner();

            DoScan();
        }

        /// <summary>
        /// async void, so OnCreate returns at once while the loop keeps awaiting scans.
        /// </summary>
        async void DoScan()
        {
            scanner.UseCustomOverlay = true;

            View customView = LayoutInflater.FromContext(this).Inflate(Resource.Layout.barcodescan_layout, null);
            Button buttonTorch = customView.FindViewById<Button>(Resource.Id.buttonTorch);
            buttonTorch.Click += (object sender, EventArgs e) =>
            {
                scanner.ToggleTorch();
            };

            TextView textMessage = customView.FindViewById<TextView>(Resource.Id.textMessage);
            TextView textResult = customView.FindViewById<TextView>(Resource.Id.textResult);
            // Only a non-empty field name replaces the message; otherwise the layout's own text
            // stays.
            if (FeldName != "")
            {
                textMessage.Text = "Halten Sie einen " + FeldName + "-Barcode in den Sucher der Kamera, um ihn zu scannen. Der Barcode wird dann automatisch gescannt.";
            }

            scanner.CustomOverlay = customView;

            // start scanning
            var options = new MobileBarcodeScanningOptions();


            // The result will be null if the user pressed the
            // hardware back button to cancel the scan
            Boolean fertig;
            // Each pass awaits one scan; HandleScanResult returning false starts the next one.
            do
            { 
                ZXing.Result result = await scanner.Scan(options);
                fertig = HandleScanResult(result);
                // If the result was not accepted, rescan.
            } while (fertig == false);
        }

        private Boolean HandleScanResult(ZXing.Result result)
        {
            string Barcode;

            // A null result (back button) and an empty text both become "", which skips the prefix
            // check and is returned as an empty barcode, ending the loop.
            if (result != null && !string.IsNullOrEmpty(result.Text))
                Barcode = result.Text;
            else
                Barcode = "";

            if (Barcode.Length > 0 && Leadin.Length > 0)
            {
                if (Barcode.StartsWith(Leadin))
                {
                    // Example: Leadin "AB" and scan "AB123" give the returned value "123".
                    Barcode = Barcode.Remove(0, Leadin.Length);
                }
                else 
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Kein "+FeldName+"-Barcode (" +Barcode+ ")", ToastLength.Long).Show();
                    });
                    // False makes DoScan scan again instead of finishing.
                    return false;
                }
            }
            // Return result to calling Activity.
            Intent returnIntent = new Intent();
            returnIntent.PutExtra("Barcode", Barcode);
            // The result is set before Finish so the caller receives it together with Result.Ok.
            SetResult(Result.Ok, returnIntent);
            Finish();
            return true;
        }
    }
}
