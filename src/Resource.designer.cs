#pragma warning disable 1591

namespace MisaRen {
	
	
	/// <summary>
	///  Helper class that will throw compile time errors when accessing resources that does not longer exists. 
	///  Generated code, do not edit!
	///</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::ZXing.Mobile.Resource.Id.contentFrame = global::MisaRen.Resource.Id.contentFrame;
			global::ZXing.Mobile.Resource.Layout.zxingscanneractivitylayout = global::MisaRen.Resource.Layout.zxingscanneractivitylayout;
			global::ZXing.Mobile.Resource.Layout.zxingscannerfragmentlayout = global::MisaRen.Resource.Layout.zxingscannerfragmentlayout;
		}
		
		public class Attribute {
			
			static Attribute() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int Actionbar = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int btn_default_disabled_focused_holo_dark = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int btn_default_disabled_holo_dark = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int btn_default_focused_holo_dark = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int btn_default_holo_dark = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int btn_default_normal_holo_dark = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int btn_default_pressed_holo_dark = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int Icon = 2130837511;
			
			static Drawable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f070016
			public const int buttonAA = 2131099670;
			
			// aapt resource value: 0x7f070014
			public const int buttonAP = 2131099668;
			
			// aapt resource value: 0x7f070012
			public const int buttonAU = 2131099666;
			
			// aapt resource value: 0x7f070038
			public const int ButtonAuftragsBeginn = 2131099704;
			
			// aapt resource value: 0x7f070039
			public const int ButtonAuftragsEnde = 2131099705;
			
			// aapt resource value: 0x7f07002d
			public const int buttonBarcode = 2131099693;
			
			// aapt resource value: 0x7f07000c
			public const int buttonCancel = 2131099660;
			
			// aapt resource value: 0x7f070031
			public const int buttonDateiverwaltung = 2131099697;
			
			// aapt resource value: 0x7f07001a
			public const int buttonDatum = 2131099674;
			
			// aapt resource value: 0x7f070034
			public const int buttonEinstellungenBearbeiten = 2131099700;
			
			// aapt resource value: 0x7f070033
			public const int buttonErfassungsdatenUebertragen = 2131099699;
			
			// aapt resource value: 0x7f07003b
			public const int ButtonGeht = 2131099707;
			
			// aapt resource value: 0x7f07003a
			public const int ButtonKommt = 2131099706;
			
			// aapt resource value: 0x7f07000e
			public const int buttonMA = 2131099662;
			
			// aapt resource value: 0x7f070024
			public const int buttonMinuten = 2131099684;
			
			// aapt resource value: 0x7f07000b
			public const int buttonOK = 2131099659;
			
			// aapt resource value: 0x7f07003e
			public const int ButtonPauseBeginn = 2131099710;
			
			// aapt resource value: 0x7f07003f
			public const int ButtonPauseEnde = 2131099711;
			
			// aapt resource value: 0x7f070020
			public const int buttonPauseStunden = 2131099680;
			
			// aapt resource value: 0x7f070043
			public const int ButtonServiceUndSetup = 2131099715;
			
			// aapt resource value: 0x7f07002c
			public const int buttonspeichern = 2131099692;
			
			// aapt resource value: 0x7f070032
			public const int buttonStammdatenUebertragen = 2131099698;
			
			// aapt resource value: 0x7f070042
			public const int ButtonStempelListeAnzeigen = 2131099714;
			
			// aapt resource value: 0x7f070022
			public const int buttonStunden = 2131099682;
			
			// aapt resource value: 0x7f070040
			public const int ButtonStundenErfassung = 2131099712;
			
			// aapt resource value: 0x7f070018
			public const int buttonText = 2131099672;
			
			// aapt resource value: 0x7f07001c
			public const int buttonUhrzeitBeginn = 2131099676;
			
			// aapt resource value: 0x7f07001e
			public const int buttonUhrzeitEnde = 2131099678;
			
			// aapt resource value: 0x7f07003c
			public const int ButtonUnterbrechungBeginn = 2131099708;
			
			// aapt resource value: 0x7f07003d
			public const int ButtonUnterbrechungEnde = 2131099709;
			
			// aapt resource value: 0x7f070026
			public const int buttonVorauswahlDlgArbeitsDatum = 2131099686;
			
			// aapt resource value: 0x7f07002a
			public const int buttonVorauswahlDlgStundenErfassung = 2131099690;
			
			// aapt resource value: 0x7f070028
			public const int buttonVorauswahlDlgSummeStunden = 2131099688;
			
			// aapt resource value: 0x7f07002b
			public const int buttonVorauswahlDlgTagesuebersicht = 2131099691;
			
			// aapt resource value: 0x7f070010
			public const int buttonvorgang = 2131099664;
			
			// aapt resource value: 0x7f070041
			public const int ButtonWiederaufnahmeVorgang = 2131099713;
			
			// aapt resource value: 0x7f07000a
			public const int gridView = 2131099658;
			
			// aapt resource value: 0x7f07000d
			public const int fieldLayout = 2131099661;
			
			// aapt resource value: 0x7f070001
			public const int buttonScanCustomView = 2131099649;
			
			// aapt resource value: 0x7f070000
			public const int buttonScanDefaultView = 2131099648;
			
			// aapt resource value: 0x7f070007
			public const int buttonTorch = 2131099655;
			
			// aapt resource value: 0x7f070044
			public const int contentFrame = 2131099716;
			
			// aapt resource value: 0x7f070027
			public const int datepickerVorauswahlDlgArbeitsDatum = 2131099687;
			
			// aapt resource value: 0x7f070017
			public const int editTextAA = 2131099671;
			
			// aapt resource value: 0x7f070015
			public const int editTextAP = 2131099669;
			
			// aapt resource value: 0x7f070013
			public const int editTextAU = 2131099667;
			
			// aapt resource value: 0x7f07001b
			public const int editTextDatum = 2131099675;
			
			// aapt resource value: 0x7f07000f
			public const int editTextMA = 2131099663;
			
			// aapt resource value: 0x7f070025
			public const int editTextMinuten = 2131099685;
			
			// aapt resource value: 0x7f070021
			public const int editTextPauseStunden = 2131099681;
			
			// aapt resource value: 0x7f070023
			public const int editTextStunden = 2131099683;
			
			// aapt resource value: 0x7f070035
			public const int editTextTagesuebersichtStundenSumme = 2131099701;
			
			// aapt resource value: 0x7f070019
			public const int editTextText = 2131099673;
			
			// aapt resource value: 0x7f07001d
			public const int editTextUhrzeitBeginn = 2131099677;
			
			// aapt resource value: 0x7f07001f
			public const int editTextUhrzeitEnde = 2131099679;
			
			// aapt resource value: 0x7f070029
			public const int editTextVorauswahlDlgSummeStunden = 2131099689;
			
			// aapt resource value: 0x7f070011
			public const int editTextVorgang = 2131099665;
			
			// aapt resource value: 0x7f070009
			public const int horScrollView = 2131099657;
			
			// aapt resource value: 0x7f070002
			public const int linearLayout1 = 2131099650;
			
			// aapt resource value: 0x7f070005
			public const int linearLayout2 = 2131099653;
			
			// aapt resource value: 0x7f07002f
			public const int textPDADir = 2131099695;
			
			// aapt resource value: 0x7f07002e
			public const int textDeviceID = 2131099694;
			
			// aapt resource value: 0x7f070030
			public const int textSYNCDIR = 2131099696;
			
			// aapt resource value: 0x7f070004
			public const int textView2 = 2131099652;
			
			// aapt resource value: 0x7f070006
			public const int textResult = 2131099654;
			
			// aapt resource value: 0x7f070003
			public const int textMessage = 2131099651;
			
			// aapt resource value: 0x7f070008
			public const int textNeuerDatensatz = 2131099656;
			
			// aapt resource value: 0x7f070036
			public const int Text = 2131099702;
			
			// aapt resource value: 0x7f070037
			public const int Text1 = 2131099703;
			
			static Id() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public const int BarcodeScan = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int barcodescan_layout = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int datagrid_layout = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int datatablerow_layout = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int mapaactivity = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int service_layout = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int FormTagesuebersichtStunden = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int FormTagesuebersichtStundenRowLayout = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int Main = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int zxingscanneractivitylayout = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int zxingscannerfragmentlayout = 2130903050;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f050005
			public const int AuftragsBeginn = 2130968581;
			
			// aapt resource value: 0x7f050006
			public const int AuftragsEnde = 2130968582;
			
			// aapt resource value: 0x7f050011
			public const int Dateiverwaltung = 2130968593;
			
			// aapt resource value: 0x7f050014
			public const int EinstellungenBearbeiten = 2130968596;
			
			// aapt resource value: 0x7f050013
			public const int ErfassungsdatenUebertragen = 2130968595;
			
			// aapt resource value: 0x7f050008
			public const int Geht = 2130968584;
			
			// aapt resource value: 0x7f050007
			public const int Kommt = 2130968583;
			
			// aapt resource value: 0x7f05000b
			public const int PauseBeginn = 2130968587;
			
			// aapt resource value: 0x7f05000c
			public const int PauseEnde = 2130968588;
			
			// aapt resource value: 0x7f050010
			public const int ServiceUndSetup = 2130968592;
			
			// aapt resource value: 0x7f050012
			public const int StammdatenUebertragen = 2130968594;
			
			// aapt resource value: 0x7f05000f
			public const int StempelListeAnzeigen = 2130968591;
			
			// aapt resource value: 0x7f05000d
			public const int StundenErfassung = 2130968589;
			
			// aapt resource value: 0x7f050009
			public const int UnterbrechungBeginn = 2130968585;
			
			// aapt resource value: 0x7f05000a
			public const int UnterbrechungEnde = 2130968586;
			
			// aapt resource value: 0x7f05000e
			public const int WiederaufnahmeVorgang = 2130968590;
			
			// aapt resource value: 0x7f050000
			public const int app_name = 2130968576;
			
			// aapt resource value: 0x7f050004
			public const int cancel = 2130968580;
			
			// aapt resource value: 0x7f050002
			public const int no = 2130968578;
			
			// aapt resource value: 0x7f050003
			public const int ok = 2130968579;
			
			// aapt resource value: 0x7f050001
			public const int yes = 2130968577;
			
			// aapt resource value: 0x7f050015
			public const int okay = 2130968597;
			
			// aapt resource value: 0x7f050016
			public const int abbrechen = 2130968598;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f060000
			public const int ButtonHoloValmetra = 2131034112;
			
			// aapt resource value: 0x7f060002
			public const int HoloValmetra = 2131034114;
			
			// aapt resource value: 0x7f060001
			public const int ImageButtonHoloValmetra = 2131034113;
			
			// aapt resource value: 0x7f060003
			public const int Theme_pink = 2131034115;
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
