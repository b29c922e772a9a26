/*
 * Runs the window's background jobs for the queued work-order mails, the monthly mileage report
 * and the user list, and sizes the columns of several data grids. Each job follows the
 * BackgroundWorker split. DoWork calls the database and mail helpers off the UI thread and reaches
 * controls only through ReportProgress codes, which the matching ProgressChanged handler turns
 * into message boxes or grid bindings. RunWorkerCompleted then restores buttons, icons or the
 * retry timer. The mail job and its completion handler share the TryToSendaMail and
 * ManSendMailStart fields, which decide whether the timer retries later and whether the user sees
 * result messages.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Word = Microsoft.Office.Interop.Word;

namespace WpfOrderAgent
{
    public partial class MainWindow
    {
        /// <summary>
        /// Works through the mail queue in order. Each order's exported Word file goes to the
        /// internal address and, when flagged, to the customer; the run stops at the first order
        /// that cannot be sent, so that order stays queued. The list from
        /// Get_WorkOrder_MailSendList is read in parallel blocks: index i holds the order id,
        /// i+1000 the customer key and i+2000 the customer-mail flag, and a null id ends the list.
        /// If TryToSendaMail is still true after the run, RunWorkerCompleted restarts the retry
        /// timer.
        /// </summary>
        private void BW_TryToSendMail_DoWork(object sender, DoWorkEventArgs e)
        {
            // Progress 0 is raised before anything else so the UI thread stops the retry timer and
            // shows the active mail icon while this run lasts.
            BW_TryToSendMail.ReportProgress(0);
            if (crypt.CheckInternet())
            {
                string[] WorkOrder_MailSendList = mdbconnect.Get_WorkOrder_MailSendList();
                // A null first id means the queue is empty; TryToSendaMail false lets the
                // completion handler hide the icon and stop the timer instead of retrying.
                if (WorkOrder_MailSendList[0] == null)
                {
                    if (ManSendMailStart) BW_TryToSendMail.ReportProgress(3);
                    TryToSendaMail = false;
                }
                else
                {
                    // The 999 bound keeps i inside the 1000-wide first block of the list. With ids
                    // at 0 and 1 and null at 2, orders 0 and 1 are handled and the loop ends at i
                    // = 2 with TryToSendaMail false.
                    for (int i = 0; i < 999; i++)
                    {
                        if (WorkOrder_MailSendList[i] == null)
                        {
                            if (ManSendMailStart) BW_TryToSendMail.ReportProgress(3);
                            TryToSendaMail = false;
                            break;
                        }
                        bool send_ok = false;
                        // Without the exported .doc file the order is not sent. The run stops here
                        // with TryToSendaMail true so the timer tries again later, and no progress
                        // message is raised.
                        if (File.Exists(workingDir2 + "\\Temp\\Export_" + WorkOrder_MailSendList[i] + ".doc"))
                        {
                            string[] KundenDetails = new string[99];
                            // Slot 0 always holds the exported document and slots 1 to 99 take the
                            // project photos; the first null marks the end of the attachments.
                            string[] AttachedArray = new string[100];
                            KundenDetails[0] = WorkOrder_MailSendList[i + 1000];
                            // Kundendaten holen ...
                            string[] Kunde = mdbconnect.get_KundenDetails(KundenDetails);
                            AttachedArray[0] = workingDir2 + "\\Temp\\Export_" + WorkOrder_MailSendList[i] + ".doc";
                            if (E_MailZentrale_mitProjektBilder)
                            {
                                string[] PhotoFileArray = new string[10];
                                string[] AAArray = new string[10];
                                AAArray[0] = WorkOrder_MailSendList[i];
                                string[] FileAttachedArray = mdbconnect.get_PhotoFiles(Kunde, PhotoFileArray, AAArray, "getOrder");
                                // Copies the photo paths one slot behind the document, stopping at
                                // the first null or after 99 photos. With three photos they land
                                // in slots 1, 2 and 3, and slot 4 stays null.
                                for (int k = 1; k < 100 && FileAttachedArray[k - 1] != null; k++)
                                {
                                    AttachedArray[k] = FileAttachedArray[k - 1];
                                }
                            }

                            string[] to_ = new string[10];
                            to_[0] = WorkOrderInterneMailAdresse;
                            string[] Detail_StringArray = mdbconnect.Get_WorkOrder_Details(WorkOrder_MailSendList[i]);
                            // The internal body lists customer name and number, the creator from
                            // ActiveUser[4] and [5], break, extra hours, staff, travel, working
                            // time, hourly rate, cost, remarks, material and the internal remark,
                            // followed by the activity list.
                            string Body = "Arbeitsauftrag für : " + Kunde[1] + " (" + Kunde[2] + ")\n\n";
                            Body = Body + "Ersteller          : " + ActiveUser[4] + " " + ActiveUser[5] + "\n";
                            Body = Body + "Pause              : " + Detail_StringArray[6] + "h\n";
                            Body = Body + "zzgl               : " + Detail_StringArray[7] + "h\n\n";
                            Body = Body + "Mitarbeiter        : " + Detail_StringArray[4] + "\n\n";
                            // Kunde[8] and Kunde[9] are printed with their dot replaced by a
                            // comma, the German decimal form: a travel charge of "25.00" with
                            // count 2 shows as "2x 25,00€".
                            Body = Body + "Anfahrt            : " + Detail_StringArray[5] + "x " + Kunde[8].Replace('.', ',') + "€\n";
                            Body = Body + "Arbeitszeit        : " + Detail_StringArray[12] + " " + Detail_StringArray[13] + " - " + Detail_StringArray[14] + " " + Detail_StringArray[15] + ", (" + Detail_StringArray[16] + "h)\n";
                            Body = Body + "Stundensatz        : " + Kunde[9].Replace('.', ',') + "€/h netto\n";
                            Body = Body + "Kosten             : " + Convert.ToDouble(Detail_StringArray[17]).ToString("0.00") + " € netto (zzgl. Material)\n";
                            Body = Body + "Bemerkung          : " + Detail_StringArray[1] + "\n\n";
                            Body = Body + "zzgl. Material     : " + Detail_StringArray[2] + "\n";
                            Body = Body + "int. Bemerkung     : " + Detail_StringArray[3] + "\n\n";
                            Body = Body + "Tätigkeiten:\n";
                            Body = Body + "------------\n";
                            Body = Body + crypt.ConvertTätigkeitToString(mdbconnect.Get_WorkOrder_TempTätigkeit(WorkOrder_MailSendList[i]));
                            Body = Body + "\n\n";
                            Body = Body + "* Diese E-Mail wurde vom \"dorratec-WorkOrder Agent\" generiert und versendet,\n";
                            Body = Body + "  Copyright dorratec IT-Solutions Berlin, Inh. Max Mustermann, \n  http://workorder-agent.example/index.php/digitaler-arbeitsauftrag.html";
                            // SendMail gets the recipient array, the sender data from
                            // get_MailAbsender, the customer as subject and the attachment array.
                            // Its outcome is only seen through crypt.MailWasSend, which is polled
                            // below.
                            crypt.SendMail(to_, mdbconnect.get_MailAbsender(), Kunde[1] + " (" + Kunde[2] + ")", Body, 0, AttachedArray);

                            bool MailNotSend = true;
                            // Polls the flag every 300 ms for at most 1000 rounds, so the worker
                            // waits up to about 300 seconds before treating the mail as not sent.
                            for (int j = 0; j < 1000; j++)
                            {
                                if (crypt.MailWasSend)
                                {
                                    MailNotSend = false;
                                    break;
                                }
                                Thread.Sleep(300);
                            }

                            if (!MailNotSend) send_ok = true;

                            // The customer copy is only attempted after the internal mail went out
                            // and when the flag at i+2000 reads "true" in any letter case. The
                            // flag entry must not be null, since ToLower is called on it.
                            if (WorkOrder_MailSendList[i + 2000].ToLower() == "true" && !MailNotSend)
                            {
                                to_ = new string[10];
                                // Kunde[6] is used as the customer's recipient address.
                                to_[0] = Kunde[6];
                                // A fresh attachment array is built because the customer copy
                                // takes its photos from get_PhotoFilesSendMail, whatever
                                // E_MailZentrale_mitProjektBilder says, instead of from the
                                // internal photo selection.
                                AttachedArray = new string[100];
                                AttachedArray[0] = workingDir2 + "\\Temp\\Export_" + WorkOrder_MailSendList[i] + ".doc";
                                string[] PhotoFileArray2 = new string[10];
                                string[] AAArray2 = new string[10];
                                AAArray2[0] = WorkOrder_MailSendList[i];
                                string[] FileAttachedArray2 = mdbconnect.get_PhotoFilesSendMail(Kunde, PhotoFileArray2, AAArray2, "getOrder");
                                for (int k = 1; k < 100 && FileAttachedArray2[k - 1] != null; k++)
                                {
                                    AttachedArray[k] = FileAttachedArray2[k - 1];
                                }

                                // The customer body wraps the same order data in E_MailHeader and
                                // E_MailFooter and leaves out the internal remark.
                                string Body2 = E_MailHeader + "\n";
                                Body2 = Body2 + "Arbeitsauftrag für : " + Kunde[1] + " (" + Kunde[2] + ")\n\n";
                                Body2 = Body2 + "Ersteller          : " + ActiveUser[4] + " " + ActiveUser[5] + "\n";
                                Body2 = Body2 + "Pause              : " + Detail_StringArray[6] + "h\n";
                                Body2 = Body2 + "zzgl               : " + Detail_StringArray[7] + "h\n";
                                Body2 = Body2 + "Mitarbeiter        : " + Detail_StringArray[4] + "\n\n";
                                Body2 = Body2 + "Anfahrt            : " + Detail_StringArray[5] + "x " + Kunde[8].Replace('.', ',') + "€\n";
                                Body2 = Body2 + "Arbeitszeit        : " + Detail_StringArray[12] + " " + Detail_StringArray[13] + " - " + Detail_StringArray[14] + " " + Detail_StringArray[15] + ", (" + Detail_StringArray[16] + "h)\n";
                                Body2 = Body2 + "Stundensatz        : " + Kunde[9].Replace('.', ',') + "€/h netto\n";
                                Body2 = Body2 + "Kosten             : " + Convert.ToDouble(Detail_StringArray[17]).ToString("0.00") + " € netto (zzgl. Material)\n";
                                Body2 = Body2 + "Bemerkung          : " + Detail_StringArray[1] + "\n\n";
                                Body2 = Body2 + "zzgl. Material     : " + Detail_StringArray[2] + "\n\n";
                                Body2 = Body2 + "Tätigkeiten:\n";
                                Body2 = Body2 + "------------\n";
                                Body2 = Body2 + crypt.ConvertTätigkeitToString(mdbconnect.Get_WorkOrder_TempTätigkeit(WorkOrder_MailSendList[i]));
                                Body2 = Body2 + "\n";
                                Body2 = Body2 + "\n" + E_MailFooter + "\n";
                                Body2 = Body2 + "* Diese E-Mail wurde vom \"dorratec-WorkOrder Agent\" generiert und versendet,\n";
                                Body2 = Body2 + "  Copyright 1x1IT-Solutions Berlin, Inh. Max Mustermann, \n  http://workorder-agent.example/index.php/digitaler-arbeitsauftrag.html";
                                // Unlike the internal mail, the subject is the configured
                                // E_MailSubject and the numeric argument is -1.
                                crypt.SendMail(to_, mdbconnect.get_MailAbsender(), E_MailSubject, Body2, -1, AttachedArray);

                                bool MailNotSend2 = true;
                                // Waits for the customer mail the same way, with up to 1000 polls
                                // of 300 ms.
                                for (int j2 = 0; j2 < 1000; j2++)
                                {
                                    if (crypt.MailWasSend)
                                    {
                                        MailNotSend2 = false;
                                        break;
                                    }
                                    Thread.Sleep(300);
                                }

                                if (!MailNotSend2) send_ok = true;
                            }

                            // A sent order is marked with "true" via Update_AA_MailSend and the
                            // loop moves on to the next id. A failure leaves the order unmarked,
                            // reports progress 1 even on timer-driven runs and ends the run with a
                            // retry pending.
                            if (send_ok)
                            {
                                mdbconnect.Update_AA_MailSend(WorkOrder_MailSendList[i], "true");
                                // WorkOrder_MailSend auf true;
                                if (ManSendMailStart) BW_TryToSendMail.ReportProgress(2);
                                TryToSendaMail = false;
                            }
                            else
                            {
                                BW_TryToSendMail.ReportProgress(1);
                                TryToSendaMail = true;
                                break;
                            }
                        }
                        else
                        {
                            TryToSendaMail = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Without internet nothing is read from the queue. Only a manual start gets the
                // failure message, while TryToSendaMail true keeps the icon and the timer retry
                // going.
                if (ManSendMailStart) BW_TryToSendMail.ReportProgress(1);
                TryToSendaMail = true;
            }
        }

        /// <summary>
        /// Maps the mail worker's progress codes to UI actions on the UI thread. Code 0 marks a
        /// running send, 1 is "connection failed, aborted", 2 is "queue emptied", 3 is "nothing
        /// queued" and 4 is "connection unstable, retrying".
        /// </summary>
        private void BW_TryToSendMail_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 4)
            {
                MsgBox(0, 1, 1, "Internet Verbindung instabil, Vorgang wird wiederholt", "");
            }
            if (e.ProgressPercentage == 3)
            {
                MsgBox(0, 1, 1, "Es befinden sich keine Aufträge in der E-Mail Warteschlange", "");
            }
            if (e.ProgressPercentage == 2)
            {
                MsgBox(0, 1, 1, "E-Mail Warteschlange erfolgreich geleert", "");
            }
            if (e.ProgressPercentage == 1)
            {
                MsgBox(0, 2, 1, "Internet Verbindung fehlgeschlagen, Vorgang abgebrochen", "");
            }
            if (e.ProgressPercentage == 0)
            {
                // Stopping the timer here keeps it from starting another send while this worker is
                // still busy; RunWorkerCompleted decides whether to start it again.
                TryToSendMail_Timer.Stop();
                E_MailIcon.Visibility = Visibility.Visible;
                E_MailIcon.Source = new BitmapImage(new Uri(workingDir2 + "\\Images\\Layout_Neu\\E_Mail_Aktiv.png"));
                E_MailIcon.Stretch = Stretch.Uniform;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns and clears ManSendMailStart so later
        /// timer-driven runs stay silent. It then either shows the inactive mail icon and restarts
        /// the timer for another attempt, or hides the icon and leaves the timer stopped.
        /// </summary>
        private void BW_TryToSendMail_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ManSendMailStart = false;
            if (TryToSendaMail)
            {
                E_MailIcon.Source = new BitmapImage(new Uri(workingDir2 + "\\Images\\Layout_Neu\\E_Mail.png"));
                E_MailIcon.Stretch = Stretch.Uniform;
                TryToSendMail_Timer.Start();
            }
            else
            {
                E_MailIcon.Visibility = Visibility.Hidden;
                TryToSendMail_Timer.Stop();
            }
        }

        /// <summary>
        /// Loads the mileage table for the month of Akt_kmNachweis into DT_kmNachweis off the UI
        /// thread. Progress 0 before the query clears the grid and locks the buttons; progress 1
        /// after it binds the result.
        /// </summary>
        private void BW_kmNachweis_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_kmNachweis.ReportProgress(0);
            DT_kmNachweis = mdbconnect.get_kmNachweis(Akt_kmNachweis, ActiveUser, WithoutLogin);
            BW_kmNachweis.ReportProgress(1);
        }

        private void BW_kmNachweis_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                DGV_kmExport.ItemsSource = DT_kmNachweis.AsDataView();
                // UpdateLayout forces a layout pass so the columns' ActualWidth values below
                // reflect the freshly bound data.
                DGV_kmExport.UpdateLayout();

                DataGrid dg = DGV_kmExport;
                // A grid that has not been rendered has width 0, and then the resize is skipped.
                if (dg.RenderSize.Width != 0.0)
                {
                    int n_col = 0;
                    double w_tot = 0.0;
                    foreach (DataGridColumn col in dg.Columns)
                    {
                        if (col.ActualWidth > 5.0)
                        {
                            n_col++;
                            w_tot += col.ActualWidth;
                        }
                    }
                    // Free width is the grid width minus a fixed 18 and minus the columns wider
                    // than 5. A grid of 800 with columns of 100, 150, 200 and 120 gives w_tot 570
                    // and w_res 212.
                    double w_res = dg.RenderSize.Width - 18.0 - w_tot;
                    int j = 0;
                    double w = 0.0;
                    // Takes the width of the fourth column only, since j counts from 1; in the
                    // example w is 120.
                    foreach (DataGridColumn col in dg.Columns)
                    {
                        j++;
                        if (j == 4)
                        {
                            w += col.ActualWidth;
                        }
                    }
                    j = 0;
                    // The third column absorbs w_res minus the fourth column's width: 200 + (212 −
                    // 120) = 292. The four columns then total 662, which is 800 − 18 − 120.
                    foreach (DataGridColumn col in dg.Columns)
                    {
                        j++;
                        if (j == 3)
                        {
                            col.Width = new DataGridLength(col.ActualWidth + (w_res - w));
                        }
                    }
                }
            }

            // Progress 0 arrives before the query: every other view is hidden and the mileage view
            // shown. Its navigation, export and open buttons are disabled, and the grid is emptied
            // so stale rows are not shown while loading.
            if (e.ProgressPercentage == 0)
            {
                UnvisibleAllWindows();
                kmNachweis.Visibility = Visibility.Visible;
                bt_km_Nachweis_vor.IsEnabled = false;
                bt_km_Nachweis_zurück.IsEnabled = false;
                bt_km_Nachweis_Export.IsEnabled = false;
                bt_kmNachweis.IsEnabled = false;
                DGV_kmExport.DataContext = null;
                DGV_kmExport.ItemsSource = null;
            }
        }

        /// <summary>
        /// Re-enables the four buttons disabled at progress 0; e.Error is not consulted, so this
        /// also happens after a failed query.
        /// </summary>
        private void BW_kmNachweis_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_kmNachweis.IsEnabled = true;
            bt_km_Nachweis_vor.IsEnabled = true;
            bt_km_Nachweis_zurück.IsEnabled = true;
            bt_km_Nachweis_Export.IsEnabled = true;
        }

        /// <summary>
        /// Builds the mileage report for the month of Akt_kmNachweis from the KMNachweis.doc
        /// template through Word automation. Outside DebugMode it then saves the report as
        /// Temp\kmNachweis_MM-yyyy.doc, closes Word and mails the file to the internal address.
        /// Each bookmark is filled only if the template has it, so missing bookmarks are skipped
        /// silently. Any exception quits Word and is rethrown to RunWorkerCompleted.
        /// </summary>
        private void BW_kmNachweisExport_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_kmNachweisExport.ReportProgress(0);
            // Subtracting Day − 1 gives the first of the month: day 17 minus 16 days is day 1.
            // Adding a month and going back one day gives the month's last day, whether the month
            // has 28, 30 or 31 days.
            DateTime Month_BeginDate = Akt_kmNachweis.AddDays(-(Akt_kmNachweis.Day - 1));
            DateTime Month_EndDate = Month_BeginDate.AddMonths(1).AddDays(-1.0);

            // These values are passed by ref as COM arguments. missingStr starts as true, the
            // Visible argument of Documents.Add, and is later set to false for the SaveAs and Quit
            // calls.
            object missingStr = true;
            Word.Document doc = null;
            object templ_file = workingDir2 + "\\KMNachweis.doc";
            // false opens the template as a new document rather than as a new template; document
            // type 0 is the normal document type.
            object templ_new = false;
            object document_Type = 0;
            object missingObj = Type.Missing;

            // Word is started before the try, so a failure of this constructor is not handled by
            // the catch below.
            Word.Application wordApplication = new Word.Application();
            try
            {
            doc = wordApplication.Documents.Add(ref templ_file, ref templ_new, ref document_Type, ref missingStr);
            // Word stays hidden unless DebugMode is set, in which case the document can be watched
            // while it is filled.
            wordApplication.Visible = DebugMode;

            // Activating doc matters because the table below is added through ActiveDocument
            // rather than through doc.
            doc.Activate();

            Word.Bookmark bkm = null;
            Word.Range rng2 = null;

            // Setting Text on the bookmark's range replaces the template's placeholder; the
            // heading shows the month name and year in the current culture.
            if (doc.Bookmarks.Exists("Uber"))
            {
                bkm = null;
                rng2 = null;
                object n = "Uber";
                bkm = doc.Bookmarks.Item(ref n);
                rng2 = bkm.Range;
                rng2.Text = Month_BeginDate.ToString("MMMM yyyy");
            }

            if (doc.Bookmarks.Exists("Zeitraum"))
            {
                bkm = null;
                rng2 = null;
                object n = "Zeitraum";
                bkm = doc.Bookmarks.Item(ref n);
                rng2 = bkm.Range;
                rng2.Text = Month_BeginDate.ToString("dd.MM.yyyy") + " - " + Month_EndDate.ToString("dd.MM.yyyy");
            }

            // kmSatz is a fixed 0.30 that is multiplied with the total kilometres for the claim
            // below.
            double gesKm = 0.0;
            double kmSatz = 0.30;

            if (doc.Bookmarks.Exists("Mitarbeiter"))
            {
                bkm = null;
                rng2 = null;
                object n = "Mitarbeiter";
                bkm = doc.Bookmarks.Item(ref n);
                rng2 = bkm.Range;
                // The employee line comes from ActiveUser[4], [5] and [8].
                rng2.Text = ActiveUser[4] + "  " + ActiveUser[5] + " (" + ActiveUser[8] + ")";
            }

            if (doc.Bookmarks.Exists("Fahrten"))
            {
                bkm = null;
                rng2 = null;
                object n = "Fahrten";
                bkm = doc.Bookmarks.Item(ref n);
                rng2 = bkm.Range;
                // The placeholder text gives the bookmark range some content, and the table added
                // on this range replaces it.
                rng2.Text = "Test";

                string[] kmNachweisArray = mdbconnect.get_kmNachweis_Array(Akt_kmNachweis, ActiveUser);
                // The count starts at 1 for the header row, so three trip entries give a table of
                // four rows.
                int Anz_kmNachweis = 1;
                // Index k marks an entry, and the details sit in parallel blocks: k+1000
                // destination, k+2000 kilometres, k+3000 day and k+4000 number of trips. The first
                // null at k ends the list.
                for (int k = 0; k < 999 && kmNachweisArray[k] != null; k++)
                {
                    Anz_kmNachweis++;
                }

                Word.Table tbl = wordApplication.Application.ActiveDocument.Tables.Add(rng2, Anz_kmNachweis, 3);
                tbl.Borders.Enable = 1;

                int i = 1;
                // Row 1 is the header, with a pale blue background and blue, non-bold 12-point
                // text.
                tbl.Cell(i, 1).Range.Text = "Tag";
                tbl.Cell(i, 1).Range.Font.Bold = 0;
                tbl.Cell(i, 1).Range.Font.Size = 12.0f;
                tbl.Cell(i, 1).Range.Font.Color = Word.WdColor.wdColorBlue;
                tbl.Cell(i, 1).Shading.BackgroundPatternColor = Word.WdColor.wdColorPaleBlue;

                tbl.Cell(i, 2).Range.Text = "Fahrt";
                tbl.Cell(i, 2).Range.Font.Bold = 0;
                tbl.Cell(i, 2).Range.Font.Size = 12.0f;
                tbl.Cell(i, 2).Range.Font.Color = Word.WdColor.wdColorBlue;
                tbl.Cell(i, 2).Shading.BackgroundPatternColor = Word.WdColor.wdColorPaleBlue;

                tbl.Cell(i, 3).Range.Text = "km";
                tbl.Cell(i, 3).Range.Font.Bold = 0;
                tbl.Cell(i, 3).Range.Font.Size = 12.0f;
                tbl.Cell(i, 3).Range.Font.Color = Word.WdColor.wdColorBlue;
                tbl.Cell(i, 3).Shading.BackgroundPatternColor = Word.WdColor.wdColorPaleBlue;

                // Widths are in points and are repeated on every data row so all rows share the
                // 40/400/60 layout.
                tbl.Cell(i, 1).Width = 40.0f;
                tbl.Cell(i, 2).Width = 400.0f;
                tbl.Cell(i, 3).Width = 60.0f;

                i++;
                for (int k = 0; k < 999 && kmNachweisArray[k] != null; k++)
                {
                    tbl.Cell(i, 1).Range.Text = kmNachweisArray[k + 3000];
                    // Each trip is written as a round trip from the office to the destination and
                    // back.
                    tbl.Cell(i, 2).Range.Text = "Büro > " + kmNachweisArray[k + 1000] + " > Büro";
                    // With a trip count of 2 and 12 km the cell shows "2x 12" and gesKm grows by
                    // 24; a count of 1 shows just "12". Non-numeric text makes Convert throw,
                    // which ends in the catch below.
                    int anzahlFahrten = Convert.ToInt16(kmNachweisArray[k + 4000]);
                    if (anzahlFahrten > 1)
                        tbl.Cell(i, 3).Range.Text = kmNachweisArray[k + 4000] + "x " + kmNachweisArray[k + 2000];
                    else
                        tbl.Cell(i, 3).Range.Text = kmNachweisArray[k + 2000];
                    gesKm += anzahlFahrten * Convert.ToDouble(kmNachweisArray[k + 2000]);
                    tbl.Cell(i, 1).Width = 40.0f;
                    tbl.Cell(i, 2).Width = 400.0f;
                    tbl.Cell(i, 3).Width = 60.0f;
                    i++;
                }
            }

            // Totals use "000.00" followed by a dot-to-comma swap: 24 km gives "024,00", the rate
            // gives "000,30", and the claim 24 × 0.30 = 7.2 gives "007,20".
            if (doc.Bookmarks.Exists("GesKilometer"))
            {
                bkm = null;
                rng2 = null;
                object n = "GesKilometer";
                bkm = doc.Bookmarks.Item(ref n);
                rng2 = bkm.Range;
                rng2.Text = gesKm.ToString("000.00").Replace('.', ',');
            }

            if (doc.Bookmarks.Exists("KmSatz"))
            {
                bkm = null;
                rng2 = null;
                object n = "KmSatz";
                bkm = doc.Bookmarks.Item(ref n);
                rng2 = bkm.Range;
                rng2.Text = kmSatz.ToString("000.00").Replace('.', ',');
            }

            if (doc.Bookmarks.Exists("GesForderung"))
            {
                bkm = null;
                rng2 = null;
                object n = "GesForderung";
                bkm = doc.Bookmarks.Item(ref n);
                rng2 = bkm.Range;
                double ges_ = gesKm * kmSatz;
                rng2.Text = ges_.ToString("000.00").Replace('.', ',');
            }

            // In DebugMode the filled document is left open in the visible Word instance, and
            // nothing is saved or mailed.
            if (!DebugMode)
            {
                // The file name carries month and year, giving one report file per month.
                object targetf_str = workingDir2 + "\\Temp\\kmNachweis_" + Month_BeginDate.ToString("MM-yyyy") + ".doc";
                object format2 = Word.WdSaveFormat.wdFormatDocument;
                missingStr = false;
                ((Word._Document)doc).SaveAs(ref targetf_str, ref format2, ref missingStr, ref missingObj, ref missingObj);
                ((Word._Application)wordApplication).Quit(ref missingStr, ref missingObj, ref missingObj);
                // Clearing the reference after Quit keeps the catch block from quitting Word a
                // second time if the mail step throws.
                wordApplication = null;
                // Waits one second after Word quits before the saved file is checked and attached.
                Thread.Sleep(1000);
                if (crypt.CheckInternet())
                {
                    // If the saved file is missing, no mail goes out and no progress is reported,
                    // so the user sees only the "transfer running" message.
                    if (File.Exists(workingDir2 + "\\Temp\\kmNachweis_" + Month_BeginDate.ToString("MM-yyyy") + ".doc"))
                    {
                        string[] AttachedArray = new string[10];
                        AttachedArray[0] = workingDir2 + "\\Temp\\kmNachweis_" + Month_BeginDate.ToString("MM-yyyy") + ".doc";
                        string[] to_ = new string[10];
                        to_[0] = WorkOrderInterneMailAdresse;

                        string Body = "Kilometernachweis von: " + ActiveUser[4] + "  " + ActiveUser[5] + " (" + ActiveUser[8] + ")\n\n";
                        Body = Body + "Geskm: " + gesKm.ToString("000.00").Replace('.', ',') + "\n";
                        Body = Body + "kmSatz: " + kmSatz.ToString("000.00").Replace('.', ',') + "\n\n";
                        double ges_ = gesKm * kmSatz;
                        Body = Body + "Vergütung: " + ges_.ToString("000.00").Replace('.', ',');
                        Body = Body + "\n\n";
                        Body = Body + "* Diese E-Mail wurde vom \"dorratec-WorkOrder Agent\" generiert und versendet,\n";
                        Body = Body + "  Copyright dorratec IT-Solutions Berlin, Inh. Max Mustermann, \n  http://workorder-agent.example/index.php/digitaler-arbeitsauftrag.html";
                        // The subject holds month, year and employee, and the numeric argument
                        // here is 1. MailWasSend is not polled, so progress 2 is reported as soon
                        // as SendMail returns.
                        crypt.SendMail(to_, mdbconnect.get_MailAbsender(), "Kilometernachweis " + Month_BeginDate.ToString("MM-yyyy") + " " + ActiveUser[4] + "  " + ActiveUser[5] + " (" + ActiveUser[8] + ")", Body, 1, AttachedArray);
                        BW_kmNachweisExport.ReportProgress(2);
                    }
                }
                else
                {
                    // Progress 1 reports the missing connection; the document has already been
                    // saved in Temp by this point.
                    BW_kmNachweisExport.ReportProgress(1);
                }
            }
            }
            catch
            {
                // Bei einem Fehler das unsichtbare Word ohne Speichern beenden; der Fehler geht an RunWorkerCompleted.
                object saveChanges = false;
                // Quits Word without saving, unless it has already quit or runs visibly in
                // DebugMode. The bare throw keeps the original exception for e.Error.
                if (!DebugMode && wordApplication != null) ((Word._Application)wordApplication).Quit(ref saveChanges, ref missingObj, ref missingObj);
                throw;
            }
        }

        /// <summary>
        /// Progress 2 names the recipient from field 3 of get_MailAbsender's result, 1 reports a
        /// lost connection, and 0 disables the export button and shows a running message.
        /// </summary>
        private void BW_kmNachweisExport_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 2)
            {
                string[] Absender = mdbconnect.get_MailAbsender();
                MsgBox(0, 1, 1, "Kilometernachweis an " + Absender[3] + " gesendet.", "");
            }
            if (e.ProgressPercentage == 1)
            {
                MsgBox(0, 2, 1, "Internetverbindung unterbrochen, Vorgang abgebrochen", "");
            }
            if (e.ProgressPercentage == 0)
            {
                bt_km_Nachweis_Export.IsEnabled = false;
                MsgBox(0, 0, 0, "Datenübertragung läuft...", "");
            }
        }

        /// <summary>
        /// Re-enables export and, if DoWork threw, shows the exception message; a successful run
        /// shows nothing here.
        /// </summary>
        private void BW_kmNachweisExport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_km_Nachweis_Export.IsEnabled = true;
            if (e.Error != null) MsgBox(0, 2, 1, "Der Kilometernachweis konnte nicht erstellt werden:\n" + e.Error.Message, "");
        }

        /// <summary>
        /// Follows the same load pattern as the mileage view: progress 0 empties DGV_BV, get_UserDT
        /// runs off the UI thread, progress 1 binds DT_BV, and completion re-enables bt_Kunde.
        /// </summary>
        private void BW_BV_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_BV.ReportProgress(0);
            DT_BV = mdbconnect.get_UserDT();
            BW_BV.ReportProgress(1);
        }

        private void BW_BV_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                DGV_BV.ItemsSource = DT_BV.AsDataView();
            }
            if (e.ProgressPercentage == 0)
            {
                DGV_BV.DataContext = null;
                DGV_BV.ItemsSource = null;
            }
        }

        private void BW_BV_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bt_Kunde.IsEnabled = true;
        }

        /// <summary>
        /// Recomputes the star columns whenever a grid changes size. Fixed columns keep their
        /// actual widths, and the remaining width minus a fixed 18 is spread over the star columns
        /// by their weights. The handler returns early for an unrendered grid or when there is no
        /// star column, which also avoids dividing by zero.
        /// </summary>
        private void DgSQLDataSizeChanged(object sender, SizeChangedEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            if (dg.RenderSize.Width == 0.0) return;
            double colW = dg.Columns.Sum(c => c.Width.IsStar ? 0.0 : c.ActualWidth);
            double colStarW = dg.Columns.Sum(c => c.Width.IsStar ? c.Width.Value : 0.0);
            if (colStarW == 0.0) return;
            double wRes = dg.RenderSize.Width - 18.0 - colW;
            // Example: a 600-wide grid with fixed columns of 100 and 200 and star columns 1* and
            // 2* gives wRes 282 and wStar 94, so the stars become 94* and 188*.
            double wStar = wRes / colStarW;
            foreach (DataGridColumn c in dg.Columns)
            {
                if (!c.Width.IsStar) continue;
                double w = wStar * c.Width.Value;
                c.Width = new DataGridLength(w, DataGridLengthUnitType.Star);
            }
        }

        /// <summary>
        /// Sets fixed widths on DGV_Kunden, hides columns 3 to 7 with width 0, and gives the
        /// leftover width in equal halves to columns 1 and 2. The empty catch swallows errors such
        /// as a grid with fewer than eight columns before binding; widths set up to that point are
        /// kept.
        /// </summary>
        public void Autosize_DGV_Kunden()
        {
            try
            {
                DGV_Kunden.Columns[0].Width = new DataGridLength(50.0);
                DGV_Kunden.Columns[1].Width = new DataGridLength(80.0);
                DGV_Kunden.Columns[2].Width = new DataGridLength(80.0);
                DGV_Kunden.Columns[3].Width = new DataGridLength(0.0);
                DGV_Kunden.Columns[3].Visibility = Visibility.Hidden;
                DGV_Kunden.Columns[4].Width = new DataGridLength(0.0);
                DGV_Kunden.Columns[4].Visibility = Visibility.Hidden;
                DGV_Kunden.Columns[5].Width = new DataGridLength(0.0);
                DGV_Kunden.Columns[5].Visibility = Visibility.Hidden;
                DGV_Kunden.Columns[6].Width = new DataGridLength(0.0);
                DGV_Kunden.Columns[6].Visibility = Visibility.Hidden;
                DGV_Kunden.Columns[7].Width = new DataGridLength(0.0);
                DGV_Kunden.Columns[7].Visibility = Visibility.Hidden;
                // Only columns wider than 5 count, so the hidden zero-width columns drop out,
                // while any columns after index 7 still count.
                double w_tot = 0.0;
                int n_col = 0;
                for (int i = 0; i < DGV_Kunden.Columns.Count; i++)
                {
                    if (DGV_Kunden.Columns[i].Width.DisplayValue > 5.0)
                    {
                        w_tot += DGV_Kunden.Columns[i].Width.DisplayValue;
                        n_col++;
                    }
                }
                double w_vis = DGV_Kunden.ActualWidth;
                // Example: ActualWidth 700 with visible widths of 50, 80 and 80 leaves 700 − 210 −
                // 20 = 470, so columns 1 and 2 each grow by 235 to 315.
                double w_free = w_vis - w_tot - 20.0;
                DGV_Kunden.Columns[1].Width = new DataGridLength(DGV_Kunden.Columns[1].Width.DisplayValue + w_free / 2.0);
                DGV_Kunden.Columns[2].Width = new DataGridLength(DGV_Kunden.Columns[2].Width.DisplayValue + w_free / 2.0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sizes DGV_KundenDevice the same way, with column 2 always hidden. When isItaDouble
        /// accepts Active_Kunde[0], column 1 is hidden too and the free width goes in halves to
        /// columns 3 and 4; otherwise it goes in thirds to columns 1, 3 and 4. Errors such as
        /// missing columns are swallowed.
        /// </summary>
        public void Autosize_DGV_KundenDevices()
        {
            try
            {
                bool kundeSelected = crypt.isItaDouble(Active_Kunde[0]);
                DGV_KundenDevice.Columns[0].Width = new DataGridLength(50.0);
                DGV_KundenDevice.Columns[1].Width = new DataGridLength(80.0);
                DGV_KundenDevice.Columns[2].Width = new DataGridLength(0.0);
                DGV_KundenDevice.Columns[2].Visibility = Visibility.Hidden;
                DGV_KundenDevice.Columns[3].Width = new DataGridLength(80.0);
                DGV_KundenDevice.Columns[4].Width = new DataGridLength(60.0);
                if (kundeSelected)
                {
                    DGV_KundenDevice.Columns[1].Width = new DataGridLength(0.0);
                    DGV_KundenDevice.Columns[1].Visibility = Visibility.Hidden;
                }
                double w_tot = 0.0;
                int n_col = 0;
                for (int i = 0; i < DGV_KundenDevice.Columns.Count; i++)
                {
                    if (DGV_KundenDevice.Columns[i].Width.DisplayValue > 5.0)
                    {
                        w_tot += DGV_KundenDevice.Columns[i].Width.DisplayValue;
                        n_col++;
                    }
                }
                double w_vis = DGV_KundenDevice.ActualWidth;
                // Example without a selected customer: width 600 and columns of 50, 80, 80 and 60
                // leave 600 − 270 − 20 = 310, so columns 1, 3 and 4 each gain about 103.3.
                double w_free = w_vis - w_tot - 20.0;
                if (kundeSelected)
                {
                    DGV_KundenDevice.Columns[3].Width = new DataGridLength(DGV_KundenDevice.Columns[3].Width.DisplayValue + w_free / 2.0);
                    DGV_KundenDevice.Columns[4].Width = new DataGridLength(DGV_KundenDevice.Columns[4].Width.DisplayValue + w_free / 2.0);
                }
                else
                {
                    DGV_KundenDevice.Columns[1].Width = new DataGridLength(DGV_KundenDevice.Columns[1].Width.DisplayValue + w_free / 3.0);
                    DGV_KundenDevice.Columns[3].Width = new DataGridLength(DGV_KundenDevice.Columns[3].Width.DisplayValue + w_free / 3.0);
                    DGV_KundenDevice.Columns[4].Width = new DataGridLength(DGV_KundenDevice.Columns[4].Width.DisplayValue + w_free / 3.0);
                }
            }
            catch
            {
            }
        }
    }
}
