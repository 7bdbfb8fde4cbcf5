#pragma warning disable 1591

namespace telrizo.FOMO.Droid {
	
	
	/// <summary>
	///  Gets the resource identifier.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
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
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
