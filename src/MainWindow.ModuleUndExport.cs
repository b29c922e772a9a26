/*
 * Runs the main window's background jobs as BackgroundWorker handlers: loading module, customer,
 * device and work-order tables through mdbconnect; downloading a module installer and an update
 * list over FTP; sending a module registration mail; and exporting work orders to Word documents.
 * Most workers follow one pattern. DoWork reports progress 0 so the UI-thread handler can hide
 * panels and clear the grid, then makes the blocking call and stores the result in a shared field
 * such as DT_Module, then reports 1 (or 2 on failure) so the handler binds the grid or shows a
 * message. RunWorkerCompleted re-enables the button that phase 0 disabled. A finished export
 * starts BW_TryToSendMail.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Windows.Documents;
using System.Threading;

namespace WpfOrderAgent
{
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Forms;


    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Hintergrundthreads
        /// <summary>
        /// Copies the settings that were loaded in the background into the settings controls. Slots
        /// 3 to 6 of BW_L_EinstellungenArray are flags compared case-sensitively with "true", so
        /// "True" leaves the box unchecked. The SSL flag from E_MailAbsender[6] is lowercased
        /// first, so "True" and "TRUE" both check it.
        /// </summary>
        private void BW_L_Einstellungen_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //Einstellungsparameter in Controls schreiben
            E_AA_PicSpeicherort.Text = BW_L_EinstellungenArray[0];
            E_DB_Speicherort.Text = BW_L_EinstellungenArray[1];
            E_AA_Zentrale.Text = BW_L_EinstellungenArray[2];
            if (BW_L_EinstellungenArray[3] == "true") E_Mail_OrderPicSend.IsChecked = true; else E_Mail_OrderPicSend.IsChecked = false;
            if (BW_L_EinstellungenArray[4] == "true") E_AA_AutoPicDelete.IsChecked = true; else E_AA_AutoPicDelete.IsChecked = false;
            if (BW_L_EinstellungenArray[5] == "true") E_DB_AutoBackuponClose.IsChecked = true; else E_DB_AutoBackuponClose.IsChecked = false;
            if (BW_L_EinstellungenArray[6] == "true") BV_AutoLogin.IsChecked = true; else BV_AutoLogin.IsChecked = false;

            // Only slots 1, 2, 3 and 5 of E_MailAbsender are copied to text boxes here; slot 6
            // drives the SSL box below.
            E_Mail_SMTP.Text = E_MailAbsender[1];
            E_Mail_AnzeigeName.Text = E_MailAbsender[2];
            E_Mail_MailAdresse.Text = E_MailAbsender[3];
            // The password box is emptied rather than filled, so a stored password is never shown
            // in the window.
            E_Mail_Passwort.Password = "";
            E_Mail_Port.Text = E_MailAbsender[5];
            if (E_MailAbsender[6].ToLower() == "true") E_Mail_SSL.IsChecked = true; else E_Mail_SSL.IsChecked = false;

            // This runs after slot 2 was written to the same box, so WorkOrderInterneMailAdresse
            // is the value that remains visible.
            E_AA_Zentrale.Text = WorkOrderInterneMailAdresse;
            // Clearing both documents before adding keeps repeated loads from stacking paragraphs;
            // each text is put in as one paragraph holding a single Run.
            E_Mail_Header.Document.Blocks.Clear();
            E_Mail_Footer.Document.Blocks.Clear();
            E_Mail_Header.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(E_MailHeader)));
            E_Mail_Footer.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(E_MailFooter)));
            E_Mail_Subject.Text = E_MailSubject;
        }
        /// <summary>
        /// The worker must have WorkerReportsProgress enabled, or ReportProgress throws. Phase 0
        /// lets the UI thread clear the grid before the query. The result goes into the shared
        /// DT_Module field, and phase 1 tells the UI thread to bind it.
        /// </summary>
        private void BW_L_Module_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_L_Module.ReportProgress(0);
            // This is the same field that BW_AA_Module_DoWork fills, so the contents come from
            // whichever of the two workers ran last.
            DT_Module = mdbconnect.get_VerfModule(ActiveCPUID);
            BW_L_Module.ReportProgress(1);
        }
        /// <summary>
        /// ProgressPercentage is used as a phase code here, not a percentage: 0 means the load is
        /// starting and 1 means DT_Module is ready.
        /// </summary>
        private void BW_L_Module_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                // AsDataView wraps the table, so the grid shows the rows just loaded.
                DGV_Module.ItemsSource = DT_Module.AsDataView();
            }
            if (e.ProgressPercentage == 0)
            {
                // Switches to the registration panel alone. The demo and activate buttons stay
                // disabled after the load, because completion re-enables only bt_Kunde.
                UnvisibleAllWindows();
                ModulRegistrierung.Visibility = Visibility.Visible;
                mod_DemoStart.IsEnabled = false;
                mod_Aktivieren.IsEnabled = false;
                bt_Kunde.IsEnabled = false;
                // Both DataContext and ItemsSource are nulled so that no rows from an earlier
                // query stay visible while the new one runs.
                DGV_Module.DataContext = null;
                DGV_Module.ItemsSource = null;
            }
        }
        /// <summary>
        /// Runs after DoWork ends, even if it threw, so bt_Kunde never stays disabled.
        /// </summary>
        private void BW_L_Module_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_Kunde.IsEnabled = true;
        }
        //Lade IT-Module für die vorhandenen Kundentermine
        private void BW_AA_Module_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same phases as the module list, but filled from get_VerfSelModule and bound to the
            // work-order module grid.
            BW_AA_Module.ReportProgress(0);
            DT_Module = mdbconnect.get_VerfSelModule(ActiveCPUID);
            BW_AA_Module.ReportProgress(1);
        }
        private void BW_AA_Module_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                DGV_AA_Module.ItemsSource = DT_Module.AsDataView();
                // Phase 0 hid the extra-module panel, so an empty result keeps it hidden; it is
                // shown only when at least one row arrived.
                if (DGV_AA_Module.Items.Count > 0) AA_ZusatzModul.Visibility = Visibility.Visible;
            }
            if (e.ProgressPercentage == 0)
            {
                AA_ZusatzModul.Visibility = Visibility.Hidden;
                bt_Kunde.IsEnabled = false;
                DGV_AA_Module.DataContext = null;
                DGV_AA_Module.ItemsSource = null;
                // Both module action buttons start disabled and are not re-enabled by this
                // worker's completion.
                AA_Zusatz_Aktivieren.IsEnabled = false;
                AA_Zusatz_ModulStart.IsEnabled = false;
            }
        }
        /// <summary>
        /// Re-enables bt_Kunde, which phase 0 disabled.
        /// </summary>
        private void BW_AA_Module_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_Kunde.IsEnabled = true;
        }
        //Logikmodul herunterladen
        private void BW_Download_Module_DoWork(object sender, DoWorkEventArgs e)
        {
            // Phase 0 shows the waiting message. The download happens only when crypt.isItaDouble
            // accepts SelModule[0]. Otherwise nothing is fetched, and completion reports an error,
            // unless a file of that name is already in Temp.
            BW_Download_Module.ReportProgress(0);
            //Ist Modul Verfügbar und Update bzw. Demo möglich?
            if (crypt.isItaDouble(SelModule[0]))
            {
                //Download Ordner für Installationsdatei anlegen wenn noch nicht vorhanden
                FTP ftp = new FTP();
                // Creates the Temp folder, which the download target and the completion check both
                // expect.
                if (!Directory.Exists(workingDir2 + @"\Temp")) Directory.CreateDirectory(workingDir2 + @"\Temp");
                //Update Laden
                ftp.Download(workingDir2 + @"\Temp", SelModule[6], "");
            }
            // Phase 1 has no handling; the outcome is judged in RunWorkerCompleted.
            BW_Download_Module.ReportProgress(1);
        }
        private void BW_Download_Module_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Intentionally empty: the result is handled in RunWorkerCompleted.
            if (e.ProgressPercentage == 1)
            {
            }
            if (e.ProgressPercentage == 0)
            {
                // Shows a waiting message that stays until HideMsgBox runs on success.
                MsgBox(0, 4, 0, "Update wird Heruntergeladen, bitte warten...");
            }
        }
        private void BW_Download_Module_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Success is judged by the installer file named SelModule[6] being in Temp, not by the
            // download call's return value.
            if (System.IO.File.Exists(workingDir2 + @"\Temp\" + SelModule[6]))
            {
                HideMsgBox();
                // Hides the wait message first, then hands the downloaded file's path to OpenFile.
                OpenFile(workingDir2 + @"\Temp\" + SelModule[6]);
            }
            else MsgBox(0, 2, 1, "Es ist ein Fehler beim Download des Updates aufgetreten,\nBitte stellen Sie sicher das eine Internetverbindung besteht!");
        }
        //Logikmodule auf Updates prüfen
        private void BW_CheckUpdates_Module_DoWork(object sender, DoWorkEventArgs e)
        {
            // Phase 0 shows the wait message and disables the button. The result is reported as
            // phase 1 if the database accepted the update list, and as phase 2 for any failure:
            // the download failed, the file is missing, the file is empty, or set_ModulUpdates
            // returned false.
            BW_CheckUpdates_Module.ReportProgress(0);
            //Download XML File mit Updateversionen
            FTP ftp = new FTP();
            //Download Ordner für Installationsdatei anlegen wenn noch nicht vorhanden
            if (!Directory.Exists(workingDir2 + @"\Temp")) Directory.CreateDirectory(workingDir2 + @"\Temp");
            //Update Laden
            bool geladen = ftp.Download(workingDir2 + @"\Temp", "Modul.xml", "");
            //XML-File laden, eine alte Datei aus einem früheren Download zählt nicht
            if (geladen && File.Exists(workingDir2 + @"\Temp\Modul.xml"))
            {
                // Without a resolver, XmlDocument does not fetch external entities or DTDs
                // referenced by the downloaded file.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                // A zero-length file would make Load throw, so it is checked first and counted as
                // a failure.
                FileInfo fi = new FileInfo(workingDir2 + @"\Temp\Modul.xml");
                //Datei auf größe 0 prüfen
                if (fi.Length != 0)
                {
                    xmlDoc.Load(workingDir2 + @"\Temp\Modul.xml");
                    // Eight fields per module are stored in blocks of 1000 slots: field f of
                    // record k sits at k + f*1000. The XML is expected to hold elements L0 to L249
                    // for field 0, L1000 to L1249 for field 1, and so on up to L7249.
                    string[] ModUpdatingArray = new string[10000];
                    int arraypos = 0;
                    //XML Node mit Modul Infos laden
                    for (int i = 0; i < 250; i++)
                    {
                        // Example: for i = 3 the loop reads L3, L1003, up to L7003, and stores
                        // them in slots 3, 1003, up to 7003. Because the loop stops at the first
                        // gap, arraypos always equals i.
                        XmlNode node = xmlDoc.SelectSingleNode("/root/L" + i);
                        XmlNode node1 = xmlDoc.SelectSingleNode("/root/L" + Convert.ToString(i + 1000));
                        XmlNode node2 = xmlDoc.SelectSingleNode("/root/L" + Convert.ToString(i + 2000));
                        XmlNode node3 = xmlDoc.SelectSingleNode("/root/L" + Convert.ToString(i + 3000));
                        XmlNode node4 = xmlDoc.SelectSingleNode("/root/L" + Convert.ToString(i + 4000));
                        XmlNode node5 = xmlDoc.SelectSingleNode("/root/L" + Convert.ToString(i + 5000));
                        XmlNode node6 = xmlDoc.SelectSingleNode("/root/L" + Convert.ToString(i + 6000));
                        XmlNode node7 = xmlDoc.SelectSingleNode("/root/L" + Convert.ToString(i + 7000));
                        // A record is taken only when all eight fields exist. The first incomplete
                        // record ends the scan, so any records after it are ignored.
                        if (node != null && node1 != null && node2 != null && node3 != null && node4 != null && node5 != null && node6 != null && node7 != null)
                        {
                            ModUpdatingArray[arraypos] = node.InnerText;
                            ModUpdatingArray[arraypos + 1000] = node1.InnerText;
                            ModUpdatingArray[arraypos + 2000] = node2.InnerText;
                            ModUpdatingArray[arraypos + 3000] = node3.InnerText;
                            ModUpdatingArray[arraypos + 4000] = node4.InnerText;
                            ModUpdatingArray[arraypos + 5000] = node5.InnerText;
                            ModUpdatingArray[arraypos + 6000] = node6.InnerText;
                            ModUpdatingArray[arraypos + 7000] = node7.InnerText;
                            arraypos++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    //Datenbank aktualisieren
                    if (mdbconnect.set_ModulUpdates(ModUpdatingArray)) BW_CheckUpdates_Module.ReportProgress(1); else BW_CheckUpdates_Module.ReportProgress(2);
                }
                else BW_CheckUpdates_Module.ReportProgress(2);
            }
            else BW_CheckUpdates_Module.ReportProgress(2);
        }
        /// <summary>
        /// Phase 2 reports failure and phase 1 reports success; phase 0 shows the wait message and
        /// disables the check button until completion.
        /// </summary>
        private void BW_CheckUpdates_Module_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 2)
            {
                MsgBox(0, 2, 1, "Es konnten keine Updates geprüft werden!");
            }

            if (e.ProgressPercentage == 1)
            {
                // The extra "UpdateBWModule" argument is passed only on success.
                MsgBox(0, 1, 1, "Es wurde erfolgreich nach Updates gesucht,\nIhre Datenbank wurde aktualisiert!", "UpdateBWModule");
            }

            if (e.ProgressPercentage == 0)
            {
                // An empty message is issued before the wait message, the same way the
                // registration mail handler does it.
                MsgBox(0, 1, 1, "");
                MsgBox(0, 4, 0, "Update werden geprüft, bitte warten...");
                mod_CheckUpdate.IsEnabled = false;
            }
        }
        /// <summary>
        /// Runs however DoWork ended, including by exception, so the check button is always usable
        /// again.
        /// </summary>
        private void BW_CheckUpdates_Module_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mod_CheckUpdate.IsEnabled = true;
        }
        //Sende Registriermail für das gewählte Modul mit Freischaltungzeile als Mail-Payload
        private void BW_SendRegisterModMail_DoWork(object sender, DoWorkEventArgs e)
        {
            // Phase 0 shows the wait message. The mail goes to the two CC slots: a fixed address
            // and ActiveUser[7], the user the success message names as receiving the copy. The
            // other slots and the attachment array stay null.
            BW_SendRegisterModMail.ReportProgress(0);
            string[] AtcMail = new string[10];
            string[] CCMail = new string[10];
            CCMail[0] = "order@vendor.example";
            CCMail[1] = ActiveUser[7];
            // The body has a readable part, then the "M2M" marker line, then the output of
            // crypt.EncryptMessage over the module name and ActiveCPUID, separated by a newline.
            string str = "Freischaltschlüssel erbeten: \n\n";
            str += "Modul          : " + SelModule[1] + "\n";
            str += "HardwareID     : " + ActiveCPUID + "h\n";
            str += "\n\n";
            str += "* Diese E-Mail wurde vom \"WorkOrder Agent\" generiert und versendet,\n";
            str += "  Copyright Example Software, \n  http://www.vendor.example/index.php/digitaler-arbeitsauftrag.html";
            str += "\n\nM2M\n";
            str += crypt.EncryptMessage(SelModule[1] + "\n" + ActiveCPUID, false);
            // The sender data comes fresh from mdbconnect.get_MailAbsender. Completion is
            // signalled through crypt.MailWasSend, which the loop below polls.
            crypt.SendMail(CCMail, mdbconnect.get_MailAbsender(), "ModulFreischaltung erbeten", str, 0, AtcMail);
            bool MailTimeOut = true;
            // Polls up to 1000 times at 300 ms, so the worker waits at most about 300 seconds
            // before reporting a timeout (phase 2).
            for (int i = 0; i < 1000; i++)
            {
                if (crypt.MailWasSend)
                {
                    MailTimeOut = false;
                    break;
                }
                System.Threading.Thread.Sleep(300);
            }
            if (MailTimeOut)
                BW_SendRegisterModMail.ReportProgress(2);
            else
                BW_SendRegisterModMail.ReportProgress(1);
        }
        /// <summary>
        /// Phase 2 is a timeout, phase 1 confirms the send and names the copy recipient, and phase
        /// 0 shows the wait message.
        /// </summary>
        private void BW_SendRegisterModMail_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 2)
            {
                MsgBox(0, 1, 1, "Die Registrierungsanfrage konnte nicht gesendet werden, prüfen Sie Ihre Internetverbindung!");
            }
            if (e.ProgressPercentage == 1)
            {
                MsgBox(0, 1, 1, "Die Registrierungsanfrage wurde erfolgreich gesendet!\n\nEine Kopie der Anfrage wurde an " + ActiveUser[7] + " gesendet!");
            }
            if (e.ProgressPercentage == 0)
            {
                MsgBox(0, 1, 1, "");
                MsgBox(0, 4, 0, "Registrierungsanfrage wird gesendet, bitte warten...");
                
            }
        }
        /// <summary>
        /// Nothing to restore: this worker disables no control.
        /// </summary>
        private void BW_SendRegisterModMail_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }
        //Lade Kunden für Kundentermine-Übersicht
        private void BW_KundenPreview_DoWork(object sender, DoWorkEventArgs e)
        {
            // Loads customers matching FilterString_Kunden into DT_Kunden between phase 0 (switch
            // to the overview and clear) and phase 1 (bind).
            BW_KundenPreview.ReportProgress(0);
            DT_Kunden = mdbconnect.get_Kunden(FilterString_Kunden);
            BW_KundenPreview.ReportProgress(1);
        }
        private void BW_KundenPreview_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                // The columns are autosized after binding, so they fit the rows just loaded.
                DGV_Kunden.ItemsSource = DT_Kunden.AsDataView();
                Autosize_DGV_Kunden();
            }
            if (e.ProgressPercentage == 0)
            {
                UnvisibleAllWindows();
                Kunde_Übersicht.Visibility = Visibility.Visible;
                bt_Kunde.IsEnabled = false;
                DGV_Kunden.DataContext = null;
                DGV_Kunden.ItemsSource = null;
            }
        }
        private void BW_KundenPreview_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_Kunde.IsEnabled = true;
        }
        //Lade Kundendevices wechsel zur bt_Devices Ansicht
        private void BW_KundenDevices_DoWork(object sender, DoWorkEventArgs e)
        {
            // Loads the devices of Active_Kunde, filtered by FilterString_KundenDevices, into
            // DT_KundenDevices.
            BW_KundenDevices.ReportProgress(0);
            DT_KundenDevices = mdbconnect.get_KundenDevices(FilterString_KundenDevices, Active_Kunde);
            BW_KundenDevices.ReportProgress(1);
        }
        private void BW_KundenDevices_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                // The same table feeds both the work-order device grid and the device view grid,
                // each through its own DataView.
                DGV_AA_KundenDevice.ItemsSource = DT_KundenDevices.AsDataView();
                DGV_KundenDevice.ItemsSource = DT_KundenDevices.AsDataView();
                Autosize_DGV_KundenDevices();
                Autosize_DGV_AA_KundenDevice();
            }
            if (e.ProgressPercentage == 0)
            {
                // While a work order is active, phase 0 neither switches views nor clears a grid,
                // so the work-order screen stays in place. Phase 1 then refreshes both grids.
                if (!Arbeitsauftrag_Aktiv)
                {
                    UnvisibleAllWindows();
                    Kunde_Devices.Visibility = Visibility.Visible;
                    // bt_Devices stays disabled until completion, which runs even if the query
                    // threw.
                    bt_Devices.IsEnabled = false;
                    DGV_KundenDevice.DataContext = null;
                    DGV_KundenDevice.ItemsSource = null;
                }
            }
        }
        private void BW_KundenDevices_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_Devices.IsEnabled = true;
        }
        //Lade Arbeitsaufträge für Kunden und starte Arbeitsauftrag falls kein Auftrag vorliegts
        private void BW_WorkOrderPreview_DoWork(object sender, DoWorkEventArgs e)
        {
            // Loads the work orders of Active_Kunde. Phase 0 shows the preview panel with an empty
            // grid; phase 1 binds it.
            BW_WorkOrderPreview.ReportProgress(0);
            DT_WorkOrder = mdbconnect.get_WorkOrder(Active_Kunde);
            BW_WorkOrderPreview.ReportProgress(1);
        }
        private void BW_WorkOrderPreview_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                DGV_WorkOrderPreview.ItemsSource = DT_WorkOrder.AsDataView();
                Autosize_DGV_Kunden();
                //Es sind keine Arbeitsaufträge vorhanden, sofort den Arbeitsauftrag_Form öffnen
                if (DT_WorkOrder.Rows.Count == 0)
                {
                    Öffne_Arbeitsauftrag();
                }
            }
            if (e.ProgressPercentage == 0)
            {
                UnvisibleAllWindows();
                DGV_WorkOrderPreview.Visibility = Visibility.Visible;
                Kunde_WorkerOrderPreview.Visibility = Visibility.Visible;
                DGV_WorkOrderPreview.DataContext = null;
                DGV_WorkOrderPreview.ItemsSource = null;
            }
        }
        private void BW_WorkOrderPreview_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // bt_Kunde is re-enabled here even though this worker's phase 0 does not disable it.
            bt_Kunde.IsEnabled = true;
        }

        //Erstellt die ausgewählten Word-Arbeitsaufträge. 
        //Anschließend wird der Datensatz in der Datenbank auf ExportGeneriert gesetzt 
        //Das Datum des Exportes wird unter ExportAm geschrieben
        private void BW_Export_DoWork(object sender, DoWorkEventArgs e)
        {
            // For each work order in the export list, fills a Word template, saves it as
            // Temp\Export_{id}.doc, and deletes the signature image. The record is then marked
            // generated only if that file exists and both start and end (slots 12 to 15) pass
            // crypt.isItaDatetime. Visible = false keeps Word hidden and enables the save-and-quit
            // branch.
            bool Visible = false;

            //Exportiere ausgewählte Arbeitsaufträge in Worddokumente
            string[] ExportString = new string[9999];
            // KundenDetails is replaced by the database result. Only slots 0 to 4 are read: slot 0
            // as the lookup key and slots 1 to 4 for the customer bookmarks.
            string[] KundenDetails = new string[99];
            string[] WordTemplate = new string[9999];
            string[] ArbeitsauftragArray = new string[9999];
            //Determine all Work Orders with Property Export_Int = 1
            ExportString = mdbconnect.Get_WorkOrder_ExportList();
            //Generate Word Documents, Update Property Export("AA_ID")=1 "Exportiert=True" and "ExportAm=Date"
            for (int i = 0; i < 999; i++)
            {
                // ExportString holds order IDs in slots 0 to 998 and the matching customer key at
                // i + 1000. The first null ID ends DoWork normally, so completion sees no error
                // and starts mail sending.
                if (ExportString[i] == null) return;
                //Load Details for actual Order 
                KundenDetails[0] = ExportString[i + 1000];
                // The customer key is placed in slot 0 before the call, and the returned array
                // replaces KundenDetails.
                KundenDetails = mdbconnect.get_KundenDetails(KundenDetails);
                WordTemplate = mdbconnect.Get_WorkOrder_TempTätigkeit(ExportString[i]);
                // The detail slots used below are 1, 2, 4, 5, 6, 7 and 12 to 16; each appears at
                // the bookmark it fills.
                ArbeitsauftragArray = mdbconnect.Get_WorkOrder_Details(ExportString[i]);
                // Open Instance of MS Word
                object oTrue = true;
                Microsoft.Office.Interop.Word.Document oWordDoc = null;
                // Each order gets its own Word instance and a new document based on
                // ExportVorlage.doc in workingDir2. The instance is closed either after saving or
                // in the catch block.
                object oTemplateName = workingDir2 + @"\ExportVorlage.doc";
                object oVisible = false;
                object oDocType = 0;
                object oMissing = System.Reflection.Missing.Value;
                Microsoft.Office.Interop.Word.Application oWord = new Microsoft.Office.Interop.Word.Application();
                try
                {
                //Neues Worddokument aus der Vorlage erstellen
                oWordDoc = oWord.Documents.Add(ref oTemplateName, ref oVisible, ref oDocType, ref oTrue);
                //Sichtbarkeit von Word setzen
                oWord.Visible = Visible;
                //Dokument für Formularfüllung aktivieren.
                oWordDoc.Activate();
                #region Fill Word Bookmarks
                //---------------------------------------
                //    F I L L  -   F O R M S  
                //---------------------------------------
                Microsoft.Office.Interop.Word.Bookmark oBookmark;
                Microsoft.Office.Interop.Word.Range oRange;
                // Each bookmark is filled only if the template defines it, so a missing bookmark
                // is skipped without error. Setting Range.Text replaces the bookmark's content.
                if (oWordDoc.Bookmarks.Exists("Supporter"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Supporter";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    // The supporter is shown as ActiveUser[4] and ActiveUser[5] joined by a space;
                    // ActiveUser[7] fills the mail bookmark.
                    oRange.Text = ActiveUser[4] + " " + ActiveUser[5];
                }

                if (oWordDoc.Bookmarks.Exists("Supporter_Mail"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Supporter_Mail";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = ActiveUser[7];
                }
                if (oWordDoc.Bookmarks.Exists("AA_Start_Datum"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "AA_Start_Datum";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = ArbeitsauftragArray[12];
                }
                if (oWordDoc.Bookmarks.Exists("AA_Start_Zeit"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "AA_Start_Zeit";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = ArbeitsauftragArray[13];
                }
                if (oWordDoc.Bookmarks.Exists("Kunde_Firma"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Kunde_Firma";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = KundenDetails[1];
                }
                if (oWordDoc.Bookmarks.Exists("Kunde_Name"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Kunde_Name";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = KundenDetails[2];
                }
                if (oWordDoc.Bookmarks.Exists("Kunde_Strasse"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Kunde_Strasse";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = KundenDetails[3];
                }
                if (oWordDoc.Bookmarks.Exists("Kunde_PLZ"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Kunde_PLZ";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = KundenDetails[4];
                }
                if (oWordDoc.Bookmarks.Exists("Anfahrt"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Anfahrt";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    // Appends "x" to the count, so "2" becomes "2x".
                    oRange.Text = ArbeitsauftragArray[5] + "x";
                }
                if (oWordDoc.Bookmarks.Exists("Arbeitszeit"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Arbeitszeit";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    string ArbeitszeitText = "";
                    // Example: slot 4 = "2", the same start and end day, times 08:00 and 12:00,
                    // slot 6 = "0.5" and slot 16 = "3.5" give "2x 08:00 - 12:00 -0.5h (3.5h)".
                    // With slot 4 = "1" the prefix is dropped. With different days, each time is
                    // preceded by its day. With slot 6 = "0" the minus part is omitted.
                    if (ArbeitsauftragArray[4] != "1") ArbeitszeitText = ArbeitsauftragArray[4] + "x ";
                    if (ArbeitsauftragArray[12] == ArbeitsauftragArray[14]) ArbeitszeitText = ArbeitszeitText + ArbeitsauftragArray[13] + " - " + ArbeitsauftragArray[15];
                    else ArbeitszeitText = ArbeitszeitText + ArbeitsauftragArray[12] + " " + ArbeitsauftragArray[13] + " - " + ArbeitsauftragArray[14] + " " + ArbeitsauftragArray[15];
                    if (ArbeitsauftragArray[6] != "0") ArbeitszeitText = ArbeitszeitText + " -" + ArbeitsauftragArray[6] + "h (";
                    else ArbeitszeitText = ArbeitszeitText + " (";
                    oRange.Text = ArbeitszeitText + ArbeitsauftragArray[16] + "h)";
                }
                if (oWordDoc.Bookmarks.Exists("Taetigkeit"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Taetigkeit";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    // The activity text is fetched again from the database and converted by
                    // crypt.ConvertTätigkeitToString.
                    oRange.Text = crypt.ConvertTätigkeitToString(mdbconnect.Get_WorkOrder_TempTätigkeit(ExportString[i]));
                }
                if (oWordDoc.Bookmarks.Exists("Material"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Material";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = ArbeitsauftragArray[2];
                }
                if (oWordDoc.Bookmarks.Exists("Bemerkung"))
                {
                    oBookmark = null;
                    oRange = null;
                    object oValue1 = "Bemerkung";
                    oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                    oRange = oBookmark.Range;
                    oRange.Text = ArbeitsauftragArray[1];
                }
                // The cost label and the cost value are written only when slot 7 is not "0";
                // otherwise the template's own text stays there.
                if (ArbeitsauftragArray[7] != "0")
                {
                    if (oWordDoc.Bookmarks.Exists("KostenLabel"))
                    {
                        oBookmark = null;
                        oRange = null;
                        object oValue1 = "KostenLabel";
                        oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                        oRange = oBookmark.Range;
                        oRange.Text = "Vorleistung";
                    }
                    if (oWordDoc.Bookmarks.Exists("Kosten"))
                    {
                        oBookmark = null;
                        oRange = null;
                        object oValue1 = "Kosten";
                        oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                        oRange = oBookmark.Range;
                        oRange.Text = "zzgl. " + ArbeitsauftragArray[7] + "h";
                    }
                }
                // The signature image Temp\Unterschrift{id}.jpg is embedded, not linked, so the
                // saved document does not depend on the file. Scale values are percentages of the
                // original size, 24% high and 30% wide.
                if (System.IO.File.Exists(workingDir2 + @"\Temp\Unterschrift" + ExportString[i] + ".jpg"))
                {
                    if (oWordDoc.Bookmarks.Exists("Unterschrift"))
                    {
                        oBookmark = null;
                        oRange = null;
                        object oValue1 = "Unterschrift";
                        oBookmark = oWordDoc.Bookmarks.Item(ref oValue1);
                        oRange = oBookmark.Range;
                        string sysTextpath = workingDir2 + @"\Temp\Unterschrift" + ExportString[i] + ".jpg";
                        object olinkToFile = false;
                        object osaveWithDocument = true;
                        Microsoft.Office.Interop.Word.InlineShape picloc = oRange.InlineShapes.AddPicture(sysTextpath, ref olinkToFile, ref osaveWithDocument, ref oMissing);
                        picloc.ScaleHeight = (float)24.00;
                        picloc.ScaleWidth = (float)30.00;
                    }
                }
                #endregion
                #region Generate Workorder   
                //Save generated Word File und clean up
                if (!Visible)
                {
                    //Word Dokument mit den gegebenene Daten als Export_AA_ID.doc im Temp Ordner speichern
                    object sFilename = workingDir2 + @"\Temp\Export_" + ExportString[i] + ".doc";
                    // Saves in the binary .doc format.
                    object oFileFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument; //Wichtig für Bitmap im Dokument
                    object oLockComments = false;
                    oWordDoc.SaveAs(ref sFilename, ref oFileFormat, ref oLockComments, ref oMissing, ref oMissing, ref oMissing,
                    ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
                    ////neues Dokument schließen
                    ((Microsoft.Office.Interop.Word._Application)oWord).Quit(ref oLockComments, ref oMissing, ref oMissing);
                    // Quit receives false for saving changes, which is harmless because the
                    // document was just saved. The signature file is deleted only after a
                    // successful save, so after a failure it stays for the next run.
                    oWord = null;
                    //evt. generierte Unterschriftendateien löschen
                    if (System.IO.File.Exists(workingDir2 + @"\Temp\Unterschrift" + ExportString[i] + ".jpg")) System.IO.File.Delete(workingDir2 + @"\Temp\Unterschrift" + ExportString[i] + ".jpg");
                }
                #endregion
                }
                catch
                {
                    //Bei einem Fehler das unsichtbare Word ohne Speichern beenden, der Fehler geht an RunWorkerCompleted
                    object oSaveChanges = false;
                    // Closes the hidden Word instance without saving, then rethrows.
                    // BackgroundWorker hands the exception to RunWorkerCompleted as e.Error, and
                    // orders after the failed one are not processed.
                    if (!Visible && oWord != null) ((Microsoft.Office.Interop.Word._Application)oWord).Quit(ref oSaveChanges, ref oMissing, ref oMissing);
                    throw;
                }
                #region Update BeldaVik Property - Export_AA_ID.doc has been generated
                //PropertyExportGenerated für diesen Arbeitsauftrag in der Datenbank auf true setzen
                //evt. generiertes Exportfile von AA M. Exportiert=0 in der Datenbak vorhanden?
                if (System.IO.File.Exists(workingDir2 + @"\Temp\Export_" + ExportString[i] + ".doc"))
                {
                    //und auch erkannte alle Daten als Datum formatiert
                    if (crypt.isItaDatetime(ArbeitsauftragArray[12] + " " + ArbeitsauftragArray[13]) && crypt.isItaDatetime(ArbeitsauftragArray[14] + " " + ArbeitsauftragArray[15])) mdbconnect.Update_AA_ExportGenerated(ExportString[i]);
                }
                #endregion
            }
        }
        /// <summary>
        /// Left empty: the export worker never reports progress.
        /// </summary>
        private void BW_Export_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// A failed export shows its message and stops, so no mails are sent. Otherwise
        /// BW_TryToSendMail is started, and the IsBusy check avoids the exception RunWorkerAsync
        /// throws on a worker that is already running.
        /// </summary>
        private void BW_Export_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MsgBox(0, 2, 1, "Der Export der Arbeitsaufträge ist fehlgeschlagen:\n" + e.Error.Message, "");
                return;
            }
            //Versende Mails für Arbeitsaufträge welche im Hintergrund bereits mit Word exportiert wurden 
            if (!BW_TryToSendMail.IsBusy) BW_TryToSendMail.RunWorkerAsync();
        }
        #endregion
    }
}
