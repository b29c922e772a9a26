/*
 * Switches the main window between the registration screen, the login panel and the main menu,
 * based on registration state, demo end time and the logged-in flag. It also wires up the window's
 * BackgroundWorkers and two DispatcherTimers. Initialize_BW must run before any worker starts,
 * because ReportProgress throws InvalidOperationException unless WorkerReportsProgress is true.
 * Each worker's DoWork runs off the UI thread and reports small integer codes. The matching
 * ProgressChanged handler runs on the UI thread when the worker was started there, and maps each
 * code to a UI change. Startup ends in BW_Start_RunWorkerCompleted, which either shows a message
 * for ErrorRegisterCode or shows the menu and starts the main update check.
 */
#region using directives

using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;

#endregion

namespace WpfOrderAgent
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Picks one of three screens: the menu when logged in, the login panel when allowed but
        /// not logged in, or the registration screen. Login is allowed when RegisteredVersion is
        /// true or the demo end still lies ahead. Example: End_DemoPeriode ten minutes from now
        /// gives TotalMinutes of about 10, which is above 0, so login is allowed; an end time now
        /// or in the past leads to the registration screen.
        /// </summary>
        public void ShowMainMenu() 
		{

            // The registration branch disables StartLogo again, so every call resets it first.
            StartLogo.IsEnabled = true;
            
            bool showLogin = false;

            if (RegisteredVersion)
                showLogin = true;
            else
            {
                if ((End_DemoPeriode - DateTime.Now).TotalMinutes > 0)
                    showLogin = true;
            
            }

          

            if (showLogin)
            {
                // Stops the 5-second timer created in Initialize_BW whenever a menu or login
                // screen is shown.
                dispatcherTimer.Stop();
                Arbeitsauftrag_Aktiv = false;
                // Replaces WindowZeigerArray with a fresh 999-element array and resets
                // WindowZeiger to 0, so nothing stored there before this call remains.
                WindowZeigerArray = new string[999];
                WindowZeiger = 0;

                // ActiveUser[0] must equal exactly the string "true"; any other value, including
                // "True", leads to the login panel. ActiveUser must hold at least one element or
                // this line throws.
                if (ActiveUser[0] == "true")
                {
                    UnvisibleAllWindows();

                    MainMenu.Visibility = Visibility.Visible;
                    LabelMain.Content = "";

                    // When Active_Kunde[0] does not pass crypt.isItaDouble, only the settings
                    // button is offered and the customer and device labels show their bare
                    // prefixes.
                    if (!crypt.isItaDouble(Active_Kunde[0]))
                    {
                        LabelMain_SelectedKunde.Content = "Kunde: ";
                        bt_Einstellungen.Visibility = Visibility.Visible;
                        bt_Arbeitsauftrag.Visibility = Visibility.Hidden;
                        bt_Reset.Visibility = Visibility.Hidden;
                        bt_Reset_Copy.Visibility = Visibility.Visible;

                        LabelMain_SelectedDevice.Content = "Gerät: ";
                        // This overrides the Visible set a few lines above, so bt_Reset_Copy ends
                        // up hidden in this branch.
                        bt_Reset_Copy.Visibility = Visibility.Hidden;
                        LabelMain_Copy.Visibility = Visibility.Hidden;


                    }
                    else
                    {
                        // Example: Active_Kunde {"17", "X", "Y"} gives "Kunde: X, Y (17)"; the
                        // array needs at least three elements here.
                        LabelMain_SelectedKunde.Content = "Kunde: " + Active_Kunde[1] + ", " + Active_Kunde[2] + " (" + Active_Kunde[0] + ")";
                        bt_Einstellungen.Visibility = Visibility.Hidden;
                        bt_Arbeitsauftrag.Visibility = Visibility.Visible;
                        bt_Reset.Visibility = Visibility.Visible;

                        // A device line appears only when a customer is already shown and
                        // Active_Device[0] passes crypt.isItaDouble. Example: {"5", "Z"} gives
                        // "Gerät: Z (5)", and bt_Reset_Copy becomes visible.
                        if (crypt.isItaDouble(Active_Device[0]))
                        {
                            LabelMain_SelectedDevice.Content = "Gerät: " + Active_Device[1] + " (" + Active_Device[0] + ")";
                            bt_Reset_Copy.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            LabelMain_SelectedDevice.Content = "Gerät: ";
                            bt_Reset_Copy.Visibility = Visibility.Hidden;
                        }

                        
                    }

                    // These elements are shown in every logged-in case, whether or not a customer
                    // is selected.
                    bt_Keyboard.Visibility = Visibility.Visible;
                    StartLogo.Visibility = Visibility.Visible;
                    bt_Home.Visibility = Visibility.Visible;
                    LabelMain.Visibility = Visibility.Visible;
                    LabelMain_SelectedKunde.Visibility = Visibility.Visible;
                    LabelMain_SelectedDevice.Visibility = Visibility.Visible;
                    bt_Close.Visibility = Visibility.Visible;
                    // This sets LabelMain_Copy visible again even after the no-customer branch hid
                    // it.
                    LabelMain_Copy.Visibility = Visibility.Visible;

                    // bt_Logout is never made visible here when WithoutLogin is true, and is
                    // hidden in the not-logged-in branch.
                    if (!WithoutLogin)
                        bt_Logout.Visibility = Visibility.Visible;


                    System.Drawing.Rectangle r = new System.Drawing.Rectangle();
                    r.Width = 200;
                    r.Height = 100;
                    // Builds a vertical gradient: relative points (0.5, 0) to (0.5, 1) make the
                    // colour run from white at the top to light blue at the bottom, with no change
                    // across the width.
                    LinearGradientBrush brush = new LinearGradientBrush();
                    brush.StartPoint = new Point(0.5, 0);
                    brush.EndPoint = new Point(0.5, 1);
                    brush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
                    brush.GradientStops.Add(new GradientStop(Colors.LightBlue, 1));
                    this.Background = brush;

                }
                else
                {
                    // Not logged in: the window background becomes transparent and all menu chrome
                    // is hidden, including bt_Home.
                    this.Background = Brushes.Transparent;
                    bt_Keyboard.Visibility = Visibility.Hidden;
                    StartLogo.Visibility = Visibility.Hidden;
                    LabelMain.Visibility = Visibility.Hidden;
                    LabelMain_SelectedKunde.Visibility = Visibility.Hidden;
                    LabelMain_SelectedDevice.Visibility = Visibility.Hidden;
                    bt_Close.Visibility = Visibility.Hidden;
                    bt_Logout.Visibility = Visibility.Hidden;
                    LabelMain_Copy.Visibility = Visibility.Hidden;

                    // Hides every panel before showing LoginPanel, so LoginPanel is the only panel
                    // left visible.
                    UnvisibleAllWindows();
                    LoginPanel.Visibility = Visibility.Visible;
                    bt_Home.Visibility = Visibility.Hidden;

                }

            }
            else
            {
                // Reached only when RegisteredVersion is false and the demo end has passed; the
                // registration panel is shown with the gradient background.
                UnvisibleAllWindows();
                // StartLogo stays visible but disabled here, until the next call that reaches the
                // start of ShowMainMenu.
                StartLogo.IsEnabled = false;
                bt_Keyboard.Visibility = Visibility.Visible;
                StartLogo.Visibility = Visibility.Visible;
                bt_Close.Visibility = Visibility.Visible;
                Registrierung.Visibility = Visibility.Visible;

                System.Drawing.Rectangle r = new System.Drawing.Rectangle();
                r.Width = 200;
                r.Height = 100;
                LinearGradientBrush brush = new LinearGradientBrush();
                brush.StartPoint = new Point(0.5, 0);
                brush.EndPoint = new Point(0.5, 1);
                brush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
                brush.GradientStops.Add(new GradientStop(Colors.LightBlue, 1));
                this.Background = brush;

                // Fills the hardware key box from ActiveCPUID so it can be read on the
                // registration panel.
                Register_Hardwarekey.Text = ActiveCPUID;

            }
        }

        /// <summary>
        /// Attaches DoWork, ProgressChanged and RunWorkerCompleted handlers to each worker and
        /// turns on progress and cancellation support. Every call adds the handlers again, so a
        /// second call would make each event run its handler twice; call it once, before any
        /// RunWorkerAsync.
        /// </summary>
        public void Initialize_BW()
        {

            BW_DownloadMainUpdate.DoWork += new DoWorkEventHandler(BW_DownloadMainUpdate_DoWork);
            BW_DownloadMainUpdate.ProgressChanged += new ProgressChangedEventHandler(BW_DownloadMainUpdate_ProgressChanged);
            BW_DownloadMainUpdate.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_DownloadMainUpdate_RunWorkerCompleted);
            BW_DownloadMainUpdate.WorkerReportsProgress = true;
            BW_DownloadMainUpdate.WorkerSupportsCancellation = true;

            BW_CheckMainUpdate.DoWork += new DoWorkEventHandler(BW_CheckMainUpdate_DoWork);
            BW_CheckMainUpdate.ProgressChanged += new ProgressChangedEventHandler(BW_CheckMainUpdate_ProgressChanged);
            BW_CheckMainUpdate.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_CheckMainUpdate_RunWorkerCompleted);
            BW_CheckMainUpdate.WorkerReportsProgress = true;
            BW_CheckMainUpdate.WorkerSupportsCancellation = true;

            BW_SendRegisterModMail.DoWork += new DoWorkEventHandler(BW_SendRegisterModMail_DoWork);
            BW_SendRegisterModMail.ProgressChanged += new ProgressChangedEventHandler(BW_SendRegisterModMail_ProgressChanged);
            BW_SendRegisterModMail.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_SendRegisterModMail_RunWorkerCompleted);
            BW_SendRegisterModMail.WorkerReportsProgress = true;
            BW_SendRegisterModMail.WorkerSupportsCancellation = true;

            // BW_SendRegisterMail gets no RunWorkerCompleted handler, and
            // WorkerSupportsCancellation stays false, so calling CancelAsync on it throws
            // InvalidOperationException.
            BW_SendRegisterMail.DoWork += new DoWorkEventHandler(BW_SendRegisterMail_DoWork);
            BW_SendRegisterMail.ProgressChanged += new ProgressChangedEventHandler(BW_SendRegisterMail_ProgressChanged);
            BW_SendRegisterMail.WorkerReportsProgress = true;

            BW_CheckUpdates_Module.DoWork += new DoWorkEventHandler(BW_CheckUpdates_Module_DoWork);
            BW_CheckUpdates_Module.ProgressChanged +=new ProgressChangedEventHandler(BW_CheckUpdates_Module_ProgressChanged);
            BW_CheckUpdates_Module.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(BW_CheckUpdates_Module_RunWorkerCompleted);
            BW_CheckUpdates_Module.WorkerReportsProgress = true;
            BW_CheckUpdates_Module.WorkerSupportsCancellation = true; 

            BW_Download_Module.DoWork += new DoWorkEventHandler(BW_Download_Module_DoWork);
            BW_Download_Module.ProgressChanged += new ProgressChangedEventHandler(BW_Download_Module_ProgressChanged);
            BW_Download_Module.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_Download_Module_RunWorkerCompleted);
            BW_Download_Module.WorkerReportsProgress = true;
            BW_Download_Module.WorkerSupportsCancellation = true;

            BW_AA_Module.DoWork += new DoWorkEventHandler(BW_AA_Module_DoWork);
            BW_AA_Module.ProgressChanged += new ProgressChangedEventHandler(BW_AA_Module_ProgressChanged);
            BW_AA_Module.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_AA_Module_RunWorkerCompleted);
            BW_AA_Module.WorkerReportsProgress = true;
            BW_AA_Module.WorkerSupportsCancellation = true;

            BW_L_Module.DoWork += new DoWorkEventHandler(BW_L_Module_DoWork);
            BW_L_Module.ProgressChanged += new ProgressChangedEventHandler(BW_L_Module_ProgressChanged);
            BW_L_Module.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_L_Module_RunWorkerCompleted);
            BW_L_Module.WorkerReportsProgress = true;
            BW_L_Module.WorkerSupportsCancellation = true;

            BW_L_Einstellungen.DoWork += new DoWorkEventHandler(BW_L_Einstellungen_DoWork);
            BW_L_Einstellungen.ProgressChanged += new ProgressChangedEventHandler(BW_L_Einstellungen_ProgressChanged);
            BW_L_Einstellungen.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_L_Einstellungen_RunWorkerCompleted);
            BW_L_Einstellungen.WorkerReportsProgress = true;
            BW_L_Einstellungen.WorkerSupportsCancellation = true;

            BW_BV.DoWork += new DoWorkEventHandler(BW_BV_DoWork);
            BW_BV.ProgressChanged += new ProgressChangedEventHandler(BW_BV_ProgressChanged);
            BW_BV.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_BV_RunWorkerCompleted);
            BW_BV.WorkerReportsProgress = true;
            BW_BV.WorkerSupportsCancellation = true;

            BW_CheckGutschein.DoWork += new DoWorkEventHandler(BW_CheckGutschein_DoWork);
            BW_CheckGutschein.ProgressChanged += new ProgressChangedEventHandler(BW_CheckGutschein_ProgressChanged);
            BW_CheckGutschein.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_CheckGutschein_RunWorkerCompleted);
            BW_CheckGutschein.WorkerReportsProgress = true;
            BW_CheckGutschein.WorkerSupportsCancellation = true;

            BW_KundenPreview.DoWork += new DoWorkEventHandler(BW_KundenPreview_DoWork);
            BW_KundenPreview.ProgressChanged +=new ProgressChangedEventHandler(BW_KundenPreview_ProgressChanged);
            BW_KundenPreview.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_KundenPreview_RunWorkerCompleted);
            BW_KundenPreview.WorkerReportsProgress = true;
            BW_KundenPreview.WorkerSupportsCancellation = true;


            BW_KundenDevices.DoWork += new DoWorkEventHandler(BW_KundenDevices_DoWork);
            BW_KundenDevices.ProgressChanged += new ProgressChangedEventHandler(BW_KundenDevices_ProgressChanged);
            BW_KundenDevices.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_KundenDevices_RunWorkerCompleted);
            BW_KundenDevices.WorkerReportsProgress = true;
            BW_KundenDevices.WorkerSupportsCancellation = true;


            BW_WorkOrderPreview.DoWork += new DoWorkEventHandler(BW_WorkOrderPreview_DoWork);
            BW_WorkOrderPreview.ProgressChanged += new ProgressChangedEventHandler(BW_WorkOrderPreview_ProgressChanged);
            BW_WorkOrderPreview.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_WorkOrderPreview_RunWorkerCompleted);
            BW_WorkOrderPreview.WorkerReportsProgress = true;
            BW_WorkOrderPreview.WorkerSupportsCancellation = true;


            BW_Export.DoWork += new DoWorkEventHandler(BW_Export_DoWork);
            BW_Export.ProgressChanged += new ProgressChangedEventHandler(BW_Export_ProgressChanged);
            BW_Export.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_Export_RunWorkerCompleted);
            BW_Export.WorkerReportsProgress = true;
            BW_Export.WorkerSupportsCancellation = true;

            BW_TryToSendMail.DoWork += new DoWorkEventHandler(BW_TryToSendMail_DoWork);
            BW_TryToSendMail.ProgressChanged += new ProgressChangedEventHandler(BW_TryToSendMail_ProgressChanged);
            BW_TryToSendMail.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_TryToSendMail_RunWorkerCompleted);
            BW_TryToSendMail.WorkerReportsProgress = true;
            BW_TryToSendMail.WorkerSupportsCancellation = true;

            BW_Start.DoWork += new DoWorkEventHandler(BW_Start_DoWork);
            BW_Start.ProgressChanged += new ProgressChangedEventHandler(BW_Start_ProgressChanged);
            BW_Start.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_Start_RunWorkerCompleted);
            BW_Start.WorkerReportsProgress = true;
            BW_Start.WorkerSupportsCancellation = true;

            BW_DeviceHistory.DoWork += new DoWorkEventHandler(BW_DeviceHistory_DoWork);
            BW_DeviceHistory.ProgressChanged += new ProgressChangedEventHandler(BW_DeviceHistory_ProgressChanged);
            BW_DeviceHistory.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_DeviceHistory_RunWorkerCompleted);
            BW_DeviceHistory.WorkerReportsProgress = true;
            BW_DeviceHistory.WorkerSupportsCancellation = true;


            BW_kmNachweis.DoWork += new DoWorkEventHandler(BW_kmNachweis_DoWork);
            BW_kmNachweis.ProgressChanged += new ProgressChangedEventHandler(BW_kmNachweis_ProgressChanged);
            BW_kmNachweis.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_kmNachweis_RunWorkerCompleted);
            BW_kmNachweis.WorkerReportsProgress = true;
            BW_kmNachweis.WorkerSupportsCancellation = true;

            BW_kmNachweisExport.DoWork += new DoWorkEventHandler(BW_kmNachweisExport_DoWork);
            BW_kmNachweisExport.ProgressChanged += new ProgressChangedEventHandler(BW_kmNachweisExport_ProgressChanged);
            BW_kmNachweisExport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_kmNachweisExport_RunWorkerCompleted);
            BW_kmNachweisExport.WorkerReportsProgress = true;
            BW_kmNachweisExport.WorkerSupportsCancellation = true;


            // The DispatcherTimer ticks on the UI dispatcher every 5 seconds, but a new timer does
            // not tick until Start is called; ShowMainMenu stops it again.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0,0,5);
            dispatcherTimer.Stop();

            // TimeSpan(0, 0, 600) normalises to 10 minutes, so TryToSendMail_Timer_Tick runs every
            // ten minutes once started.
            TryToSendMail_Timer = new DispatcherTimer();
            TryToSendMail_Timer.Tick += new EventHandler(TryToSendMail_Timer_Tick);
            TryToSendMail_Timer.Interval = new TimeSpan(0, 0, 600);
            TryToSendMail_Timer.Stop();


        }


       

		#region BackgroundWorker

        /// <summary>
        /// Reports 0 first, then compares the downloaded HPVersion.txt with Version and reports 1
        /// only when they differ. Code 0 has no visible effect.
        /// </summary>
        private void BW_CheckMainUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_CheckMainUpdate.ReportProgress(0);

            // Any exception in the check ends it silently, and RunWorkerCompleted does nothing, so
            // a failed check shows no message.
            try
            {
                // Without an internet connection according to crypt.CheckInternet, nothing beyond
                // code 0 is reported.
                if (crypt.CheckInternet())
                {
                    if (File.Exists(workingDir2 + "\\HPVersion.txt"))
                    {
                        // Clears attributes first because File.Delete throws
                        // UnauthorizedAccessException on a read-only file. Deleting the old copy
                        // means a stale file cannot be compared after a failed download.
                        File.SetAttributes(workingDir2 + "\\HPVersion.txt", FileAttributes.Normal);
                        File.Delete(workingDir2 + "\\HPVersion.txt");
                    }

                    FTP downloader = new FTP();

                    downloader.Download(workingDir2 + "\\", "HPVersion.txt", "");

                    // If the download produced no file, reading Length throws
                    // FileNotFoundException, which the empty catch swallows. An empty file skips
                    // the comparison.
                    FileInfo _FileInfo = new FileInfo(workingDir2 + "\\HPVersion.txt");

                    if (_FileInfo.Length > 0)
                    {
                        // Encoding.Default is the system ANSI code page on .NET Framework. The
                        // reader is closed before the comparison.
                        System.IO.StreamReader sr = new System.IO.StreamReader(workingDir2 + "\\HPVersion.txt", System.Text.Encoding.Default);
                        string content = sr.ReadToEnd();
                        sr.Close();

                        // Compares the whole file text with Version. Example: a file containing
                        // "1.2.3" plus a line break differs from a Version of "1.2.3", so code 1
                        // is reported.
                        if (content != Version)
                        {
                            BW_CheckMainUpdate.ReportProgress(1);
                        }
                    }
                }

            }
            catch
            { }
        }

        /// <summary>
        /// Code 1 opens the update question with action key "UpdateMainForm". Code 0 has an empty
        /// branch.
        /// </summary>
        private void BW_CheckMainUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                MsgBox(0, 1, 2, "Es steht ein Update des HauptProgramms zur Verfügung,\nWollen Sie dieses Laden?", "UpdateMainForm");
            }

            if (e.ProgressPercentage == 0)
            {

            }
            
        }

        private void BW_CheckMainUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
           
        }

        /// <summary>
        /// Has no try/catch, so an exception here reaches RunWorkerCompleted through e.Error. That
        /// handler decides only by whether the file exists.
        /// </summary>
        private void BW_DownloadMainUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_DownloadMainUpdate.ReportProgress(0);

            // Removes any earlier download, so the existence check in RunWorkerCompleted reflects
            // this run only.
            if (File.Exists(workingDir2 + "\\Temp\\WorkOrder_Update.sfx.exe"))
            {
                File.SetAttributes(workingDir2 + "\\Temp\\WorkOrder_Update.sfx.exe", FileAttributes.Normal);
                File.Delete(workingDir2 + "\\Temp\\WorkOrder_Update.sfx.exe");
            }

            FTP downloader = new FTP();
            // Creates the Temp folder when it is missing, so the download has a target directory.
            if (!Directory.Exists(workingDir2 + "\\Temp"))
                Directory.CreateDirectory(workingDir2 + "\\Temp");

            downloader.Download(workingDir2 + "\\Temp", "WorkOrder_Update.sfx.exe", "");
            // Holds the worker for 800 ms after the download before RunWorkerCompleted runs.
            Thread.Sleep(800);
        }

        private void BW_DownloadMainUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                
            }

            if (e.ProgressPercentage == 0)
            {
                // Code 0 shows the waiting message while the download runs; code 1 is never
                // reported by this DoWork.
                MsgBox(0, 4, 0, "Update wird Heruntergeladen, bitte warten...", "");
            }
        }

        /// <summary>
        /// When the downloaded file exists, the message box is hidden, the file is opened and the
        /// window is closed. Otherwise an error message asks for an internet connection and the
        /// window stays open.
        /// </summary>
        private void BW_DownloadMainUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (File.Exists(workingDir2 + "\\Temp\\WorkOrder_Update.sfx.exe"))
            {
                HideMsgBox();
                OpenFile(workingDir2 + "\\Temp\\WorkOrder_Update.sfx.exe");
                Close();
            }
            else
                MsgBox(0, 2, 1, "Es ist ein Fehler beim Download des Updates aufgetreten,\nBitte stellen Sie sicher das eine Internetverbindung besteht!", "");
            
        }

        /// <summary>
        /// Maps BW_Start codes: 3 has an empty branch, 2 sets ShutDownSoftware (read by
        /// RunWorkerCompleted), 1 copies StartResponse into LoginError1, and 0 shows StartPanel.
        /// BW_StartisBusy is cleared after every code, not only at the end.
        /// </summary>
        private void BW_Start_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 3)
            { 
            
            }

            if (e.ProgressPercentage == 2)
            {
                ShutDownSoftware = true;
            }

            if (e.ProgressPercentage == 1)
            {
                LoginError1.Content = StartResponse;
            }

            if (e.ProgressPercentage == 0)
            {
                // Clears the password box before the start panel is shown.
                LoginScreen_Passwort.Clear();

                this.Background = Brushes.Transparent;
                bt_Keyboard.Visibility = Visibility.Hidden;
                StartLogo.Visibility = Visibility.Hidden;
                LabelMain.Visibility = Visibility.Hidden;
                LabelMain_SelectedKunde.Visibility = Visibility.Hidden;
                LabelMain_SelectedDevice.Visibility = Visibility.Hidden;
                bt_Close.Visibility = Visibility.Hidden;
                bt_Logout.Visibility = Visibility.Hidden;
                LabelMain_Copy.Visibility = Visibility.Hidden;
                DemoLabel.Visibility = Visibility.Hidden;
                bt_Home.Visibility = Visibility.Hidden;
                LoginError1.Content = StartResponse;

                // Hides all panels, then shows StartPanel as the only visible one.
                UnvisibleAllWindows();
                StartPanel.Visibility = Visibility.Visible;
            }

            BW_StartisBusy = false;
        }

        /// <summary>
        /// Any ErrorRegisterCode of 0 or more enters the error branch, but only codes 1 to 5 show a
        /// message. Example: code 0 with no shutdown flag shows nothing and skips the menu and
        /// update check. ShutDownSoftware with code -1 also shows nothing.
        /// </summary>
        private void BW_Start_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ShutDownSoftware || ErrorRegisterCode>-1)
            {
               
                // Code 5 first runs ShowMainMenu so labels and background are set, then hides all
                // panels under the "StartEinstellungen" message.
                if (ErrorRegisterCode == 5)
                {
                    ShowMainMenu();
                    UnvisibleAllWindows();
                    MsgBox(0, 2, 1, "Bitte prüfen und vervollständigen Sie die Einstellungen ihrer\nSoftwarekopie um einen reibungslosen Betrieb zu gewährleisten!", "StartEinstellungen");
                }

                if (ErrorRegisterCode == 4)
                {
                    UnvisibleAllWindows();
                    MsgBox(0, 2, 1, "Der vorhandene, Produkt-Key stimmt nicht mit der eingesetzen Hardware \nüberein.\n\nWollen Sie Ihre Software Kopie Freischalten?", "RegisterSoftware");
                }

                // Code 3 is the only error case that also starts the main update check.
                if (ErrorRegisterCode == 3)
                {
                    UnvisibleAllWindows();
                    MsgBox(0, 2, 2, "Wollen Sie Ihre Softwarekopie Registrieren?", "RegisterSoftware");
                    BW_CheckMainUpdate.RunWorkerAsync();
                }

                if (ErrorRegisterCode == 2)
                {
                    UnvisibleAllWindows();
                    MsgBox(0, 2, 1, "Demo Phase abgelaufen, bitte Registrieren Sie Ihre Softwarekopie!", "RegisterSoftware");
                }

                if (ErrorRegisterCode == 1)
                {
                    UnvisibleAllWindows();
                    MsgBox(0, 2, 1, "Datenbankversion ungültig, Registrierung erforderlich!", "RegisterSoftware");
                }
            }
            else
            {
                // DemoLabel is shown only when demo.txt exists in workingDir2.
                if (File.Exists(workingDir2 + "\\demo.txt"))
                    DemoLabel.Visibility = Visibility.Visible;
                
                // With WithoutLogin, the mail and export workers start right away. RunWorkerAsync
                // throws InvalidOperationException if either is already busy.
                if (WithoutLogin)
                {
                    BW_TryToSendMail.RunWorkerAsync();
                    BW_Export.RunWorkerAsync();
                }
                else
                { 
                
                }
                    

                
                ShowMainMenu();
                
                // Starts the update check after the menu is shown; this also throws if
                // BW_CheckMainUpdate is still running.
                BW_CheckMainUpdate.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Reports 0 before the query and 1 after it. DT_DeviceHistory is assigned before code 1 is
        /// reported, so the grid binds the new table.
        /// </summary>
        private void BW_DeviceHistory_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_DeviceHistory.ReportProgress(0);

            DT_DeviceHistory = mdbconnect.get_DeviceHistory(Active_Kunde, Active_Device);

            BW_DeviceHistory.ReportProgress(1);
        }

        private void BW_DeviceHistory_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                // AsDataView comes from System.Data DataTableExtensions and wraps the table for
                // binding.
                DGV_DeviceHistory.ItemsSource = DT_DeviceHistory.AsDataView();
            }

            if (e.ProgressPercentage == 0)
            {
                Panel_DeviceHistory.Visibility = Visibility.Visible;

                // The heading names the device only when Active_Device[0] passes
                // crypt.isItaDouble. Otherwise it shows entries without a device.
                if (crypt.isItaDouble(Active_Device[0]))
                    Device_HistoryLabel.Content = "Geräte History " + Active_Device[1];
                else
                    Device_HistoryLabel.Content = "History Einträge ohne Geräte Zuordnung";

                // Clears the grid before loading. AA_DeviceHistory stays disabled until
                // RunWorkerCompleted, which runs even when the query throws.
                DGV_DeviceHistory.DataContext = null;
                DGV_DeviceHistory.ItemsSource = null;
                AA_DeviceHistory.IsEnabled = false;
            }

        }

        private void BW_DeviceHistory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AA_DeviceHistory.IsEnabled = true;
        }

        /// <summary>
        /// Uses RegisterGutscheinCode as the remote file name and downloads it into workingDir2.
        /// Code 2 is reported only when Download returns false. A successful download that is
        /// empty, missing or has no numeric L1 reports neither 1 nor 2, leaving the transfer
        /// message on screen.
        /// </summary>
        private void BW_CheckGutschein_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_CheckGutschein.ReportProgress(0);
            FTP uploader = new FTP();

            string RemoteFileName = RegisterGutscheinCode;

            if (uploader.Download(workingDir2, RemoteFileName, ""))
            {
                if (System.IO.File.Exists(workingDir2 + "\\" + RemoteFileName))
                {
                    FileInfo _FileInfo = new FileInfo(workingDir2 + "\\" + RemoteFileName);

                    if (_FileInfo.Length != 0)
                    {
                        XmlDocument doc = new XmlDocument();
                        // Setting XmlResolver to null stops the document from resolving external
                        // resources while loading.
                        doc.XmlResolver = null;
                        doc.Load(workingDir2 + "\\" + RemoteFileName);

                        XmlNode node = null;
                        string answer = "";

                        // L1's decrypted text becomes the price answer. L2's decrypted text is
                        // stored in a field for later use. A missing node leaves the previous
                        // value in place.
                        node = doc.SelectSingleNode("/root/L1");
                        if (node != null)
                        {
                            answer = crypt.DecryptMessage(node.InnerText);
                        }

                        node = doc.SelectSingleNode("/root/L2");
                        if (node != null)
                        {
                            PayPalLink = crypt.DecryptMessage(node.InnerText);
                        }

                        if (crypt.isItaDouble(answer))
                        {
                            RegisterVK = Convert.ToDouble(answer);
                            BW_CheckGutschein.ReportProgress(1);

                        }

                       
                    }
                }
           
            
            }
            else
                BW_CheckGutschein.ReportProgress(2);
        }

        /// <summary>
        /// Code 2 reports an invalid code, 1 reports success, and 0 shows the transfer message and
        /// disables bt_Licencecost.
        /// </summary>
        private void BW_CheckGutschein_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 2)
            {
                MsgBox(0, 2, 1, "Leider ist Ihr Gutschein Code ist ungültig oder abgelaufen!", "");
            }

            if (e.ProgressPercentage == 1)
            {
                MsgBox(0, 1, 1, "Ihr Gutscheincode wurde erfolgreich validiert.", "");
            }

            if (e.ProgressPercentage == 0)
            {
                MsgBox(0, 0, 0, "Datenübertragung läuft...", "");

                bt_Licencecost.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shows RegisterVK with two decimals and a euro sign. Example: 29.5 becomes "29.50€".
        /// bt_Licencecost is re-enabled only when RegisterVK equals 39.95 exactly; any other value
        /// leaves it disabled from code 0.
        /// </summary>
        private void BW_CheckGutschein_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Msg_HeaderText_Copy2.Content = RegisterVK.ToString("0.00") + "€";

            if (RegisterVK == 39.95)
                bt_Licencecost.IsEnabled = true;
        }

        /// <summary>
        /// Loads E_MailAbsender, then reads seven global variables and copies element [3] of each
        /// into slots 0 to 6 of BW_L_EinstellungenArray. That array needs at least seven slots, and
        /// each get_GlobVar result at least four elements, or the worker throws.
        /// </summary>
        private void BW_L_Einstellungen_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_L_Einstellungen.ReportProgress(0);

            E_MailAbsender = mdbconnect.get_MailAbsender();

            string[] ret = mdbconnect.get_GlobVar("AA_BildQuellFolder");

            BW_L_EinstellungenArray[0] = ret[3];
            
            ret = mdbconnect.get_GlobVar("DB_BackupFolder");

            BW_L_EinstellungenArray[1] = ret[3];

            ret = mdbconnect.get_GlobVar("E_AA_Zentrale");

            BW_L_EinstellungenArray[2] = ret[3];

            ret = mdbconnect.get_GlobVar("E-MailZentrale_PicSend");

            BW_L_EinstellungenArray[3] = ret[3];

            ret = mdbconnect.get_GlobVar("E_AA_AutoPicDelete");

            BW_L_EinstellungenArray[4] = ret[3];

            ret = mdbconnect.get_GlobVar("E_DB_AutoBackuponClose");

            BW_L_EinstellungenArray[5] = ret[3];

            ret = mdbconnect.get_GlobVar("AutoLogin");

            BW_L_EinstellungenArray[6] = ret[3];


            BW_L_Einstellungen.ReportProgress(1); 
        }

        /// <summary>
        /// Code 0 shows the Einstellungen panel and starts BW_BV. Code 0 is reported before any
        /// setting is read, so BW_BV runs while this DoWork is still reading, and RunWorkerAsync
        /// throws if BW_BV is already busy. Code 1 has an empty branch.
        /// </summary>
        private void BW_L_Einstellungen_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {

            }

            if (e.ProgressPercentage == 0)
            {
                UnvisibleAllWindows();
                Einstellungen.Visibility = Visibility.Visible;
                
                BW_BV.RunWorkerAsync();
            }
        }

        #endregion
    }
}
