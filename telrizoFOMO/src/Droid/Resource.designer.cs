#pragma warning disable 1591

namespace telrizo.FOMO.Droid {
	
	
	/// <summary>
	///  Gets the resource identifier.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		public class Color {
			
			// aapt resource value: 0x7f0c0000
			public const int accent = 2131492864;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int stat_notify_chat = 2130837504;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f0a0000
			public const int Summary = 2131361792;
			
			// aapt resource value: 0x7f0a0001
			public const int Notify = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public const int Hints = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public const int News = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public const int Settings = 2131361796;
			
			// aapt resource value: 0x7f0a0005
			public const int Signals = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public const int Chart = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public const int Calendar = 2131361799;
			
			// aapt resource value: 0x7f0a0008
			public const int Links = 2131361800;
			
			// aapt resource value: 0x7f0a0009
			public const int TitleBar = 2131361801;
			
			// aapt resource value: 0x7f0a000a
			public const int bottomNavigation = 2131361802;
			
			// aapt resource value: 0x7f0a000b
			public const int fragment_container = 2131361803;
			
			// aapt resource value: 0x7f0a000c
			public const int DebugTXT = 2131361804;
			
			// aapt resource value: 0x7f0a000d
			public const int butt_anal = 2131361805;
			
			// aapt resource value: 0x7f0a000e
			public const int butt_hints = 2131361806;
			
			// aapt resource value: 0x7f0a000f
			public const int butt_vids = 2131361807;
			
			// aapt resource value: 0x7f0a0010
			public const int butt_share = 2131361808;
			
			// aapt resource value: 0x7f0a0011
			public const int currencySelectionList = 2131361809;
			
			// aapt resource value: 0x7f0a0012
			public const int dataPopup_Container = 2131361810;
			
			// aapt resource value: 0x7f0a0013
			public const int fra_cont = 2131361811;
			
			// aapt resource value: 0x7f0a0014
			public const int grad_h1 = 2131361812;
			
			// aapt resource value: 0x7f0a0015
			public const int grad_h2 = 2131361813;
			
			// aapt resource value: 0x7f0a0016
			public const int img_1 = 2131361814;
			
			// aapt resource value: 0x7f0a0017
			public const int listFetchTxt = 2131361815;
			
			// aapt resource value: 0x7f0a0018
			public const int percentLoading = 2131361816;
			
			// aapt resource value: 0x7f0a0019
			public const int relpare = 2131361817;
			
			// aapt resource value: 0x7f0a001a
			public const int rv = 2131361818;
			
			// aapt resource value: 0x7f0a001b
			public const int swipeRefreshLayout = 2131361819;
			
			// aapt resource value: 0x7f0a001c
			public const int switch_mute = 2131361820;
			
			// aapt resource value: 0x7f0a001d
			public const int txt_2 = 2131361821;
			
			// aapt resource value: 0x7f0a001e
			public const int txt_d1point = 2131361822;
			
			// aapt resource value: 0x7f0a001f
			public const int txt_d1pri = 2131361823;
			
			// aapt resource value: 0x7f0a0020
			public const int txt_h1point = 2131361824;
			
			// aapt resource value: 0x7f0a0021
			public const int txt_h1pri = 2131361825;
			
			// aapt resource value: 0x7f0a0022
			public const int txt_head = 2131361826;
			
			// aapt resource value: 0x7f0a0023
			public const int txt_m5point = 2131361827;
			
			// aapt resource value: 0x7f0a0024
			public const int txt_m5pri = 2131361828;
			
			// aapt resource value: 0x7f0a0025
			public const int webView = 2131361829;
			
			// aapt resource value: 0x7f0a0026
			public const int txt_username = 2131361830;
			
			// aapt resource value: 0x7f0a0027
			public const int txt_password = 2131361831;
			
			// aapt resource value: 0x7f0a0028
			public const int txt_error = 2131361832;
			
			// aapt resource value: 0x7f0a0029
			public const int txt_version = 2131361833;
			
			// aapt resource value: 0x7f0a002a
			public const int butt_login = 2131361834;
			
			// aapt resource value: 0x7f0a002b
			public const int butt_google = 2131361835;
			
			// aapt resource value: 0x7f0a002c
			public const int txt_title = 2131361836;
			
			// aapt resource value: 0x7f0a002d
			public const int butt_filter = 2131361837;
			
			// aapt resource value: 0x7f0a002e
			public const int butt_back = 2131361838;
			
			// aapt resource value: 0x7f0a002f
			public const int butt_done = 2131361839;
			
			// aapt resource value: 0x7f0a0030
			public const int butt_apply = 2131361840;
			
			// aapt resource value: 0x7f0a0031
			public const int butt_check = 2131361841;
			
			// aapt resource value: 0x7f0a0032
			public const int txt_wallet = 2131361842;
			
			// aapt resource value: 0x7f0a0033
			public const int txt_amount = 2131361843;
			
			// aapt resource value: 0x7f0a0034
			public const int txt_refcode = 2131361844;
			
			// aapt resource value: 0x7f0a0035
			public const int img_qr = 2131361845;
			
			// aapt resource value: 0x7f0a0036
			public const int txt_search = 2131361846;
			
			// aapt resource value: 0x7f0a0037
			public const int chk_all = 2131361847;
			
			// aapt resource value: 0x7f0a0038
			public const int chk_item = 2131361848;
			
			// aapt resource value: 0x7f0a0039
			public const int switch_debug = 2131361849;
			
			// aapt resource value: 0x7f0a003a
			public const int txt_port = 2131361850;
			
			// aapt resource value: 0x7f0a003b
			public const int txt_debugcode = 2131361851;
			
			// aapt resource value: 0x7f0a003c
			public const int butt_logout = 2131361852;
			
			// aapt resource value: 0x7f0a003d
			public const int butt_signals = 2131361853;
			
			// aapt resource value: 0x7f0a003e
			public const int butt_exchs = 2131361854;
			
			// aapt resource value: 0x7f0a003f
			public const int butt_bases = 2131361855;
			
			// aapt resource value: 0x7f0a0040
			public const int butt_frames = 2131361856;
			
			// aapt resource value: 0x7f0a0041
			public const int butt_markets = 2131361857;
			
			// aapt resource value: 0x7f0a0042
			public const int butt_preset = 2131361858;
			
			// aapt resource value: 0x7f0a0043
			public const int butt_option = 2131361859;
			
			// aapt resource value: 0x7f0a0044
			public const int chk_newsonly = 2131361860;
			
			// aapt resource value: 0x7f0a0045
			public const int txt_value = 2131361861;
			
			// aapt resource value: 0x7f0a0046
			public const int hdr_abc = 2131361862;
			
			// aapt resource value: 0x7f0a0047
			public const int hdr_at = 2131361863;
			
			// aapt resource value: 0x7f0a0048
			public const int hdr_base = 2131361864;
			
			// aapt resource value: 0x7f0a0049
			public const int hdr_exch = 2131361865;
			
			// aapt resource value: 0x7f0a004a
			public const int hdr_m5pt = 2131361866;
			
			// aapt resource value: 0x7f0a004b
			public const int hdr_m5pr = 2131361867;
			
			// aapt resource value: 0x7f0a004c
			public const int hdr_h1pt = 2131361868;
			
			// aapt resource value: 0x7f0a004d
			public const int hdr_h1pr = 2131361869;
			
			// aapt resource value: 0x7f0a004e
			public const int hdr_d1pt = 2131361870;
			
			// aapt resource value: 0x7f0a004f
			public const int hdr_d1pr = 2131361871;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f0d0000
			public const int MaterialAlertDialogStyle = 2131558400;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f040000
			public const int abc_action_bar_title_item = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_action_bar_up_container = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int abc_action_menu_item_layout = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int abc_action_menu_layout = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int abc_action_mode_bar = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int abc_action_mode_close_item_material = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int abc_activity_chooser_view = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int abc_activity_chooser_view_list_item = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int abc_alert_dialog_button_bar_material = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int abc_alert_dialog_material = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int abc_alert_dialog_title_material = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int abc_dialog_title_material = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int abc_expanded_menu_layout = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int abc_list_menu_item_checkbox = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int abc_list_menu_item_icon = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int abc_list_menu_item_layout = 2130968591;
			
			// aapt resource value: 0x7f040010
			public const int abc_list_menu_item_radio = 2130968592;
			
			// aapt resource value: 0x7f040011
			public const int abc_popup_menu_header_item_layout = 2130968593;
			
			// aapt resource value: 0x7f040012
			public const int abc_popup_menu_item_layout = 2130968594;
			
			// aapt resource value: 0x7f040013
			public const int abc_screen_content_include = 2130968595;
			
			// aapt resource value: 0x7f040014
			public const int abc_screen_simple = 2130968596;
			
			// aapt resource value: 0x7f040015
			public const int abc_screen_simple_overlay_action_mode = 2130968597;
			
			// aapt resource value: 0x7f040016
			public const int abc_screen_toolbar = 2130968598;
			
			// aapt resource value: 0x7f040017
			public const int abc_search_dropdown_item_icons_2line = 2130968599;
			
			// aapt resource value: 0x7f040018
			public const int abc_search_view = 2130968600;
			
			// aapt resource value: 0x7f040019
			public const int abc_select_dialog_material = 2130968601;
			
			// aapt resource value: 0x7f04001a
			public const int activity_webview = 2130968602;
			
			// aapt resource value: 0x7f04001b
			public const int design_bottom_navigation_item = 2130968603;
			
			// aapt resource value: 0x7f04001c
			public const int design_bottom_sheet_dialog = 2130968604;
			
			// aapt resource value: 0x7f04001d
			public const int design_layout_snackbar = 2130968605;
			
			// aapt resource value: 0x7f04001e
			public const int design_layout_snackbar_include = 2130968606;
			
			// aapt resource value: 0x7f04001f
			public const int design_layout_tab_icon = 2130968607;
			
			// aapt resource value: 0x7f040020
			public const int design_layout_tab_text = 2130968608;
			
			// aapt resource value: 0x7f040021
			public const int design_menu_item_action_area = 2130968609;
			
			// aapt resource value: 0x7f040022
			public const int design_navigation_item = 2130968610;
			
			// aapt resource value: 0x7f040023
			public const int design_navigation_item_header = 2130968611;
			
			// aapt resource value: 0x7f040024
			public const int design_navigation_item_separator = 2130968612;
			
			// aapt resource value: 0x7f040025
			public const int design_navigation_item_subheader = 2130968613;
			
			// aapt resource value: 0x7f040026
			public const int design_navigation_menu = 2130968614;
			
			// aapt resource value: 0x7f040027
			public const int design_navigation_menu_item = 2130968615;
			
			// aapt resource value: 0x7f040028
			public const int design_text_input_password_icon = 2130968616;
			
			// aapt resource value: 0x7f040029
			public const int item_list_card_with_thumb = 2130968617;
			
			// aapt resource value: 0x7f04002a
			public const int item_list_coin_report = 2130968618;
			
			// aapt resource value: 0x7f04002b
			public const int item_list_exchange_link = 2130968619;
			
			// aapt resource value: 0x7f04002c
			public const int item_list_news = 2130968620;
			
			// aapt resource value: 0x7f04002d
			public const int item_list_news_category = 2130968621;
			
			// aapt resource value: 0x7f04002e
			public const int item_list_news_overview = 2130968622;
			
			// aapt resource value: 0x7f04002f
			public const int item_list_notify = 2130968623;
			
			// aapt resource value: 0x7f040030
			public const int item_list_signals = 2130968624;
			
			// aapt resource value: 0x7f040031
			public const int item_list_title = 2130968625;
			
			// aapt resource value: 0x7f040032
			public const int item_list_title_only = 2130968626;
			
			// aapt resource value: 0x7f040033
			public const int item_spinner_checked = 2130968627;
			
			// aapt resource value: 0x7f040034
			public const int item_spinner_checked_single = 2130968628;
			
			// aapt resource value: 0x7f040035
			public const int notification_action = 2130968629;
			
			// aapt resource value: 0x7f040036
			public const int notification_action_tombstone = 2130968630;
			
			// aapt resource value: 0x7f040037
			public const int notification_media_action = 2130968631;
			
			// aapt resource value: 0x7f040038
			public const int notification_media_cancel_action = 2130968632;
			
			// aapt resource value: 0x7f040039
			public const int notification_template_big_media = 2130968633;
			
			// aapt resource value: 0x7f04003a
			public const int notification_template_big_media_custom = 2130968634;
			
			// aapt resource value: 0x7f04003b
			public const int notification_template_big_media_narrow = 2130968635;
			
			// aapt resource value: 0x7f04003c
			public const int notification_template_big_media_narrow_custom = 2130968636;
			
			// aapt resource value: 0x7f04003d
			public const int notification_template_custom_big = 2130968637;
			
			// aapt resource value: 0x7f04003e
			public const int notification_template_icon_group = 2130968638;
			
			// aapt resource value: 0x7f04003f
			public const int notification_template_lines_media = 2130968639;
			
			// aapt resource value: 0x7f040040
			public const int notification_template_media = 2130968640;
			
			// aapt resource value: 0x7f040041
			public const int notification_template_media_custom = 2130968641;
			
			// aapt resource value: 0x7f040042
			public const int notification_template_part_chronometer = 2130968642;
			
			// aapt resource value: 0x7f040043
			public const int notification_template_part_time = 2130968643;
			
			// aapt resource value: 0x7f040044
			public const int select_dialog_item_material = 2130968644;
			
			// aapt resource value: 0x7f040045
			public const int select_dialog_multichoice_material = 2130968645;
			
			// aapt resource value: 0x7f040046
			public const int select_dialog_singlechoice_material = 2130968646;
			
			// aapt resource value: 0x7f040047
			public const int SplashScreen = 2130968647;
			
			// aapt resource value: 0x7f040048
			public const int support_simple_spinner_dropdown_item = 2130968648;
			
			// aapt resource value: 0x7f040049
			public const int tooltip = 2130968649;

			// aapt resource value: 0x7f04004a
			public const int xmlCoinReportHomeView = 2130968650;

			// aapt resource value: 0x7f04004b
			public const int xmlConfig_Signals_View = 2130968651;

			// aapt resource value: 0x7f04004c
			public const int xmlConfig_SingleCoin_Chart_View = 2130968652;

			// aapt resource value: 0x7f04004d
			public const int xmlConfig_Summary_View = 2130968653;

			// aapt resource value: 0x7f04004e
			public const int xmlDebugView = 2130968654;

			// aapt resource value: 0x7f04004f
			public const int xmlEditor_ChoiceSingleView = 2130968655;

			// aapt resource value: 0x7f040050
			public const int xmlEditor_ChoicesView = 2130968656;

			// aapt resource value: 0x7f040051
			public const int xmlEditor_StringView = 2130968657;

			// aapt resource value: 0x7f040052
			public const int xmlEditorPicker_RefinerListView = 2130968658;

			// aapt resource value: 0x7f040053
			public const int xmlHomeView = 2130968659;

			// aapt resource value: 0x7f040054
			public const int xmlLoginView = 2130968660;

			// aapt resource value: 0x7f040055
			public const int xmlNewsArticleView = 2130968661;

			// aapt resource value: 0x7f040056
			public const int xmlNewsCategoryView = 2130968662;

			// aapt resource value: 0x7f040057
			public const int xmlPaymentGateView = 2130968663;

			// aapt resource value: 0x7f040058
			public const int xmlSubViewCoinReport = 2130968664;

			// aapt resource value: 0x7f040059
			public const int xmlSubViewNewsOverview = 2130968665;

			// aapt resource value: 0x7f04005a
			public const int xmlSubViewNotify = 2130968666;

			// aapt resource value: 0x7f04005b
			public const int xmlSubViewNotifyHtml = 2130968667;

			// aapt resource value: 0x7f04005c
			public const int xmlSubViewPrefsProfile = 2130968668;

			// aapt resource value: 0x7f04005d
			public const int xmlSubViewSummary = 2130968669;

			// aapt resource value: 0x7f04005e
			public const int xmlSubVw_Hints = 2130968670;

			// aapt resource value: 0x7f04005f
			public const int xmlSubVw_Hints_Signals = 2130968671;

			// aapt resource value: 0x7f040060
			public const int ztest_item_list_coin_report_no_col = 2130968672;

			// aapt resource value: 0x7f040061
			public const int ztest_item_list_coin_report_title_only = 2130968673;
			
			// aapt resource value: 0x7f040062
			public const int blank_view = 2130968674;
			
			// aapt resource value: 0x7f040063
			public const int Page_Login = 2130968675;
			
			// aapt resource value: 0x7f040064
			public const int Page_Home = 2130968676;
			
			// aapt resource value: 0x7f040065
			public const int Page_CoinReportHome = 2130968677;
			
			// aapt resource value: 0x7f040066
			public const int Page_PaymentGate = 2130968678;
			
			// aapt resource value: 0x7f040067
			public const int Page_Debug = 2130968679;
			
			// aapt resource value: 0x7f040068
			public const int Page_NewsSingleCategory = 2130968680;
			
			// aapt resource value: 0x7f040069
			public const int Page_CoinMarketCalCate = 2130968681;
			
			// aapt resource value: 0x7f04006a
			public const int Sub_Hints = 2130968682;
			
			// aapt resource value: 0x7f04006b
			public const int Sub_NewsOverview = 2130968683;
			
			// aapt resource value: 0x7f04006c
			public const int Sub_Prefs_Profile = 2130968684;
			
			// aapt resource value: 0x7f04006d
			public const int Sub_SingleC_Signal = 2130968685;
			
			// aapt resource value: 0x7f04006e
			public const int Sub_Summary = 2130968686;
			
			// aapt resource value: 0x7f04006f
			public const int Sub_SingleC_Calendar = 2130968687;
			
			// aapt resource value: 0x7f040070
			public const int Sub_ExchangeLinks = 2130968688;
			
			// aapt resource value: 0x7f040071
			public const int Sub_NewsList = 2130968689;
			
			// aapt resource value: 0x7f040072
			public const int Sub_SignalList = 2130968690;
			
			// aapt resource value: 0x7f040073
			public const int Editor_Chart_Config = 2130968691;
			
			// aapt resource value: 0x7f040074
			public const int Editor_Choice = 2130968692;
			
			// aapt resource value: 0x7f040075
			public const int Editor_Choices = 2130968693;
			
			// aapt resource value: 0x7f040076
			public const int Editor_RefinerList = 2130968694;
			
			// aapt resource value: 0x7f040077
			public const int Editor_Refiner_Config = 2130968695;
			
			// aapt resource value: 0x7f040078
			public const int Editor_Refiner_Data = 2130968696;
			
			// aapt resource value: 0x7f040079
			public const int Editor_String = 2130968697;
			
			// aapt resource value: 0x7f04007a
			public const int Itm_CoinReport = 2130968698;
			
			// aapt resource value: 0x7f04007b
			public const int Itm_NewsOverview = 2130968699;
			
			// aapt resource value: 0x7f04007c
			public const int Itm_News = 2130968700;
			
			// aapt resource value: 0x7f04007d
			public const int Itm_Signal = 2130968701;
			
			// aapt resource value: 0x7f04007e
			public const int Itm_Title = 2130968702;
			
			// aapt resource value: 0x7f04007f
			public const int Itm_OptionCheck = 2130968703;
			
			// aapt resource value: 0x7f040080
			public const int Itm_ExchLink = 2130968704;
			
			// aapt resource value: 0x7f040081
			public const int Itm_Event = 2130968705;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			// aapt resource value: 0x7f0f0000
			public const int bot_nav_menu_coin_report_home = 2131689472;
			
			// aapt resource value: 0x7f0f0001
			public const int bot_nav_menu_home = 2131689473;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class Mipmap {
			
			// aapt resource value: 0x7f030000
			public const int ic_launcher = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int ic_launcher_fg_pink = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int ic_launcher_fg_rova = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int ic_launcher_round = 2130903043;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f08000a
			public const int abc_action_bar_home_description = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int abc_action_bar_up_description = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public const int abc_action_menu_overflow_description = 2131230732;
			
			// aapt resource value: 0x7f08000d
			public const int abc_action_mode_done = 2131230733;
			
			// aapt resource value: 0x7f08000e
			public const int abc_activity_chooser_view_see_all = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int abc_activitychooserview_choose_application = 2131230735;
			
			// aapt resource value: 0x7f080010
			public const int abc_capital_off = 2131230736;
			
			// aapt resource value: 0x7f080011
			public const int abc_capital_on = 2131230737;
			
			// aapt resource value: 0x7f08001c
			public const int abc_font_family_body_1_material = 2131230748;
			
			// aapt resource value: 0x7f08001d
			public const int abc_font_family_body_2_material = 2131230749;
			
			// aapt resource value: 0x7f08001e
			public const int abc_font_family_button_material = 2131230750;
			
			// aapt resource value: 0x7f08001f
			public const int abc_font_family_caption_material = 2131230751;
			
			// aapt resource value: 0x7f080020
			public const int abc_font_family_display_1_material = 2131230752;
			
			// aapt resource value: 0x7f080021
			public const int abc_font_family_display_2_material = 2131230753;
			
			// aapt resource value: 0x7f080022
			public const int abc_font_family_display_3_material = 2131230754;
			
			// aapt resource value: 0x7f080023
			public const int abc_font_family_display_4_material = 2131230755;
			
			// aapt resource value: 0x7f080024
			public const int abc_font_family_headline_material = 2131230756;
			
			// aapt resource value: 0x7f080025
			public const int abc_font_family_menu_material = 2131230757;
			
			// aapt resource value: 0x7f080026
			public const int abc_font_family_subhead_material = 2131230758;
			
			// aapt resource value: 0x7f080027
			public const int abc_font_family_title_material = 2131230759;
			
			// aapt resource value: 0x7f080012
			public const int abc_search_hint = 2131230738;
			
			// aapt resource value: 0x7f080013
			public const int abc_searchview_description_clear = 2131230739;
			
			// aapt resource value: 0x7f080014
			public const int abc_searchview_description_query = 2131230740;
			
			// aapt resource value: 0x7f080015
			public const int abc_searchview_description_search = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int abc_searchview_description_submit = 2131230742;
			
			// aapt resource value: 0x7f080017
			public const int abc_searchview_description_voice = 2131230743;
			
			// aapt resource value: 0x7f080018
			public const int abc_shareactionprovider_share_with = 2131230744;
			
			// aapt resource value: 0x7f080019
			public const int abc_shareactionprovider_share_with_application = 2131230745;
			
			// aapt resource value: 0x7f08001a
			public const int abc_toolbar_collapse_description = 2131230746;
			
			// aapt resource value: 0x7f080035
			public const int action_settings = 2131230773;
			
			// aapt resource value: 0x7f080034
			public const int app_name = 2131230772;
			
			// aapt resource value: 0x7f080028
			public const int appbar_scrolling_view_behavior = 2131230760;
			
			// aapt resource value: 0x7f080029
			public const int bottom_sheet_behavior = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public const int character_counter_pattern = 2131230762;
			
			// aapt resource value: 0x7f080007
			public const int common_google_play_services_unknown_issue = 2131230727;
			
			// aapt resource value: 0x7f080002
			public const int default_web_client_id = 2131230722;
			
			// aapt resource value: 0x7f080031
			public const int fab_scroll_shrink_grow_autohide_behavior = 2131230769;
			
			// aapt resource value: 0x7f080008
			public const int fcm_fallback_notification_channel_label = 2131230728;
			
			// aapt resource value: 0x7f080003
			public const int firebase_database_url = 2131230723;
			
			// aapt resource value: 0x7f080000
			public const int gcm_defaultSenderId = 2131230720;
			
			// aapt resource value: 0x7f080004
			public const int google_api_key = 2131230724;
			
			// aapt resource value: 0x7f080001
			public const int google_app_id = 2131230721;
			
			// aapt resource value: 0x7f080005
			public const int google_crash_reporting_api_key = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int google_storage_bucket = 2131230726;
			
			// aapt resource value: 0x7f080033
			public const int library_name = 2131230771;
			
			// aapt resource value: 0x7f08002b
			public const int password_toggle_content_description = 2131230763;
			
			// aapt resource value: 0x7f08002c
			public const int path_password_eye = 2131230764;
			
			// aapt resource value: 0x7f08002d
			public const int path_password_eye_mask_strike_through = 2131230765;
			
			// aapt resource value: 0x7f08002e
			public const int path_password_eye_mask_visible = 2131230766;
			
			// aapt resource value: 0x7f08002f
			public const int path_password_strike_through = 2131230767;
			
			// aapt resource value: 0x7f08001b
			public const int search_menu_title = 2131230747;
			
			// aapt resource value: 0x7f080030
			public const int status_bar_notification_info_overflow = 2131230768;
			
			// aapt resource value: 0x7f080009
			public const int title_activity_webview = 2131230729;
			
			// aapt resource value: 0x7f080032
			public const int view_scroll_translation_autohide_behavior = 2131230770;
			
			// aapt resource value: 0x7f080040
			public const int default_notification_channel_id = 2131230784;
			
			// aapt resource value: 0x7f080041
			public const int default_notification_color = 2131230785;
			
			// aapt resource value: 0x7f080042
			public const int default_notification_icon = 2131230786;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
