/*
 * Holds the main window's shared state and drives one in-window message panel that is used instead
 * of system dialogs. MsgBox picks the buttons, icon, header and content sub-panel from three
 * integer selectors, stores a routing code and then shows the panel. Msg_Abbrechen_Click reads
 * that code to decide what a cancel or "Nein" press leads to, and it may chain straight into
 * another MsgBox. The FormColor_* methods tint the focused input fields and can open a virtual
 * keyboard. get_HardwareID and get_CPUID read a volume serial and a processor ID through WMI. The
 * constructor sets up the background workers and the version label, and Window_Loaded hides every
 * view before starting the startup worker.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Media;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Windows.Media.Animation;
using System.Reflection;
using System.Management;
using MessageBox = System.Windows.Forms.MessageBox;
using SystemParameters = System.Windows.SystemParameters;

namespace WpfOrderAgent
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Convert.ToDateTime parses this day.month.year string with the current thread culture, so
        /// the date is only read as intended under a culture that accepts that order.
        /// </summary>
        private DateTime PictureStartTime = Convert.ToDateTime("01.01.2050 00:00"); //nur für die Anzeige ETA PictureProgressBar

        /// <summary>
        /// The constructor copies this value into LabelMain_Copy. Field initializers run before the
        /// constructor body, so the value is already set at that point.
        /// </summary>
        private string Version = "v1.8.2"; //die Definition der aktuellen Versionsnummer muss hier stattfinden, da auf diese in der Initialisierung der Komponenten zugegriffen wird.

        
        /// <summary>
        /// Parsed the same culture-dependent way as PictureStartTime.
        /// </summary>
        private DateTime End_DemoPeriode = Convert.ToDateTime("01.05.2013 00:00");

        private string PayPalLink = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID";
        private double RegisterVK = 39.95; 
        private string RegisterGutscheinCode = "";


        //Timer
        System.Windows.Threading.DispatcherTimer dispatcherTimer = null; //musste außerhalb des Filterevents definiert werden, ansonsten könnte ich das rauskommentieren.
        System.Windows.Threading.DispatcherTimer TryToSendMail_Timer = null; //Zeitsteuerung für den MailVersand.

        //Tastaturstatus - Virtual Keyboard
        private bool VirtKeyboardIsVisible = false;
        //Warnmeldung für die Datensicherung
        private bool BackupError = false; 
 
        private string[] Active_km = new string[10];
        private DateTime Akt_kmNachweis = DateTime.Now;


        private bool Modul_AutoImageImport = true; //Automatischer import der Bilder gefallen der Software
        
        private string[] E_MailAbsender = new string[10];
        private bool ManSendMailStart = false; // Testet ob der Mailversand durch einen Strg+N gestartet wurde
         
        private string[] BW_L_EinstellungenArray = new string[10];

        private bool DebugMode = false;
        private bool E_MailZentrale_mitProjektBilder = false;
        private bool FirstSoftwareStart = true; //definiert, dass dies der erste start ist

        ExportToJPG exportToJPG = new ExportToJPG(); 

        private bool TryToSendaMail = true;

        private string WorkOrderInterneMailAdresse = "order@workorder.example"; ////Standard-MailAdresse wegen CC!!!
        private string E_MailSubject = "";//nicht verändern, wird in Main_PreSendEMail übernommen
        private string E_MailHeader = "";//nicht verändern, wird in Main_PreSendEMail übernommen
        private string E_MailFooter = "";//nicht verändern, wird in Main_PreSendEMail übernommen
        private string ActiveCPUID = ""; //soll die ID der aktiven CPU beinhalten bzw. vergleichen , muss overide übergeben werden
        private string ActiveHDDID = ""; //soll die ID der aktiven HardDisk beinhalten bzw. vergleichen , muss overide übergeben werden
        private string[] E_SelUser = new string[10];

        //Registrierung
        private bool RegisteredVersion = false; // Das triggert den gesamten Registrierungsvorgang, mittels BW_CheckPandL_Token
        private string[] FairUseKey = new string[99];
        private bool ShutDownSoftware = false;
        private int ErrorRegisterCode = -1; //Fehlercode für die Registrierung

        private bool Arbeitsauftrag_Aktiv = false;
        private string[] Active_Order = new string[100];
        private string[] ActiveUser = new string[100];

        private string[] SelModule = new string[10];


        //iCloud Vars
        private string iCloud_Ordner = "";
        private bool AutoDelete_iCloudFiles = true;

        //Datenbanksicherung
        private bool DB_SicherungAfterClose = false;


        //Tastatursteuerung
        private bool ShowVirtKeyboard = false;  //den Parameter über die Datenbank abfragen

        //WithoutLogin
        private bool WithoutLogin = true; //den Parameter über die Datenbank abfragen

        //Tätigkeit
        private string AA_TätigkeitZwischenSpeicher = "";
        /// <summary>
        /// Starts at -1, which is outside the cache's valid indices 0 to 9998, so it refers to no
        /// entry until it is set.
        /// </summary>
        private int AA_TätigkeitArrayZeiger = -1;
        /// <summary>
        /// Fixed length of 9999, so indices 0 to 9998 are usable and writing beyond that throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string[] AA_Tätigkeit_intCache = new string[9999]; //wird beim Close überschrieben
        private bool AA_TätigkeitChanged = false; //hier wird geprüft ob der inhalt geändert wurde, ansonsten wird in der AA.. Tabelle ein + hinzugefügt.
        //Ende Tätigkeit        

        //Automatische Bildlöschung in Bilderübernahme importieren
        private bool E_AA_AutoPicDelete_Bool = false;


        private bool UnsavedWorkOrder = false; //Soll vor dem beenden gewarnt werden?


        //Datagrids Filter deklarieren
        private string FilterString_Kunden = "";
        private string FilterString_KundenDevices = "";


        /// <summary>
        /// MsgBox overwrites this on every call, and it becomes empty when no code is passed.
        /// Msg_Abbrechen_Click compares it against known codes to choose the follow-up action.
        /// </summary>
        private string Msg_InternalCode = "";

        //Backgroundworker
        readonly BackgroundWorker BW_Start = new BackgroundWorker();

        /// <summary>
        /// All workers are readonly, so each reference stays fixed for the window's lifetime. The
        /// constructor configures them through Initialize_BW. Calling RunWorkerAsync on a worker
        /// that is still busy throws InvalidOperationException.
        /// </summary>
        readonly BackgroundWorker BW_CheckMainUpdate = new BackgroundWorker();
        readonly BackgroundWorker BW_DownloadMainUpdate = new BackgroundWorker();
        readonly BackgroundWorker BW_KundenPreview = new BackgroundWorker();
        readonly BackgroundWorker BW_KundenDevices = new BackgroundWorker();
        readonly BackgroundWorker BW_WorkOrderPreview = new BackgroundWorker();
        readonly BackgroundWorker BW_Export = new BackgroundWorker();
        readonly BackgroundWorker BW_TryToSendMail = new BackgroundWorker();
        readonly BackgroundWorker BW_DeviceHistory = new BackgroundWorker();
        readonly BackgroundWorker BW_kmNachweis = new BackgroundWorker();
        readonly BackgroundWorker BW_kmNachweisExport = new BackgroundWorker();
        readonly BackgroundWorker BW_CheckGutschein = new BackgroundWorker();
        readonly BackgroundWorker BW_BV = new BackgroundWorker();
        readonly BackgroundWorker BW_L_Einstellungen = new BackgroundWorker();
        readonly BackgroundWorker BW_L_Module = new BackgroundWorker();
        readonly BackgroundWorker BW_AA_Module = new BackgroundWorker();
        readonly BackgroundWorker BW_Download_Module = new BackgroundWorker();
        readonly BackgroundWorker BW_CheckUpdates_Module = new BackgroundWorker();
        readonly BackgroundWorker BW_SendRegisterModMail = new BackgroundWorker();

        private string StartResponse = ""; //Benutzer muss sich erst einloggen, weil mehrere benutzer

        private bool BW_StartisBusy = false;

        private System.Windows.Forms.PictureBox p1 = new System.Windows.Forms.PictureBox();

        private int AA_Close_int_Mitarbeiter = 1;
        private int AA_Close_int_Anfahrt = 1;
        private double AA_Close_int_Pause = 0;
        private double AA_Close_int_zzgl = 0;

        //Navigationsvariablen       
        private string workingDir2 = "";

        private bool zurückButtonPressed = false; 
 
        //Windows Back button fixe
        private int WindowZeiger = 0;
        /// <summary>
        /// Indexed by WindowZeiger, which starts at 0. The array has 999 slots, so valid positions
        /// are 0 to 998.
        /// </summary>
        private string[] WindowZeigerArray = new string[999];


        //Untertabellen auf den jeweiligen Fenstern
        private string[] Active_Kunde = new string[100];
        private string[] Active_Device = new string[100];
        
    
         //Datenbankinhalte

        DataTable DT_Kunden = new DataTable();
        /// <summary>
        /// Like DT_Kunden above, every DataTable here is created empty together with the window.
        /// Code that reads one before it is filled sees zero rows, not null.
        /// </summary>
        DataTable DT_KundenDevices = new DataTable();
        DataTable DT_WorkOrder = new DataTable();
        DataTable DT_DeviceHistory = new DataTable();
        DataTable DT_kmNachweis = new DataTable();
        DataTable DT_BV = new DataTable();
        DataTable DT_Module = new DataTable();

        Crypt crypt = new Crypt();
        mdbConnect mdbconnect = new mdbConnect();
        PhotosCollection photocollection = null;

        /// <summary>
        /// Sets up the window in a fixed order: controls first, then debug visibility, background
        /// workers and the version label.
        /// </summary>
        public MainWindow()
        {
            // Must come first, because the named XAML elements used on the following lines only
            // exist after InitializeComponent.
            InitializeComponent();
            E_MailIcon.Visibility = Visibility.Hidden;
            // DebugMode is initialized to false, so testButton is hidden unless that initializer
            // is changed.
            if (DebugMode)
            {
                testButton.Visibility = Visibility.Visible;
            }
            else
            {
                testButton.Visibility = Visibility.Hidden;
            }
            // Runs before Window_Loaded starts BW_Start, so the workers are configured before any
            // of them is run.
            Initialize_BW();
            LabelMain_Copy.Content = Version;
        }

        /// <summary>
        /// Hides all views first, so nothing is visible while the startup worker runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UnvisibleAllWindows();
            // RunWorkerAsync returns immediately and the work runs off the UI thread, so loading
            // finishes without waiting for the startup work.
            BW_Start.RunWorkerAsync();
        }

        /// <summary>
        /// Three selectors configure the panel. ButtonBox picks the buttons (0 none, 1 Okay, 2
        /// Nein/Ja, 3 Abbrechen/Okay). MsgArt picks the icon and header (1 Information, 2 Achtung,
        /// 3 Frage, 4 Datenübertragung). TabPage picks the content (0 info text, 1 search, 2 login,
        /// 3 km entry, 4 licence, 5 module licence). A value outside these lists matches no branch
        /// and leaves that part as the previous call set it. Example: MsgBox(0, 2, 2, "Wollen…",
        /// "RegisterSoftware") gives a red "Achtung" header, Nein/Ja buttons and the question in
        /// Infotext.
        /// </summary>
        public void MsgBox(int TabPage, int MsgArt, int ButtonBox, string InfoBoxString, string internalMessageCode = "")
        {

            // The sub-panels for TabPage 3 to 5 are hidden up front, so a panel shown by an
            // earlier call does not stay visible under the new one.
            KMSondereintrag.Visibility = Visibility.Hidden;
            LicenceKey.Visibility = Visibility.Hidden;
            Mod_Register.Visibility = Visibility.Hidden;

            // Because internalMessageCode defaults to "", a call without a code clears the
            // previous code, and then none of the checks in Msg_Abbrechen_Click match.
            Msg_InternalCode = internalMessageCode;

            //Button Einstellungen
            if (ButtonBox == 0) // Button: keine
            {
                Msg_Abbrechen.Visibility = Visibility.Hidden;
                Msg_Okay.Visibility = Visibility.Hidden;
            }
            // The ButtonBox branches set both visibility and texts. TabPage 4 and 5 later replace
            // the texts but not the visibility.
            if (ButtonBox == 1) // Button: Okay
            {
                Msg_Okay.Content = "Okay";
                Msg_Abbrechen.Visibility = Visibility.Hidden;
                Msg_Okay.Visibility = Visibility.Visible;
            }
            if (ButtonBox == 2) // Button: Nein Ja
            {
                Msg_Abbrechen.Content = "Nein";
                Msg_Okay.Content = "Ja";
                Msg_Abbrechen.Visibility = Visibility.Visible;
                Msg_Okay.Visibility = Visibility.Visible;
            }
            if (ButtonBox == 3) // Button: Abbrechen Okay
            {
                Msg_Abbrechen.Content = "Abbrechen";
                Msg_Okay.Content = "Okay";
                Msg_Abbrechen.Visibility = Visibility.Visible;
                Msg_Okay.Visibility = Visibility.Visible;
            }

            //MessageTyp Icon und Farbe
            if (MsgArt == 1) // Icon: Information
            {
                // The icon path is workingDir2 joined with images\info-icon.png. The last
                // CacheOption assignment, OnLoad, is the one in effect, so the file is read
                // completely at EndInit. IgnoreImageCache makes WPF read it again rather than
                // reuse a cached copy. If loading fails, the empty catch leaves Msg_Icon showing
                // its previous image, and the header is still set.
                try
                {
                    BitmapImage bi5 = new BitmapImage();
                    bi5.BeginInit();
                    bi5.CacheOption = BitmapCacheOption.None;     // BitmapCacheOption.None : cache wird nicht verwendet
                    bi5.CacheOption = BitmapCacheOption.OnLoad;   // BitmapCacheOption.OnLoad : cache is used on load
                    bi5.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bi5.UriSource = new Uri(workingDir2 + @"\images\info-icon.png", UriKind.RelativeOrAbsolute);
                    bi5.EndInit();
                    Msg_Icon.Source = bi5;
                }
                catch
                {
                }
                Msg_HeaderText.Content = "Information";
                Msg_HeaderText.Foreground = Brushes.DarkBlue;
            }
            // Same loading pattern with Achtung.png. This is the only case that colors the header
            // red.
            if (MsgArt == 2) // Icon: Achtung
            {
                try
                {
                    BitmapImage bi5 = new BitmapImage();
                    bi5.BeginInit();
                    bi5.CacheOption = BitmapCacheOption.None;     // BitmapCacheOption.None : cache wird nicht verwendet
                    bi5.CacheOption = BitmapCacheOption.OnLoad;   // BitmapCacheOption.OnLoad : cache is used on load
                    bi5.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bi5.UriSource = new Uri(workingDir2 + @"\images\Achtung.png", UriKind.RelativeOrAbsolute);
                    bi5.EndInit();
                    Msg_Icon.Source = bi5;
                }
                catch
                {
                }
                Msg_HeaderText.Content = "Achtung";
                Msg_HeaderText.Foreground = Brushes.Red;
            }
            // Same loading pattern with Frage.png.
            if (MsgArt == 3)// Icon: Frage
            {
                try
                {
                    BitmapImage bi5 = new BitmapImage();
                    bi5.BeginInit();
                    bi5.CacheOption = BitmapCacheOption.None;     // BitmapCacheOption.None : cache wird nicht verwendet
                    bi5.CacheOption = BitmapCacheOption.OnLoad;   // BitmapCacheOption.OnLoad : cache is used on load
                    bi5.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bi5.UriSource = new Uri(workingDir2 + @"\images\Frage.png", UriKind.RelativeOrAbsolute);
                    bi5.EndInit();
                    Msg_Icon.Source = bi5;
                }
                catch
                {
                }
                Msg_HeaderText.Content = "Frage";
                Msg_HeaderText.Foreground = Brushes.DarkBlue;
            }
            if (MsgArt == 4) // Icon: Datenübertragung
            {
                // Loads no file and reuses whatever image Icon_Info currently shows, so it cannot
                // fail on a missing file.
                Msg_Icon.Source = Icon_Info.Source; //übernimmt das Icon vom Information-Icon
                Msg_HeaderText.Content = "Datenübertragung";
                Msg_HeaderText.Foreground = Brushes.DarkBlue;
            }

            //Zusatzseite Messagebox teilt sich die Msgbox zusammen möchte
            Infotext.Visibility = Visibility.Hidden;
            // All three base sub-panels are hidden before the matching one is shown, so only one
            // of them is visible at a time.
            Device_Search.Visibility = Visibility.Hidden;
            LoginScreen.Visibility = Visibility.Hidden;
            if (TabPage == 0) // 0 die Msg-Box hat die Grunddaten, Infomsgbox
            {
                Infotext.Visibility = Visibility.Visible;
                Msg_InfoText2.Content = InfoBoxString; //Übernimmt den InhaltsString aus dem VAR InfoBoxString  
            }
            // This runs after the MsgArt step, so the search icon and the "Suche" header replace
            // whatever icon and header MsgArt chose.
            if (TabPage == 1) // 1 Such MSGBOX mit TextBox
            {
                Device_Search.Visibility = Visibility.Visible;
                WhatSearch.Content = InfoBoxString; //Übernimmt den InhaltsString aus dem VAR InfoBoxString
                try
                {
                    BitmapImage bi5 = new BitmapImage();
                    bi5.BeginInit();
                    bi5.CacheOption = BitmapCacheOption.None;     // BitmapCacheOption.None : cache wird nicht verwendet
                    bi5.CacheOption = BitmapCacheOption.OnLoad;   // BitmapCacheOption.OnLoad : cache is used on load
                    bi5.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bi5.UriSource = new Uri(workingDir2 + @"\images\Search.png", UriKind.RelativeOrAbsolute);
                    bi5.EndInit();
                    Msg_Icon.Source = bi5;
                }
                catch
                {
                }
                Msg_HeaderText.Content = "Suche";
                Msg_HeaderText.Foreground = Brushes.DarkBlue;
            }
            // Only switches the login sub-panel on. The icon, header and buttons stay as the
            // MsgArt and ButtonBox steps left them.
            if (TabPage == 2) // Loginmask für die Msg-Box
            {
                //Visibility berücksichtigen
                LoginScreen.Visibility = Visibility.Visible;
            }
            //KM_Sondereintrag
            if (TabPage == 3)
            {
                // Like TabPage 1, this replaces the icon and header set by MsgArt, here with the
                // search image and "Kilometer Sondereintrag".
                KMSondereintrag.Visibility = Visibility.Visible;
                BitmapImage bi5 = new BitmapImage();
                bi5.BeginInit();
                bi5.CacheOption = BitmapCacheOption.None;     // BitmapCacheOption.None : cache wird nicht verwendet
                bi5.CacheOption = BitmapCacheOption.OnLoad;   // BitmapCacheOption.OnLoad : cache is used on load
                bi5.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bi5.UriSource = new Uri(workingDir2 + @"\images\Search.png", UriKind.RelativeOrAbsolute);
                bi5.EndInit();
                Msg_Icon.Source = bi5;
                Msg_HeaderText.Content = "Kilometer Sondereintrag";
                Msg_HeaderText.Foreground = Brushes.DarkBlue;
            }
            //Lizenzschlüssel
            if (TabPage == 4)
            {
                // The button texts are set here, after the ButtonBox step, so
                // "Abbrechen"/"Registrieren" win. Whether the buttons are visible still depends on
                // ButtonBox, which should be 3 for both to appear.
                LicenceKey.Visibility = Visibility.Visible;
                BitmapImage bi5 = new BitmapImage();
                bi5.BeginInit();
                bi5.CacheOption = BitmapCacheOption.None;     // BitmapCacheOption.None : cache wird nicht verwendet
                bi5.CacheOption = BitmapCacheOption.OnLoad;   // BitmapCacheOption.OnLoad : cache is used on load
                bi5.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bi5.UriSource = new Uri(workingDir2 + @"\images\Search.png", UriKind.RelativeOrAbsolute);
                bi5.EndInit();
                Msg_Icon.Source = bi5;
                Msg_HeaderText.Content = "Registrierung";
                Msg_HeaderText.Foreground = Brushes.DarkBlue;
                Msg_Abbrechen.Content = "Abbrechen";
                Msg_Okay.Content = "Registrieren";
            }

            //Lizenzschlüssel für Module
            if (TabPage == 5)
            {
                // Same arrangement as TabPage 4, but with the Mod_Register sub-panel.
                Mod_Register.Visibility = Visibility.Visible;
                BitmapImage bi5 = new BitmapImage();
                bi5.BeginInit();
                bi5.CacheOption = BitmapCacheOption.None;     // BitmapCacheOption.None : cache wird nicht verwendet
                bi5.CacheOption = BitmapCacheOption.OnLoad;   // BitmapCacheOption.OnLoad : cache is used on load
                bi5.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bi5.UriSource = new Uri(workingDir2 + @"\images\Search.png", UriKind.RelativeOrAbsolute);
                bi5.EndInit();
                Msg_Icon.Source = bi5;
                Msg_HeaderText.Content = "Registrierung";
                Msg_HeaderText.Foreground = Brushes.DarkBlue;                           
                Msg_Abbrechen.Content = "Abbrechen";
                Msg_Okay.Content = "Registrieren";
            }

            // Called last, so the panel only appears after all of its parts are configured.
            ShowMsgBox(); //zeigt die Box an
        }
        /// <summary>
        /// Only makes the outer panel visible. The sub-panels, buttons and icon must already be
        /// set, normally by MsgBox.
        /// </summary>
        public void ShowMsgBox()
        {
            StoryMsgBoxPanel.Opacity = 100;
            StoryMsgBoxPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides just the outer panel. Sub-panel visibility and Msg_InternalCode stay as they are
        /// until the next MsgBox call.
        /// </summary>
        public void HideMsgBox()
        {            
            //Variente ohne Animation nur das Element wird schlicht ausgeblendet. Funktioniert immer.
            StoryMsgBoxPanel.Visibility = Visibility.Hidden; //Gibt an, ob angezeigt werden soll oder nicht => Hidden
        }
//=====================================================================================================================
// E V E N T L E I S T E  W P F!!! (Siehe auch BackgroundWorkers!!!)
//=====================================================================================================================







private void Msg_Abbrechen_Click(object sender, RoutedEventArgs e)
{
    // Becomes true when this click opens a new message box. The shared panel must then stay
    // visible, and the later branches must not act on it.
    bool OpenMessageBox = false;

    // Trace for an unregistered copy: MsgBox switches Msg_InternalCode to "RegisterSoftware"
    // during this handler. The "RegisterSoftware" branch below then matches too, but it is skipped
    // because OpenMessageBox is already true.
    if (Msg_InternalCode == "UpdateMainForm")
    {
        if (RegisteredVersion == false)
        {
            OpenMessageBox = true;
            MsgBox(0, 2, 2, "Wollen Sie Ihre Softwarekopie Registrieren?", "RegisterSoftware");
        }
    }

    // Cancelling with this code returns to the main menu and then falls through to hiding the
    // panel.
    if (Msg_InternalCode == "KundenDeviceFilter")
    {
        if (OpenMessageBox == false)
        {
            ShowMainMenu();
        }
    }
    // Pressing "Nein" on the registration question: the demo label is shown if demo.txt exists in
    // workingDir2. When WithoutLogin is true, the mail and export workers are started. The main
    // menu is shown after that.
    if (Msg_InternalCode == "RegisterSoftware")
    {
        if (OpenMessageBox == false)
        {
            if (File.Exists(workingDir2 + @"\demo.txt")) DemoLabel.Visibility = Visibility.Visible;

            if (WithoutLogin)
            {
                // Both workers start from here on each "Nein" press. If either one is still
                // running from an earlier start, RunWorkerAsync throws InvalidOperationException.
                BW_TryToSendMail.RunWorkerAsync();
                BW_Export.RunWorkerAsync();
            }
            ShowMainMenu(); //nach der Demo Meldung wird das Hauptmenu angezeigt
        }
    }

    // Hides the panel only when no follow-up box replaced its content in this click.
    if (OpenMessageBox == false)
        HideMsgBox();
}


        /// <summary>
        /// Each field of the new-customer form turns light green while focused and white otherwise,
        /// and the flag records whether any of them holds focus. The virtual keyboard opens only if
        /// the option is on, it is not already visible, and one of these fields has focus.
        /// </summary>
        public void FormColor_KundeNeu()
        {
            bool TextBox_IsFocused = false;
            if (Kunde_Neu_Firma.IsFocused) { Kunde_Neu_Firma.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_Firma.Background = Brushes.White; }

            if (Kunde_Neu_Name.IsFocused) { Kunde_Neu_Name.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_Name.Background = Brushes.White; }

            if (Kunde_Neu_Straße.IsFocused) { Kunde_Neu_Straße.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_Straße.Background = Brushes.White; }

            if (Kunde_Neu_PLZ_Ort.IsFocused) { Kunde_Neu_PLZ_Ort.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_PLZ_Ort.Background = Brushes.White; }

            if (Kunde_Neu_Telefon.IsFocused) { Kunde_Neu_Telefon.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_Telefon.Background = Brushes.White; }

            if (Kunde_Neu_Mail.IsFocused) { Kunde_Neu_Mail.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_Mail.Background = Brushes.White; }

            if (Kunde_Neu_Fax.IsFocused) { Kunde_Neu_Fax.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_Fax.Background = Brushes.White; }

            if (Kunde_Neu_Anfahrt.IsFocused) { Kunde_Neu_Anfahrt.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_Anfahrt.Background = Brushes.White; }

            if (Kunde_Neu_StdSatz.IsFocused) { Kunde_Neu_StdSatz.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { Kunde_Neu_StdSatz.Background = Brushes.White; }

            //Virtual Keyboard
            if (VirtKeyboardIsVisible == false && ShowVirtKeyboard == true && TextBox_IsFocused == true)
            {
                StartVirtKeyboard();
            }
        }
        /// <summary>
        /// Same focus tinting and keyboard rule for the user and password fields of the login
        /// panel.
        /// </summary>
        public void FormColor_LoginMenu()
        {
            bool TextBox_IsFocused = false;
            if (LoginScreen_Benutzer.IsFocused) { LoginScreen_Benutzer.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { LoginScreen_Benutzer.Background = Brushes.White; }

            if (LoginScreen_Passwort.IsFocused) { LoginScreen_Passwort.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { LoginScreen_Passwort.Background = Brushes.White; }

            //Virtual Keyboard
            if (VirtKeyboardIsVisible == false && ShowVirtKeyboard == true && TextBox_IsFocused == true)
            {
                StartVirtKeyboard();
            }
        }
        /// <summary>
        /// Same focus tinting and keyboard rule for the start time and start day fields.
        /// </summary>
        public void FormColor_AA_StartZeit()
        {
            bool TextBox_IsFocused = false;
            if (AA_StartZeit.IsFocused) { AA_StartZeit.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_StartZeit.Background = Brushes.White; }

            if (AA_StartTag.IsFocused) { AA_StartTag.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_StartTag.Background = Brushes.White; }

            //Virtual Keyboard
            if (VirtKeyboardIsVisible == false && ShowVirtKeyboard == true && TextBox_IsFocused == true)
            {
                StartVirtKeyboard();
            }
        }
        /// <summary>
        /// Same rule, but DGV_AA_KundenDevice is a grid rather than a text box, so focus on the
        /// grid also tints it and can open the keyboard.
        /// </summary>
        public void FormColor_AA_Tätigkeit()
        {
            bool TextBox_IsFocused = false;
            if (AA_TätigkeitRich.IsFocused) { AA_TätigkeitRich.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_TätigkeitRich.Background = Brushes.White; }

            if (DGV_AA_KundenDevice.IsFocused) { DGV_AA_KundenDevice.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { DGV_AA_KundenDevice.Background = Brushes.White; }

            //Virtual Keyboard
            if (VirtKeyboardIsVisible == false && ShowVirtKeyboard == true && TextBox_IsFocused == true)
            {
                StartVirtKeyboard();
            }
        }
        /// <summary>
        /// Same focus tinting and keyboard rule for the three remark and material fields.
        /// </summary>
        public void FormColor_AA_Bemerkung()
        {
            bool TextBox_IsFocused = false;
            if (AA_Bemerkung_Bemerkung.IsFocused) { AA_Bemerkung_Bemerkung.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_Bemerkung_Bemerkung.Background = Brushes.White; }

            if (AA_Bemerkung_Material.IsFocused) { AA_Bemerkung_Material.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_Bemerkung_Material.Background = Brushes.White; }

            if (AA_Bemerkung_intBemerkung.IsFocused) { AA_Bemerkung_intBemerkung.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_Bemerkung_intBemerkung.Background = Brushes.White; }

            //Virtual Keyboard
            if (VirtKeyboardIsVisible == false && ShowVirtKeyboard == true && TextBox_IsFocused == true)
            {
                StartVirtKeyboard();
            }
        }
        /// <summary>
        /// Same focus tinting and keyboard rule for the closing time and day fields.
        /// </summary>
        public void FormColor_AA_Close()
        {
            bool TextBox_IsFocused = false;
            if (AA_Close_Zeit.IsFocused) { AA_Close_Zeit.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_Close_Zeit.Background = Brushes.White; }

            if (AA_Close_Tag.IsFocused) { AA_Close_Tag.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { AA_Close_Tag.Background = Brushes.White; }
            
            //Virtual Keyboard
            if (VirtKeyboardIsVisible == false && ShowVirtKeyboard == true && TextBox_IsFocused == true)
            {
                StartVirtKeyboard();
            }
        }
        /// <summary>
        /// Applies the rule to the search box shown by MsgBox with TabPage 1.
        /// </summary>
        public void FormColor_MsgBox()
        {
            bool TextBox_IsFocused = false;
            if (UserSearchString.IsFocused) { UserSearchString.Background = Brushes.LightGreen; TextBox_IsFocused = true; }
            else { UserSearchString.Background = Brushes.White; }

            //Virtual Keyboard
            if (VirtKeyboardIsVisible == false && ShowVirtKeyboard == true && TextBox_IsFocused == true)
            {
                StartVirtKeyboard();
            }
        }

        /// <summary>
        /// Asks WMI for the Win32_LogicalDisk whose DeviceID is the drive letter plus a colon, with
        /// null or "" treated as "C". For example, "D" becomes win32_logicaldisk.deviceid="D:".
        /// Get() loads the properties and throws ManagementException when no such volume exists.
        /// The result is the volume serial set when the volume is formatted, not the serial of the
        /// physical disk.
        /// </summary>
        public string get_HardwareID(string drive)
        {
            //Initialize serial string var
            string strSerialNm = "";

            //Check incoming val
            if (drive == "" || drive == null)
            {
                //Set the default drive
                drive = "C";
            }

            //Create managenment object
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
            //Get generic disk properties
            disk.Get();

            //Get serialnum property as string
            strSerialNm = disk["VolumeSerialNumber"].ToString();

            // Returns the VolumeSerialNumber string exactly as WMI reports it.
            return strSerialNm;
        }

        /// <summary>
        /// Lists all Win32_Processor instances and keeps the processorID of the first one
        /// enumerated.
        /// </summary>
        public string get_CPUID()
        {
            string cpuInfo = string.Empty;
            ManagementClass managClass = new ManagementClass("win32_processor");
            ManagementObjectCollection managCollec = managClass.GetInstances();
            foreach (ManagementObject managObj in managCollec)
            {
                // cpuInfo is still empty on the first pass, so this is always true there. Together
                // with the break, the loop body runs at most once.
                if (cpuInfo == "")
                {
                    //Get only the first CPU's ID
                    cpuInfo = managObj.Properties["processorID"].Value.ToString();
                    break;
                }
            }

            // Returns string.Empty if WMI enumerates no processor.
            return cpuInfo;
        }

}}
