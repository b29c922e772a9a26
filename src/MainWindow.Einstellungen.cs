using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfOrderAgent
{
    /// <summary>
    /// Einstellungen, Benutzerverwaltung und Kilometernachweis. Die Antworten der Rückfragen
    /// ("KMSondereintrag", "DeleteKmEntry", "DeleteUser", "ResetDatabase") stehen in Msg_Okay_Click.
    /// </summary>
    public partial class MainWindow : Window
    {
        // Bestätigungscode für das Zurücksetzen der Datenbank, leer bis einer angezeigt wurde.
        private string DB_ResetCode = "";

        #region Einstellungen

        // Hauptmenü: Einstellungen laden, BW_L_Einstellungen zeigt die Ansicht und füllt die Felder.
        private void bt_Einstellungen_Click(object sender, RoutedEventArgs e)
        {
            BW_L_Einstellungen.RunWorkerAsync();
        }

        /// <summary>
        /// Speichert die Einstellungen mit den Stellen, die Update_Einstellungen liest, und liest
        /// danach die Laufzeitwerte neu (Lade_Einstellungen), damit sie sofort gelten.
        /// </summary>
        private void Einstellungen_Speichern_Click(object sender, RoutedEventArgs e)
        {
            string[] Übergabe = new string[20];
            Übergabe[1] = E_Mail_SMTP.Text;
            Übergabe[2] = E_Mail_AnzeigeName.Text;
            Übergabe[3] = E_Mail_MailAdresse.Text;
            Übergabe[4] = E_Mail_Passwort.Password; // leer = gespeichertes Passwort bleibt
            Übergabe[5] = E_Mail_Port.Text;
            Übergabe[6] = Schalter(E_Mail_SSL);
            Übergabe[7] = E_AA_Zentrale.Text;
            Übergabe[8] = E_AA_PicSpeicherort.Text;
            Übergabe[9] = Schalter(E_AA_AutoPicDelete);
            Übergabe[10] = E_DB_Speicherort.Text;
            Übergabe[11] = Schalter(E_DB_AutoBackuponClose);
            Übergabe[12] = Schalter(E_Mail_OrderPicSend);
            // WPFRichToText schließt mit einem Zeilenumbruch; ohne ihn wächst der Text nicht bei
            // jedem Laden und Speichern um eine Leerzeile.
            Übergabe[13] = WPFRichToText(E_Mail_Header).TrimEnd('\r', '\n');
            Übergabe[14] = WPFRichToText(E_Mail_Footer).TrimEnd('\r', '\n');
            Übergabe[15] = E_Mail_Subject.Text;
            Übergabe[16] = Schalter(BV_AutoLogin);

            if (mdbconnect.Update_Einstellungen(Übergabe))
            {
                // Laufzeitwerte wie beim Start
                Lade_Einstellungen();

                E_Mail_Passwort.Password = "";
                MsgBox(0, 1, 1, "Die Einstellungen wurden gespeichert.", "");
            }
            else MsgBox(0, 2, 1, "Die Einstellungen konnten nicht gespeichert werden!", "");
        }

        // Schalter als "true"/"false", so wie die Einstellungen in der Datenbank stehen.
        private static string Schalter(CheckBox box)
        {
            return box.IsChecked == true ? "true" : "false";
        }

        // Testmail mit dem gespeicherten Absender an die eingetragene Adresse.
        private void E_bt_Test_Click(object sender, RoutedEventArgs e)
        {
            string[] An = new string[10];
            An[0] = E_Mail_TestMailAdresse.Text;
            bool abgeschickt;
            try
            {
                // SendMail verschickt im Hintergrund; ungültige Adressen, Server oder Port werfen
                // schon hier.
                abgeschickt = crypt.SendMail(An, mdbconnect.get_MailAbsender(), "Testmail", "Dies ist eine Testmail Ihrer E-Mail-Einstellungen.", 0, new string[10]);
            }
            catch (Exception ex)
            {
                crypt.FileWriteDebugging("Testmail-Fehler:\n" + ex);
                abgeschickt = false;
            }

            if (abgeschickt) MsgBox(0, 1, 1, "Die Testmail wurde an " + An[0] + " abgeschickt.", "");
            else MsgBox(0, 2, 1, "Die Testmail konnte nicht gesendet werden,\nbitte prüfen Sie die gespeicherten E-Mail-Einstellungen!", "");
        }

        // Bilder-Quellordner wählen
        private void E_AA_bt_Durschsuchen_Click(object sender, RoutedEventArgs e)
        {
            E_AA_PicSpeicherort.Text = OrdnerWählen(E_AA_PicSpeicherort.Text);
        }

        // Sicherungsordner wählen
        private void E_DB_bt_Dursuchen_Click(object sender, RoutedEventArgs e)
        {
            E_DB_Speicherort.Text = OrdnerWählen(E_DB_Speicherort.Text);
        }

        // Ordnerauswahl; bei Abbruch bleibt der bisherige Ordner.
        private string OrdnerWählen(string Ordner)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = Ordner;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) return dialog.SelectedPath;
            }
            return Ordner;
        }

        // Datensicherung jetzt, in den gespeicherten Sicherungsordner.
        private void E_DB_bt_DBSichern_Click(object sender, RoutedEventArgs e)
        {
            Backup();
            // Backup meldet einen unerreichbaren Pfad selbst, bei eingeschalteter Sicherung beim
            // Beenden aber mit "CloseApp". Hier soll Okay das Programm nicht beenden.
            if (BackupError) MsgBox(0, 2, 1, "Datensicherung abgebrochen, Backup Pfad nicht erreichbar!", "");
            else MsgBox(0, 1, 1, "Die Datensicherung wurde gestartet.", "");
        }

        /// <summary>
        /// Erster Druck: zeigt einen Code, der in E_DB_Bestätigung einzutragen ist. Steht dort der
        /// gezeigte Code, folgt die Rückfrage "ResetDatabase".
        /// </summary>
        private void E_DB_bt_DBzurücksetzen_Click(object sender, RoutedEventArgs e)
        {
            if (DB_ResetCode != "" && E_DB_Bestätigung.Text == DB_ResetCode)
            {
                // Der Code gilt nur einmal.
                DB_ResetCode = "";
                E_DB_Bestätigung.Text = "";
                MsgBox(0, 2, 2, "Wollen Sie die Datenbank wirklich zurücksetzen?\nAlle Kunden, Geräte, Aufträge, Bilder und Kilometer werden gelöscht,\ndie Einstellungen zurückgesetzt!", "ResetDatabase");
            }
            else
            {
                DB_ResetCode = crypt.Validate_KeyGen();
                MsgBox(0, 2, 1, "Bitte tragen Sie zur Bestätigung den Code " + DB_ResetCode + " in das Feld Bestätigungscode ein\nund drücken Sie erneut \"Datenbank zurücksetzen\".", "");
            }
        }

        // Word-Vorlage des Auftragsexports öffnen
        private void E_DB_bt_DBzurücksetzen_Copy_Click(object sender, RoutedEventArgs e)
        {
            WordFormular();
        }

        // Word-Vorlage des Kilometernachweises öffnen
        private void E_DB_bt_DBzurücksetzen_Copy1_Click(object sender, RoutedEventArgs e)
        {
            WordFormularKM();
        }

        #endregion

        #region Benutzerverwaltung

        // Gewählter Benutzer in die BV-Felder (Spalten von get_UserDT, pwd verschlüsselt).
        private void DGV_BV_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IInputElement ie = e.MouseDevice.DirectlyOver;
            if (ie is FrameworkElement && ((FrameworkElement)ie).Parent is DataGridCell)
            {
                var grid = sender as DataGrid;
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count == 1)
                {
                    var row = grid.SelectedItem as DataRowView;
                    if (row != null)
                    {
                        BV_ID.Text = row["ID"].ToString();
                        BV_Vorname.Text = row["Vorname"].ToString();
                        BV_Nachname.Text = row["Nachname"].ToString();
                        BV_EMail.Text = row["Mail"].ToString();
                        string pwd = row["pwd"].ToString();
                        BV_Passwort.Password = pwd != "" ? crypt.DecryptMessage(pwd) : "";
                        BV_KFZ.Text = row["KFZ"].ToString();
                        BV_Login.Text = row["Login"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Speichert den Benutzer; Add_User legt ihn unter seinem Login an oder ändert den
        /// vorhandenen. Ein vergebener Login wird abgewiesen, außer es ist der des gewählten Benutzers.
        /// </summary>
        private void BV_bt_New_Click(object sender, RoutedEventArgs e)
        {
            bool eigenerLogin = DT_BV.AsEnumerable().Any(r => r["ID"].ToString() == BV_ID.Text && r["Login"].ToString() == BV_Login.Text);
            if (!eigenerLogin && mdbconnect.get_UserExcist(BV_Login.Text))
            {
                MsgBox(0, 2, 1, "Der Login " + BV_Login.Text + " ist bereits vergeben,\nder Vorgang wurde abgebrochen!", "");
                return;
            }

            string[] Übergabe = new string[10];
            Übergabe[1] = BV_Vorname.Text;
            Übergabe[2] = BV_Nachname.Text;
            Übergabe[3] = BV_EMail.Text;
            Übergabe[4] = crypt.EncryptMessage(BV_Passwort.Password, false); // get_User entschlüsselt es
            Übergabe[5] = BV_KFZ.Text;
            Übergabe[6] = BV_Login.Text;

            if (mdbconnect.Add_User(Übergabe)) MsgBox(0, 1, 1, "Der Benutzer wurde gespeichert.", "");
            else MsgBox(0, 2, 1, "Der Benutzer konnte nicht gespeichert werden!", "");
            BW_BV.RunWorkerAsync();
        }

        // Benutzer löschen nach Rückfrage "DeleteUser" (Msg_Okay_Click: Del_User(BV_ID), BW_BV).
        private void BV_bt_Delete_Click(object sender, RoutedEventArgs e)
        {
            if (crypt.isItaDouble(BV_ID.Text))
                MsgBox(0, 3, 2, "Wollen Sie den Benutzer " + BV_Vorname.Text + " " + BV_Nachname.Text + " wirklich löschen?", "DeleteUser");
            else MsgBox(0, 2, 1, "Bitte wählen Sie einen Benutzer aus", "");
        }

        #endregion

        #region Kilometernachweis

        // Hauptmenü: Kilometernachweis des laufenden Monats
        private void bt_kmNachweis_Click(object sender, RoutedEventArgs e)
        {
            Akt_kmNachweis = DateTime.Now;
            Lade_kmMonat();
        }

        private void bt_km_Nachweis_zurück_Click(object sender, RoutedEventArgs e)
        {
            Akt_kmNachweis = Akt_kmNachweis.AddMonths(-1);
            Lade_kmMonat();
        }

        private void bt_km_Nachweis_vor_Click(object sender, RoutedEventArgs e)
        {
            Akt_kmNachweis = Akt_kmNachweis.AddMonths(1);
            Lade_kmMonat();
        }

        // Zeigt den Monat von Akt_kmNachweis und lädt seine Fahrten (BW_kmNachweis). Die Auswahl
        // gehört zum alten Monat und wird verworfen.
        private void Lade_kmMonat()
        {
            Active_km = new string[10];
            Label_kmAktMonth.Content = Akt_kmNachweis.ToString("MMMM yyyy");
            BW_kmNachweis.RunWorkerAsync();
        }

        // Monat als Word-Dokument exportieren und versenden
        private void bt_km_Nachweis_Export_Click(object sender, RoutedEventArgs e)
        {
            BW_kmNachweisExport.RunWorkerAsync();
        }

        // Sondereintrag: Okay prüft Datum und km und speichert (Msg_Okay_Click "KMSondereintrag").
        private void bt_km_Nachweis_Sondereintrag_Click(object sender, RoutedEventArgs e)
        {
            KM_Sondereintrag_Datum.Text = "";
            KM_Sondereintrag_Fahrt.Text = "";
            KM_Sondereintrag_Strecke.Text = "";
            MsgBox(3, 0, 3, "", "KMSondereintrag");
        }

        private void KM_Sondereintrag_bt_heute_Click(object sender, RoutedEventArgs e)
        {
            KM_Sondereintrag_Datum.Text = DateTime.Today.ToString("dd.MM.yyyy");
        }

        // Gewählte Fahrt merken (Spalten von get_kmNachweis: ID, Tag, Kunde, km).
        private void DGV_kmExport_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IInputElement ie = e.MouseDevice.DirectlyOver;
            if (ie is FrameworkElement && ((FrameworkElement)ie).Parent is DataGridCell)
            {
                var grid = sender as DataGrid;
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count == 1)
                {
                    var row = grid.SelectedItem as DataRowView;
                    Active_km = new string[10];
                    if (row != null)
                    {
                        Active_km[0] = row["ID"].ToString();
                        Active_km[1] = row["Tag"].ToString();
                        Active_km[2] = row["Kunde"].ToString();
                    }
                }
            }
        }

        // Fahrt löschen nach Rückfrage "DeleteKmEntry" (Msg_Okay_Click: Del_kmEntry, BW_kmNachweis).
        private void bt_km_Nachweis_löschen_Click(object sender, RoutedEventArgs e)
        {
            if (crypt.isItaDouble(Active_km[0]))
                MsgBox(0, 3, 2, "Wollen Sie die Fahrt vom " + Active_km[1] + " (" + Active_km[2] + ")\nwirklich löschen?", "DeleteKmEntry");
            else MsgBox(0, 2, 1, "Bitte wählen Sie eine Fahrt aus", "");
        }

        #endregion
    }
}
