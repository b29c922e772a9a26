using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WpfOrderAgent
{
    /// <summary>
    /// Arbeitsauftrag: Auftragsübersicht, Tätigkeiten, Bilder, Abschluss und Speichern.
    /// Weg eines Auftrags: WO_Preview_neu / WO_Preview_Open => Registerkarten => AA_Close_Save
    /// (Kunden_Order) => BW_Export (Temp\Export_&lt;ID&gt;.doc) => BW_TryToSendMail (Mails).
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Auftragsübersicht

        // Auswahl eines Auftrags in der Übersicht, nach dem Muster von DGV_Kunden_MouseUp.
        private void DGV_WorkOrderPreview_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IInputElement ie = e.MouseDevice.DirectlyOver;
            if (ie != null && ie is FrameworkElement && ((FrameworkElement)ie).Parent is DataGridCell)
            {
                var grid = sender as DataGrid;
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count == 1)
                {
                    Active_Order = new string[100];
                    var selectedItem = grid.SelectedItem as DataRowView;
                    if (selectedItem != null)
                    {
                        // Spalten von get_WorkOrder: ID, von, bis, Bemerkung, Ges.h
                        Active_Order[0] = selectedItem.Row.ItemArray[0].ToString();
                        DGV_Kunde_SelID2.Text = Active_Order[0];
                        DGV_Kunde_SelFaName2.Text = selectedItem.Row.ItemArray[1].ToString();
                    }
                    else
                    {
                        DGV_Kunde_SelID2.Text = "";
                        DGV_Kunde_SelFaName2.Text = "";
                    }
                }
            }
        }

        // Öffnet den gewählten Auftrag mit seinen Tätigkeiten und Bemerkungen.
        private void WO_Preview_Open_Click(object sender, RoutedEventArgs e)
        {
            if (!crypt.isItaDouble(Active_Order[0]))
            {
                MsgBox(0, 2, 1, "Bitte wählen Sie einen Arbeitsauftrag aus", "");
                return;
            }
            string[] Details = mdbconnect.Get_WorkOrder_Details(Active_Order[0]);

            Reset_Arbeitsauftrag();
            AA_StartTag.Text = Details[12];
            AA_StartZeit.Text = Details[13];
            AA_Close_Tag.Text = Details[14];
            AA_Close_Zeit.Text = Details[15];
            Setze_RichText(AA_Bemerkung_Bemerkung, Details[1]);
            Setze_RichText(AA_Bemerkung_Material, Details[2]);
            Setze_RichText(AA_Bemerkung_intBemerkung, Details[3]);
            // Leere Felder (Auftrag aus dem Bildimport) behalten die Vorgaben von Reset_Arbeitsauftrag.
            AA_Close_int_Mitarbeiter = (int)Zahl(Details[4], AA_Close_int_Mitarbeiter);
            AA_Close_int_Anfahrt = (int)Zahl(Details[5], AA_Close_int_Anfahrt);
            AA_Close_int_Pause = Zahl(Details[6], AA_Close_int_Pause);
            AA_Close_int_zzgl = Zahl(Details[7], AA_Close_int_zzgl);
            AA_Close_MailCopy.IsChecked = Details[10] == "true";

            // Tätigkeiten in den Cache, die erste wird gezeigt
            AA_Tätigkeit_intCache = mdbconnect.Get_WorkOrder_TempTätigkeit(Active_Order[0]);
            Zeige_Tätigkeit(AA_Tätigkeit_intCache[0] != null ? 0 : -1);

            // In Bearbeitung: aus der Übersicht nehmen, bis er wieder gespeichert wird
            mdbconnect.Update_AA_ShowPreview(Active_Order[0], "false");
            Öffne_Arbeitsauftrag();
        }

        // Neuer Auftrag: leeres Formular, die Auftragsnummer vergibt erst AA_Close_Save (oder der Bildimport).
        private void WO_Preview_neu_Click(object sender, RoutedEventArgs e)
        {
            Reset_Arbeitsauftrag();
            Active_Order = new string[100];
            AA_Tätigkeit_intCache = new string[9999];
            Zeige_Tätigkeit(-1);
            Öffne_Arbeitsauftrag();
        }

        // Öffnet die Registerkarten auf der ersten Karte (Startzeit); Arbeitsauftrag_Aktiv ist dabei
        // noch false, die Prüfungen von TabControl_Arbeitsauftrag_SelectionChanged laufen also nicht.
        // Auch BW_WorkOrderPreview öffnet so einen neuen Auftrag, wenn der Kunde noch keinen hat.
        private void Öffne_Arbeitsauftrag()
        {
            Arbeitsauftrag_Aktiv = false;
            TabControl_Arbeitsauftrag.SelectedIndex = 0;
            UnvisibleAllWindows();
            //Zusatzmodul aus vorhandenen ArbeitsAufträgen möglich?
            //Starte Laden der verfügbaren IT-Module
            BW_AA_Module.RunWorkerAsync();
            TabControl_Arbeitsauftrag.Visibility = Visibility.Visible;
            Arbeitsauftrag_Aktiv = true;
            if (zurückButtonPressed == false)
            {
                if (!BW_KundenDevices.IsBusy) BW_KundenDevices.RunWorkerAsync();
                WindowZeiger += 1;
                WindowZeigerArray[WindowZeiger] = "bt_Arbeitsauftrag_Click";
            }
        }

        // Zahl aus der Datenbank (Punkt oder Komma), sonst der Vorgabewert.
        private double Zahl(string Wert, double Vorgabe)
        {
            return crypt.isItaDouble(Wert) ? Convert.ToDouble(Wert.Replace(',', '.'), CultureInfo.InvariantCulture) : Vorgabe;
        }

        // Schreibt einen Text, wie WPFRichToText ihn liefert (jede Zeile mit "\r\n"), zurück in die
        // Box: eine Zeile je Absatz, so liefert WPFRichToText danach wieder denselben Text.
        private void Setze_RichText(RichTextBox rtb, string Text)
        {
            rtb.Document.Blocks.Clear();
            if (string.IsNullOrEmpty(Text)) return;
            if (Text.EndsWith("\r\n")) Text = Text.Substring(0, Text.Length - 2);
            foreach (string Zeile in Text.Split(new[] { "\r\n" }, StringSplitOptions.None))
                rtb.Document.Blocks.Add(new Paragraph(new Run(Zeile)));
        }

        #endregion

        #region Tätigkeiten

        // Zeigt die Tätigkeit an der Stelle (-1: keine): Text, Nummer und ihr Gerät als aktives
        // Gerät, damit "Übernehmen" sie mit ihrem Gerät zurückschreibt.
        private void Zeige_Tätigkeit(int Stelle)
        {
            AA_TätigkeitArrayZeiger = Stelle;
            if (Stelle < 0)
            {
                IntTätigkeitID.Content = "";
                AA_TätigkeitRich.Document.Blocks.Clear();
            }
            else
            {
                IntTätigkeitID.Content = (Stelle + 1).ToString();
                Reset_Kunde_Device();
                if (crypt.isItaDouble(AA_Tätigkeit_intCache[Stelle + 1000]))
                {
                    Active_Device[0] = AA_Tätigkeit_intCache[Stelle + 1000];
                    Active_Device[1] = AA_Tätigkeit_intCache[Stelle + 2000];
                    LabelMain_SelectedDevice.Content = "Gerät: " + Active_Device[1] + " (" + Active_Device[0] + ")";
                }
                Setze_RichText(AA_TätigkeitRich, AA_Tätigkeit_intCache[Stelle + 3000]);
            }
            // Das Füllen ist keine Änderung (RichTextBox_TextChanged_1 hat beides gerade umgesetzt).
            AA_TätigkeitChanged = false;
            AA_Tätigkeit_Entfernen.IsEnabled = Stelle >= 0;
        }

        // Vorige Tätigkeit; an der ersten bleibt sie stehen und wird wieder gezeigt.
        private void AA_Tätigkeit_bt_zurück_Click(object sender, RoutedEventArgs e)
        {
            int Stelle = Math.Max(AA_TätigkeitArrayZeiger - 1, 0);
            if (AA_Tätigkeit_intCache[Stelle] != null) Zeige_Tätigkeit(Stelle);
        }

        // Nächste Tätigkeit; an der letzten bleibt sie stehen und wird wieder gezeigt
        // (z.B. nach "Neue Tätigkeit", die das Textfeld leert).
        private void AA_Tätigkeit_bt_vor_Click(object sender, RoutedEventArgs e)
        {
            int Stelle = AA_Tätigkeit_intCache[AA_TätigkeitArrayZeiger + 1] != null ? AA_TätigkeitArrayZeiger + 1 : AA_TätigkeitArrayZeiger;
            if (Stelle >= 0) Zeige_Tätigkeit(Stelle);
        }

        // Entfernt die gezeigte Tätigkeit; die folgenden rücken eine Stelle vor (Stelle i hält
        // weiter die Nummer i), die letzte Stelle wird frei.
        private void AA_Tätigkeit_Entfernen_Click(object sender, RoutedEventArgs e)
        {
            int Stelle = AA_TätigkeitArrayZeiger;
            if (Stelle < 0 || AA_Tätigkeit_intCache[Stelle] == null) return;
            int i = Stelle;
            for (; AA_Tätigkeit_intCache[i + 1] != null; i++)
            {
                AA_Tätigkeit_intCache[i + 1000] = AA_Tätigkeit_intCache[i + 1001];
                AA_Tätigkeit_intCache[i + 2000] = AA_Tätigkeit_intCache[i + 2001];
                AA_Tätigkeit_intCache[i + 3000] = AA_Tätigkeit_intCache[i + 3001];
            }
            AA_Tätigkeit_intCache[i] = null;
            AA_Tätigkeit_intCache[i + 1000] = null;
            AA_Tätigkeit_intCache[i + 2000] = null;
            AA_Tätigkeit_intCache[i + 3000] = null;
            Zeige_Tätigkeit(AA_Tätigkeit_intCache[Stelle] != null ? Stelle : Stelle - 1);
        }

        // Schneidet den Text des Tätigkeitsfelds in den Zwischenspeicher aus.
        private void AA_Tätigkeit_Ausschneiden_Click(object sender, RoutedEventArgs e)
        {
            AA_TätigkeitZwischenSpeicher = WPFRichToText(AA_TätigkeitRich);
            AA_TätigkeitRich.Document.Blocks.Clear();
        }

        // Setzt den Zwischenspeicher als Text des Tätigkeitsfelds ein.
        private void AA_Tätigkeit_Einfügen_Click(object sender, RoutedEventArgs e)
        {
            Setze_RichText(AA_TätigkeitRich, AA_TätigkeitZwischenSpeicher);
        }

        private void AA_Tätigkeit_clear_Click(object sender, RoutedEventArgs e)
        {
            AA_TätigkeitRich.Document.Blocks.Clear();
        }

        #endregion

        #region Bilder

        private void AA_Bilder_Device_Click(object sender, RoutedEventArgs e)
        {
            Lade_Fotos("getDevice");
        }

        private void AA_Bilder_AA_Click(object sender, RoutedEventArgs e)
        {
            Lade_Fotos("getOrder");
        }

        private void AA_Bilder_zurück_Click(object sender, RoutedEventArgs e)
        {
            if (photocollection.MyIndex > 0)
            {
                photocollection.MyIndex--;
                Zeige_Foto();
            }
        }

        private void AA_Bilder_Vor_Click(object sender, RoutedEventArgs e)
        {
            if (photocollection.MyIndex < PhotosCollection.photofiles.Length - 1)
            {
                photocollection.MyIndex++;
                Zeige_Foto();
            }
        }

        private void AA_Bilder_Vorschau_Click(object sender, RoutedEventArgs e)
        {
            OpenFile(photocollection.FileName);
        }

        // Schaltet um, ob das gezeigte Foto mit der Mail an den Kunden geht.
        private void E_MailIcon_Copy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mdbconnect.Update_SendImageMail(photocollection.FileName);
            Zeige_Foto();
        }

        #endregion

        #region Abschluss

        // Endzeit jetzt, mit RoundStop auf die Viertelstunde gerundet (Grenzen wie AA_GetStartZeit);
        // der Tag folgt der gerundeten Zeit.
        private void AA_Close_GetEndZeit_Click(object sender, RoutedEventArgs e)
        {
            DateTime Ende = DateTime.Now;
            if (RoundStop.IsChecked == true)
            {
                DateTime volleStunde = new DateTime(Ende.Year, Ende.Month, Ende.Day, Ende.Hour, 0, 0);
                double Minuten = (Ende - volleStunde).TotalMinutes;
                if (Minuten < 7) Ende = volleStunde;
                else if (Minuten <= 21) Ende = volleStunde.AddMinutes(15);
                else if (Minuten <= 42) Ende = volleStunde.AddMinutes(30);
                else if (Minuten < 52) Ende = volleStunde.AddMinutes(45);
                else Ende = volleStunde.AddHours(1);
            }
            AA_Close_Tag.Text = Ende.ToString("dd.MM.yyyy");
            AA_Close_Zeit.Text = Ende.ToString("HH:mm");
            Berechne_Stunden();
            Berechne_Summe();
        }

        // Zähler: nie unter 0; Pause und zzgl in Viertelstunden.
        private void AA_Close_Pause_kleiner_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_Pause = Math.Max(AA_Close_int_Pause - 0.25, 0);
            Berechne_Stunden();
            Berechne_Summe();
        }

        private void AA_Close_Pause_größer_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_Pause += 0.25;
            Berechne_Stunden();
            Berechne_Summe();
        }

        private void AA_Close_zzgl_kleiner_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_zzgl = Math.Max(AA_Close_int_zzgl - 0.25, 0);
            Berechne_Stunden();
            Berechne_Summe();
        }

        private void AA_Close_zzgl_größer_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_zzgl += 0.25;
            Berechne_Stunden();
            Berechne_Summe();
        }

        private void AA_Close_Anfahrt_kleiner_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_Anfahrt = Math.Max(AA_Close_int_Anfahrt - 1, 0);
            Berechne_Stunden();
            Berechne_Summe();
        }

        private void AA_Close_Anfahrt_größer_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_Anfahrt++;
            Berechne_Stunden();
            Berechne_Summe();
        }

        private void AA_Close_Mitarbeiter_kleiner_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_Mitarbeiter = Math.Max(AA_Close_int_Mitarbeiter - 1, 0);
            Berechne_Stunden();
            Berechne_Summe();
        }

        private void AA_Close_Mitarbeiter_größer_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_int_Mitarbeiter++;
            Berechne_Stunden();
            Berechne_Summe();
        }

        // Barzahlung: zeigt Netto- und Bruttosumme, die beim Öffnen der Karte ausgeblendet werden.
        private void AA_Close_Barzahlung_Click(object sender, RoutedEventArgs e)
        {
            Berechne_Stunden();
            Berechne_Summe();
            AA_Close_Label_Brutto.Visibility = Visibility.Visible;
            AA_Close_Berechnete_Summe.Visibility = Visibility.Visible;
            AA_Close_BerechnungPreisOhneMatLabel.Visibility = Visibility.Visible;
        }

        private void AA_Close_Unterschrift_reset_Click(object sender, RoutedEventArgs e)
        {
            AA_Close_Unterschrift.Strokes.Clear();
        }

        // Speichert den Auftrag (Kunden_Order, Kunden_Activity, kmNachweis); ein abgeschlossener
        // Auftrag wird danach von BW_Export als Temp\Export_<ID>.doc erzeugt, dessen
        // RunWorkerCompleted BW_TryToSendMail startet (Mail an die Zentrale, Kopie an den Kunden).
        private void AA_Close_Save_Click(object sender, RoutedEventArgs e)
        {
            if (!crypt.isItaDatetime(AA_Close_Tag.Text + " " + AA_Close_Zeit.Text))
            {
                MsgBox(0, 2, 1, "Bitte geben Sie die Endzeit des Arbeitsauftrags an!", "");
                return;
            }
            // Payedh und GesNetto zu den Feldern, wie sie jetzt stehen (die Endzeit kann getippt sein).
            Berechne_Stunden();
            Berechne_Summe();

            // Die Startzeit ist gültig, sonst wäre die Karte Abschluss nicht zu erreichen.
            if (Active_Order[0] == null) Active_Order = mdbconnect.get_newOrderID(Active_Kunde, Convert.ToDateTime(AA_StartTag.Text + " " + AA_StartZeit.Text), ActiveUser);

            // Unterschrift für die Unterschrift-Textmarke von BW_Export
            if (AA_Close_Unterschrift.Strokes.Count > 0)
            {
                exportToJPG.Export(AA_Close_Unterschrift, workingDir2 + "\\Temp\\Unterschrift" + Active_Order[0] + ".jpg");
            }

            // Die Stellen, die Add_newActivityWorkOrder liest; Pause und zzgl mit Punkt für SqlValue.
            string[] Übergabe = new string[20];
            Übergabe[0] = WPFRichToText(AA_Bemerkung_Bemerkung);
            Übergabe[1] = WPFRichToText(AA_Bemerkung_Material);
            Übergabe[2] = WPFRichToText(AA_Bemerkung_intBemerkung);
            Übergabe[3] = AA_Close_int_Mitarbeiter.ToString();
            Übergabe[4] = AA_Close_int_Anfahrt.ToString();
            Übergabe[5] = AA_Close_int_Pause.ToString(CultureInfo.InvariantCulture);
            Übergabe[7] = AA_Close_int_zzgl.ToString(CultureInfo.InvariantCulture);
            Übergabe[9] = AA_Close_OF.IsChecked == true ? "false" : "true";
            Übergabe[10] = AA_Close_MailCopy.IsChecked == true ? "true" : "false";
            Übergabe[12] = AA_StartTag.Text;
            Übergabe[13] = AA_StartZeit.Text;
            Übergabe[14] = AA_Close_Tag.Text;
            Übergabe[15] = AA_Close_Zeit.Text;
            Übergabe[16] = Payedh;
            Übergabe[17] = GesNetto;
            Übergabe[19] = AA_Close_ShowPreview.IsChecked == true ? "true" : "false";

            string[] Result = mdbconnect.Add_newActivityWorkOrder(Active_Kunde, Active_Order, AA_Tätigkeit_intCache, ActiveUser, Übergabe);
            if (Result[0] == "true")
            {
                AA_Close_Save.IsEnabled = false;
                UnsavedWorkOrder = false;
                dispatcherTimer.Stop();
                if (!BW_Export.IsBusy) BW_Export.RunWorkerAsync();
                MsgBox(0, 1, 1, "Der Arbeitsauftrag wurde erfolgreich gespeichert!", "");
            }
            else MsgBox(0, 2, 1, "Es ist ein Fehler beim Speichern des Arbeitsauftrags aufgetreten,\nder Vorgang wurde abgebrochen!", "");
        }

        // Startet die Mail-Warteschlange von Hand.
        private void E_MailIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ManSendMailStart = true;
            if (!BW_TryToSendMail.IsBusy) BW_TryToSendMail.RunWorkerAsync();
        }

        #endregion
    }
}
