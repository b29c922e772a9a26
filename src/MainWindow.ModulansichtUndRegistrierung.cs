/*
 * Drives the module list and the registration views of the main window. The module button starts
 * BW_L_Module. Releasing the mouse on one row of DGV_Module copies that row's first two columns
 * into SelModule, then replaces SelModule with the database record and enables the demo and
 * activate buttons; later handlers read the module through the same SelModule. Registration builds
 * a plain-text request and sends it on BW_SendRegisterMail, whose progress codes 0, 1 and 2 show a
 * waiting, a success and a failure box. The licence key and voucher steps only open a box or start
 * a worker, and Msg_Okay_Click handles the answer codes passed to MsgBox.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfOrderAgent
{
    /// <summary>
    /// Zusatzmodule (Liste, Auswahl, Demo, Aktivierung) und Registrierung der Software
    /// (Registrierungsmail, Lizenzschlüssel, Gutschein, PayPal).
    /// Die Antworten der Messagebox dazu stehen in Msg_Okay_Click (LoadSelModule, UpdateBWModule,
    /// RegisterModule, LicenceKey).
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Zusatzmodule

        // Hauptmenü "Module": BW_L_Module zeigt die Ansicht ModulRegistrierung und lädt DGV_Module.
        private void bt_ModulRegistirerung_Click(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync needs an idle worker: pressing the button again while BW_L_Module
            // still runs throws InvalidOperationException.
            BW_L_Module.RunWorkerAsync();
        }

        // Auswahl eines Moduls in DGV_Module (wie DGV_AA_Module_MouseUp).
        private void DGV_Module_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.IInputElement ie = e.MouseDevice.DirectlyOver;
            if (ie != null && ie is FrameworkElement)
            {
                var grid = sender as DataGrid;
                // SelModule only changes when exactly one row is selected. With no row or several
                // rows it keeps the last module's values, and the check below runs on those.
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count == 1)
                {
                    var dataRowView = grid.SelectedItem as DataRowView;
                    if (dataRowView != null)
                    {
                        // Writes into the current SelModule array, so that array must hold at
                        // least two elements here. A selected item that is no DataRowView gets a
                        // fresh array of ten instead.
                        SelModule[0] = dataRowView.Row.ItemArray[0].ToString();
                        SelModule[1] = dataRowView.Row.ItemArray[1].ToString();
                    }
                    else SelModule = new string[10];
                }

                // Only a first column that crypt.isItaDouble accepts loads a module. Otherwise the
                // else branch clears both labels and disables both buttons.
                if (crypt.isItaDouble(SelModule[0]) && SelModule[0] != null)
                {
                    // [4] "Vollversion"/"Demo-Version", [5] Laufzeit ("Demo n.initiiert" = nie gestartet)
                    SelModule = mdbconnect.get_SelModule(SelModule[0], ActiveCPUID);
                    DGV_Kunde_SelID4.Text = SelModule[0];
                    DGV_Kunde_SelFaName4.Text = SelModule[1];
                    // Die Demo lässt sich nur einmal starten, und nicht für eine Vollversion.
                    mod_DemoStart.IsEnabled = SelModule[5] == "Demo n.initiiert" && SelModule[4] != "Vollversion";
                    mod_Aktivieren.IsEnabled = true;
                }
                else
                {
                    DGV_Kunde_SelID4.Text = "";
                    DGV_Kunde_SelFaName4.Text = "";
                    mod_DemoStart.IsEnabled = false;
                    mod_Aktivieren.IsEnabled = false;
                }
            }
        }

        // 30-Tage-Demo des gewählten Moduls starten; "Okay" (UpdateBWModule) lädt die Liste neu.
        private void mod_DemoStart_Click(object sender, RoutedEventArgs e)
        {
            // The end is the local time now plus 30 days, with the time of day kept. The message
            // shows only the date part.
            DateTime DemoEnde = DateTime.Now.AddDays(30);
            // On failure the box gets an empty code, so no branch of Msg_Okay_Click matches and
            // Okay only closes the box.
            if (mdbconnect.set_DemoPeriode(SelModule[0], DemoEnde))
                MsgBox(0, 1, 1, "Die Demo des Moduls " + SelModule[1] + " läuft bis " + DemoEnde.ToString("dd.MM.yyyy") + ".", "UpdateBWModule");
            else
                MsgBox(0, 2, 1, "Die Demo konnte nicht gestartet werden!", "");
        }

        // Modul aktivieren aus dem Arbeitsauftrag (Reiter Zusatzmodule), wie in der Modulansicht.
        private void AA_Zusatz_Aktivieren_Click(object sender, RoutedEventArgs e)
        {
            mod_Aktivieren_Click(sender, e);
        }

        #endregion

        #region Registrierung

        /// <summary>
        /// Its DoWork handler calls ReportProgress, which a BackgroundWorker allows only when
        /// WorkerReportsProgress is set to true.
        /// </summary>
        readonly BackgroundWorker BW_SendRegisterMail = new BackgroundWorker();

        // Registrierungsanfrage mit den Register_*-Feldern und dem Hardware-Schlüssel an den Hersteller.
        private void bt_register_Click(object sender, RoutedEventArgs e)
        {
            string str = "Registrierung erbeten: \n\n";
            str += "Firma          : " + Register_Firma.Text + "\n";
            str += "Name           : " + Register_Name.Text + "\n";
            str += "Straße         : " + Register_Straße.Text + "\n";
            str += "PLZ / Ort      : " + Register_PLZ.Text + "\n";
            str += "Telefon        : " + Register_Telefon.Text + "\n";
            str += "E-Mail         : " + Register_Mail.Text + "\n";
            str += "Fax            : " + Register_Fax.Text + "\n";
            str += "HardwareID     : " + ActiveCPUID + "h\n";
            // The finished text travels as e.Argument, so DoWork reads no controls off the UI
            // thread.
            BW_SendRegisterMail.RunWorkerAsync(str);
        }

        // Senden und Warten auf crypt.MailWasSend wie BW_SendRegisterModMail_DoWork
        private void BW_SendRegisterMail_DoWork(object sender, DoWorkEventArgs e)
        {
            // Code 0 first shows the waiting box. ProgressChanged runs on the thread that started
            // the worker.
            BW_SendRegisterMail.ReportProgress(0);
            string[] An = new string[10];
            An[0] = "order@vendor.example";
            // Starts as true, so both an exception from SendMail and a wait that never sees
            // MailWasSend end in code 2.
            bool MailTimeOut = true;
            try
            {
                crypt.SendMail(An, mdbconnect.get_MailAbsender(), "Registrierung erbeten", (string)e.Argument, 0, new string[10]);
                // Polls crypt.MailWasSend up to 1000 times with 300 ms pauses, about 300 seconds
                // in all, and stops at the first true.
                for (int i = 0; i < 1000; i++)
                {
                    if (crypt.MailWasSend)
                    {
                        MailTimeOut = false;
                        break;
                    }
                    Thread.Sleep(300);
                }
            }
            catch (Exception ex)
            {
                crypt.FileWriteDebugging("Registrierungsmail: " + ex.Message);
            }
            if (MailTimeOut) BW_SendRegisterMail.ReportProgress(2); else BW_SendRegisterMail.ReportProgress(1);
        }

        /// <summary>
        /// Code 0 shows the waiting box, 1 the success box and 2 the failure box; any other code
        /// shows nothing.
        /// </summary>
        private void BW_SendRegisterMail_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 2)
            {
                MsgBox(0, 1, 1, "Die Registrierungsanfrage konnte nicht gesendet werden, prüfen Sie Ihre Internetverbindung\nund die E-Mail Einstellungen!");
            }
            if (e.ProgressPercentage == 1)
            {
                MsgBox(0, 1, 1, "Die Registrierungsanfrage wurde erfolgreich gesendet!");
            }
            if (e.ProgressPercentage == 0)
            {
                MsgBox(0, 4, 0, "Registrierungsanfrage wird gesendet, bitte warten...");
            }
        }

        // Lizenzschlüssel eingeben: MsgBox TabPage 4, "Registrieren" prüft ihn in Msg_Okay_Click (LicenceKey).
        private void bt_addLicenceKey_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the RichTextBox first means Msg_Okay_Click, which reads and trims its text,
            // never sees a key typed earlier.
            FreischaltKey.Document.Blocks.Clear();
            MsgBox(4, 0, 3, "", "LicenceKey");
        }

        // Gutscheincode prüfen: BW_CheckGutschein lädt die Datei des Codes vom Update-Server.
        private void bt_Licencecost_Click(object sender, RoutedEventArgs e)
        {
            // The code is read into RegisterGutscheinCode here on the UI thread before the worker
            // starts, because WPF controls may only be read on their own thread.
            RegisterGutscheinCode = Register_Fax_Copy.Text;
            BW_CheckGutschein.RunWorkerAsync();
        }

        private void bt_PayPal_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start(PayPalLink);
        }

        #endregion
    }
}
