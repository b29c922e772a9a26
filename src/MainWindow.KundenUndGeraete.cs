using System;
using System.Data;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using WpfOrderAgent;


namespace WpfOrderAgent {
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : Window {
        

        /// <summary>
        /// Sets fixed column widths, hides column 2, and also hides column 1 when a customer is
        /// selected. What is left of the grid width minus 20 is then split evenly among the widened
        /// columns. Example with ActualWidth 600 and a customer: used = 50+80+60 = 190, rest = 390,
        /// so columns 3 and 4 become 275 and 255. All errors are swallowed, including a grid with
        /// fewer than five columns.
        /// </summary>
        public void Autosize_DGV_AA_KundenDevice() {
            try {
                try {
                    bool kundeSelected = crypt.isItaDouble(Active_Kunde[0]);
                    DGV_AA_KundenDevice.Columns[0].Width = 50;
                    DGV_AA_KundenDevice.Columns[1].Width = 80;
                    DGV_AA_KundenDevice.Columns[2].Width = 0;
                    DGV_AA_KundenDevice.Columns[2].Visibility = Visibility.Hidden;
                    DGV_AA_KundenDevice.Columns[3].Width = 80;
                    DGV_AA_KundenDevice.Columns[4].Width = 60;
                    if (kundeSelected) {
                        DGV_AA_KundenDevice.Columns[1].Width = 0;
                        DGV_AA_KundenDevice.Columns[1].Visibility = Visibility.Hidden;
                    } else {
                    }
                    double usedWidth = 0;
                    int visibleColumns = 0;
                    int i = 0;
                    for (; i<DGV_AA_KundenDevice.Columns.Count; i++) {
                        // Columns at 5 pixels or less, i.e. the hidden ones set to 0, are left out
                        // of the used width.
                        if (DGV_AA_KundenDevice.Columns[i].Width.DisplayValue > 5) {
                            usedWidth = usedWidth + DGV_AA_KundenDevice.Columns[i].Width.DisplayValue;
                            visibleColumns = visibleColumns + 1;
                        }
                    }
                    double gridWidth = DGV_AA_KundenDevice.ActualWidth;
                    double restWidth = gridWidth - usedWidth - 20;
                    if (kundeSelected) {
                        DGV_AA_KundenDevice.Columns[3].Width = DGV_AA_KundenDevice.Columns[3].Width.DisplayValue + (restWidth / 2);
                        DGV_AA_KundenDevice.Columns[4].Width = DGV_AA_KundenDevice.Columns[4].Width.DisplayValue + (restWidth / 2);
                    } else {
                        DGV_AA_KundenDevice.Columns[1].Width = DGV_AA_KundenDevice.Columns[1].Width.DisplayValue + (restWidth / 3);
                        DGV_AA_KundenDevice.Columns[3].Width = DGV_AA_KundenDevice.Columns[3].Width.DisplayValue + (restWidth / 3);
                        DGV_AA_KundenDevice.Columns[4].Width = DGV_AA_KundenDevice.Columns[4].Width.DisplayValue + (restWidth / 3);
                    }
                } catch {
                }
            }
            catch (Exception) {
            }
        }
        
        /// <summary>
        /// In landscape (width greater than height) the tabs go on the left, otherwise on top. This
        /// only applies while the work-order tab control is visible.
        /// </summary>
        public void WindowAutoSize() {
            if ((TabControl_Arbeitsauftrag.Visibility == Visibility.Visible)) {
                if ((this.Width > this.Height)) {
                    TabControl_Arbeitsauftrag.TabStripPlacement = Dock.Left;
                } else {
                    TabControl_Arbeitsauftrag.TabStripPlacement = Dock.Top;
                }
            }
        }
        
        /// <summary>
        /// Hides every content panel. Header controls such as the logo, labels and buttons are not
        /// touched here. The message panel's opacity is also reset to 0.
        /// </summary>
        public void UnvisibleAllWindows() {
            // Kunden
            Kunde_Übersicht.Visibility = System.Windows.Visibility.Hidden;
            Kunde_Neu.Visibility = System.Windows.Visibility.Hidden;
            MainMenu.Visibility = System.Windows.Visibility.Hidden;
            StoryMsgBoxPanel.Visibility = System.Windows.Visibility.Hidden;
            StoryMsgBoxPanel.Opacity = 0;
            TempFolder.Visibility = System.Windows.Visibility.Hidden;
            Kunde_Devices.Visibility = System.Windows.Visibility.Hidden;
            LoginPanel.Visibility = System.Windows.Visibility.Hidden;
            LoginError.Visibility = System.Windows.Visibility.Hidden;
            TabControl_Arbeitsauftrag.Visibility = System.Windows.Visibility.Hidden;
            Device_Neu.Visibility = System.Windows.Visibility.Hidden;
            DGV_WorkOrderPreview.Visibility = System.Windows.Visibility.Hidden;
            Kunde_WorkerOrderPreview.Visibility = System.Windows.Visibility.Hidden;
            Einstellungen.Visibility = System.Windows.Visibility.Hidden;
            StartPanel.Visibility = System.Windows.Visibility.Hidden;
            Panel_DeviceHistory.Visibility = System.Windows.Visibility.Hidden;
            kmNachweis.Visibility = System.Windows.Visibility.Hidden;
            Registrierung.Visibility = System.Windows.Visibility.Hidden;
            ModulRegistrierung.Visibility = System.Windows.Visibility.Hidden;
        }
        
        /// <summary>
        /// Each navigable view pushes its own name onto the history unless bt_zurück_Click is
        /// replaying it. The pointer is incremented before writing, so slot 0 stays empty and the
        /// first entry sits at 1.
        /// </summary>
        private void bt_Kunde_Click(object sender, RoutedEventArgs e) {
            FilterString_Kunden = "";
            BW_KundenPreview.RunWorkerAsync();
            if ((zurückButtonPressed == false)) {
                WindowZeiger = (WindowZeiger + 1);
                // This string must match the comparison in bt_zurück_Click exactly, or Back falls
                // through to the main menu.
                WindowZeigerArray[WindowZeiger] = "bt_Kunde_Click";
            }
            LabelMain.Content = "Kunden Übersicht";
        }
        
        private void bt_NeuerKunde_Click(object sender, RoutedEventArgs e) {
            UnvisibleAllWindows();
            bt_Kundelöschen.Visibility = Visibility.Hidden;
            Kunde_Neu_ID.Text = "";
            bt_KundeAnlegen.Content = "Kunde anlegen";
            Kunde_Neu_Firma.Text = "";
            Kunde_Neu_Name.Text = "";
            Kunde_Neu_Straße.Text = "";
            Kunde_Neu_PLZ_Ort.Text = "";
            Kunde_Neu_Telefon.Text = "";
            Kunde_Neu_Mail.Text = "";
            Kunde_Neu_Fax.Text = "";
            Kunde_Neu.Visibility = Visibility.Visible;
            if ((zurückButtonPressed == false)) {
                WindowZeiger = (WindowZeiger + 1);
                WindowZeigerArray[WindowZeiger] = "bt_NeuerKunde_Click";
            }
            LabelMain.Content = "neuer Kunde";
        }
        
        /// <summary>
        /// Back steps the pointer down one and re-invokes the handler recorded there.
        /// zurückButtonPressed stops that handler from pushing itself again. Example: history [_,
        /// Kunde, Devices] at pointer 2 moves to pointer 1, runs bt_Kunde_Click, and clears slot 2.
        /// A name with no match shows the main menu.
        /// </summary>
        private void bt_zurück_Click(object sender, RoutedEventArgs e) {
            if (((WindowZeiger > 0) && ((WindowZeigerArray[WindowZeiger] != null) || (WindowZeigerArray[WindowZeiger] != "")))) {
                UnvisibleAllWindows();
                WindowZeiger = WindowZeiger -1;
                bool handled = false;
                zurückButtonPressed = true;
                if ((WindowZeigerArray[WindowZeiger] == "bt_NeuerKunde_Click")) {
                    bt_NeuerKunde_Click(sender, e);
                    handled = true;
                }
                if ((WindowZeigerArray[WindowZeiger] == "bt_Kunde_Click")) {
                    bt_Kunde_Click(sender, e);
                    handled = true;
                }
                if ((WindowZeigerArray[WindowZeiger] == "bt_Kunde_Edit_Click")) {
                    bt_Kunde_Edit_Click(sender, e);
                    handled = true;
                }
                if ((WindowZeigerArray[WindowZeiger] == "bt_NeuesDevice_Click")) {
                    bt_NeuesDevice_Click(sender, e);
                    handled = true;
                }
                if ((WindowZeigerArray[WindowZeiger] == "bt_Device_Edit_Click")) {
                    bt_Device_Edit_Click(sender, e);
                    handled = true;
                }
                if ((WindowZeigerArray[WindowZeiger] == "bt_Devices_Click")) {
                    bt_Devices_Click(sender, e);
                    handled = true;
                }
                if ((WindowZeigerArray[WindowZeiger] == "bt_Arbeitsauftrag")) {
                    bt_Arbeitsauftrag_Click(sender, e);
                    handled = true;
                }
                if ((handled == false)) {
                    ShowMainMenu();
                }
                // The slot just left is cleared after the replay. The replayed handler wrote
                // nothing, because the flag was still set.
                WindowZeigerArray[WindowZeiger + 1] = null;
                zurückButtonPressed = false;
            } else {
                ShowMainMenu();
            }
        }
        
        /// <summary>
        /// Either company or name is enough; street, postcode/town and mail are required. The three
        /// numeric fields must pass isItaDouble, while phone and fax are optional. Each checked
        /// field turns pink or back to white on every click.
        /// </summary>
        private void bt_KundeAnlegen_Click(object sender, RoutedEventArgs e) {
            bool newKundeError = false;
            if (((Kunde_Neu_Firma.Text == "") && (Kunde_Neu_Name.Text == ""))) {
                newKundeError = true;
                Kunde_Neu_Firma.Background = Brushes.Pink;
                Kunde_Neu_Name.Background = Brushes.Pink;
            } else {
                Kunde_Neu_Firma.Background = Brushes.White;
                Kunde_Neu_Name.Background = Brushes.White;
            }
            if ((Kunde_Neu_Straße.Text == "")) {
                newKundeError = true;
                Kunde_Neu_Straße.Background = Brushes.Pink;
            } else {
                Kunde_Neu_Straße.Background = Brushes.White;
            }
            if ((Kunde_Neu_PLZ_Ort.Text == "")) {
                newKundeError = true;
                Kunde_Neu_PLZ_Ort.Background = Brushes.Pink;
            } else {
                Kunde_Neu_PLZ_Ort.Background = Brushes.White;
            }
            if ((Kunde_Neu_Mail.Text == "")) {
                newKundeError = true;
                Kunde_Neu_Mail.Background = Brushes.Pink;
            } else {
                Kunde_Neu_Mail.Background = Brushes.White;
            }
            if ((crypt.isItaDouble(Kunde_Neu_Anfahrt.Text) == false)) {
                newKundeError = true;
                Kunde_Neu_Anfahrt.Background = Brushes.Pink;
            } else {
                Kunde_Neu_Anfahrt.Background = Brushes.White;
            }
            if ((crypt.isItaDouble(Kunde_Neu_StdSatz.Text) == false)) {
                newKundeError = true;
                Kunde_Neu_StdSatz.Background = Brushes.Pink;
            } else {
                Kunde_Neu_StdSatz.Background = Brushes.White;
            }
            if ((crypt.isItaDouble(Kunde_Neu_km.Text) == false)) {
                newKundeError = true;
                Kunde_Neu_km.Background = Brushes.Pink;
            } else {
                Kunde_Neu_km.Background = Brushes.White;
            }
            if ((newKundeError == true)) {
                MsgBox(0, 2, 1, "Bitte prüfen Sie Ihre Eingabe,\nder Vorgang wurde abgebrochen", "HideMsgBox");
            } else {
                // The slot order is what add_AddKunde receives. An empty ID in slot 7 means a new
                // customer and a filled one an edit. Only a new customer triggers the
                // "UpdateKundenPreview" follow-up.
                string[] kundeDaten = new string[99];
                kundeDaten[0] = Kunde_Neu_Firma.Text;
                kundeDaten[1] = Kunde_Neu_Name.Text;
                kundeDaten[2] = Kunde_Neu_Straße.Text;
                kundeDaten[3] = Kunde_Neu_PLZ_Ort.Text;
                kundeDaten[4] = Kunde_Neu_Telefon.Text;
                kundeDaten[5] = Kunde_Neu_Mail.Text;
                kundeDaten[6] = Kunde_Neu_Fax.Text;
                kundeDaten[7] = Kunde_Neu_ID.Text;
                kundeDaten[8] = Kunde_Neu_Anfahrt.Text;
                kundeDaten[9] = Kunde_Neu_StdSatz.Text;
                kundeDaten[10] = Kunde_Neu_km.Text;
                bool success = mdbconnect.add_AddKunde(kundeDaten);
                if ((success == true)) {
                    if ((kundeDaten[7] == "")) {
                        MsgBox(0, 1, 1, "Der Kunde wurde erfolgreich angelegt!", "UpdateKundenPreview");
                    } else {
                        MsgBox(0, 1, 1, "Der Kunde wurde erfolgreich Bearbeitet!", "");
                    }
                } else {
                    if ((kundeDaten[7] == "")) {
                        MsgBox(0, 2, 1, "Es ist ein Fehler beim Anlegen des Kunden aufgetreten,\nder Vorgang wurde abgebrochen!", "");
                    } else {
                        MsgBox(0, 2, 1, "Es ist ein Fehler beim Bearbeiten des Kunden aufgetreten,\nder Vorgang wurde abgebrochen!", "");
                    }
                }
            }
        }
        
        /// <summary>
        /// Only clicks on an element whose Parent is a DataGridCell change the selection. Clicks
        /// elsewhere still reload details at the end if a valid customer id is already active.
        /// </summary>
        private void DGV_Kunden_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.IInputElement ie = e.MouseDevice.DirectlyOver;
            if (((ie != null) 
                        && (ie is FrameworkElement))) {
                if ((((FrameworkElement)(ie)).Parent is DataGridCell)) {
                    var grid = sender as DataGrid;
                    if (((grid != null) 
                                && (grid.SelectedItems != null))) {
                        if ((grid.SelectedItems.Count == 1)) {
                            var selectedItem = grid.SelectedItem as DataRowView;
                            if ((selectedItem != null)) {
                                DGV_Kunde_SelID.Text = selectedItem.Row.ItemArray[0].ToString();
                                DGV_Kunde_SelFaName.Text = (selectedItem.Row.ItemArray[1].ToString() + (" " + selectedItem.Row.ItemArray[2].ToString()));
                                Reset_Kunde();
                                // The id is written after Reset_Kunde, and get_KundenDetails below
                                // replaces the whole array from that id.
                                Active_Kunde[0] = selectedItem.Row.ItemArray[0].ToString();
                            } else {
                                Reset_Kunde();
                                DGV_Kunde_SelID.Text = "";
                                DGV_Kunde_SelFaName.Text = "";
                            }
                        }
                    }
                }
            }
            if (crypt.isItaDouble(Active_Kunde[0])) {
                Active_Kunde = mdbconnect.get_KundenDetails(Active_Kunde);
            }
        }
        
        private void bt_SelectKunde_Click(object sender, RoutedEventArgs e) {
            if (crypt.isItaDouble(Active_Kunde[0])) {
                Reset_Kunde_Device();
                ShowMainMenu();
            } else {
                MsgBox(0, 2, 1, "Bitte wählen Sie einen Kunden aus", "");
            }
        }
        
        private void bt_Kunde_Edit_Click(object sender, RoutedEventArgs e) {
            if (crypt.isItaDouble(Active_Kunde[0])) {
                UnvisibleAllWindows();
                bt_Kundelöschen.Visibility = Visibility.Visible;
                Kunde_Neu_ID.Text = Active_Kunde[0];
                bt_KundeAnlegen.Content = "Kunden Bearbeiten";
                Kunde_Neu.Visibility = Visibility.Visible;
                if ((zurückButtonPressed == false)) {
                    WindowZeiger = (WindowZeiger + 1);
                    WindowZeigerArray[WindowZeiger] = "bt_Kunde_Edit_Click";
                }
                LabelMain.Content = "Kunde Bearbeiten";
                Kunde_Neu_Firma.Text = Active_Kunde[1];
                Kunde_Neu_Name.Text = Active_Kunde[2];
                Kunde_Neu_Straße.Text = Active_Kunde[3];
                Kunde_Neu_PLZ_Ort.Text = Active_Kunde[4];
                Kunde_Neu_Telefon.Text = Active_Kunde[5];
                Kunde_Neu_Mail.Text = Active_Kunde[6];
                Kunde_Neu_Fax.Text = Active_Kunde[7];
                // Stored values are shown with a comma as the decimal separator, e.g. "12.5" is
                // shown as "12,5".
                Kunde_Neu_Anfahrt.Text = Active_Kunde[8].Replace('.', ',');
                Kunde_Neu_StdSatz.Text = Active_Kunde[9].Replace('.', ',');
                Kunde_Neu_km.Text = Active_Kunde[10].Replace('.', ',');
            } else {
                MsgBox(0, 2, 1, "Bitte wählen Sie einen Kunden aus!", "");
            }
        }
        
        /// <summary>
        /// Without a selected customer, this button opens the device filter dialog instead of the
        /// device list.
        /// </summary>
        private void bt_Devices_Click(object sender, RoutedEventArgs e) {
            if (crypt.isItaDouble(Active_Kunde[0])) {
                FilterString_KundenDevices = "";
                BW_KundenDevices.RunWorkerAsync();
                if ((zurückButtonPressed == false)) {
                    WindowZeiger = (WindowZeiger + 1);
                    WindowZeigerArray[WindowZeiger] = "bt_Devices_Click";
                }
                LabelMain.Content = "Geräte";
            } else {
                MsgBox(1, 0, 3, "GeräteID / Name", "KundenDeviceFilter");
            }
        }
        
        private void bt_Reset_Click(object sender, RoutedEventArgs e) {
            if ((UnsavedWorkOrder == true)) {
                MsgBox(0, 3, 2, "Wollen Sie den Kunden wirklich freigeben, \noffene Arbeitsaufträge gehen hierbei verloren?", "KundeFreigeben");
            } else {
                MsgBox(0, 3, 2, "Wollen Sie den Kunden wirklich freigeben?", "KundeFreigeben");
            }
        }
        
        private void bt_Kunde_Filter_Click(object sender, RoutedEventArgs e) {
            MsgBox(1, 0, 3, "Kunde", "KundenFilter");
        }
        
        private void bt_SelectGerät_Click(object sender, RoutedEventArgs e) {
            if (crypt.isItaDouble(Active_Kunde[0])) {
                ShowMainMenu();
            } else {
                MsgBox(0, 2, 1, "Bitte wählen Sie einen Kunden aus", "");
            }
        }
        
        /// <summary>
        /// The device row supplies the customer id from column 2 and device id, name and column 4
        /// from columns 0, 3 and 4. Column 4 becomes Active_Device[2], which bt_Device_Edit_Click
        /// shows in Device_Neu_EAN. The customer details are then loaded from that id.
        /// </summary>
        private void DGV_KundenDevice_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.IInputElement ie = e.MouseDevice.DirectlyOver;
            if (((ie != null) 
                        && (ie is FrameworkElement))) {
                if ((((FrameworkElement)(ie)).Parent is DataGridCell)) {
                    var grid = sender as DataGrid;
                    if (((grid != null) 
                                && (grid.SelectedItems != null))) {
                        if ((grid.SelectedItems.Count == 1)) {
                            var selectedItem = grid.SelectedItem as DataRowView;
                            if ((selectedItem != null)) {
                                Reset_Kunde();
                                Active_Kunde[0] = selectedItem.Row.ItemArray[2].ToString();
                                Active_Device[0] = selectedItem.Row.ItemArray[0].ToString();
                                Active_Device[1] = selectedItem.Row.ItemArray[3].ToString();
                                Active_Device[2] = selectedItem.Row.ItemArray[4].ToString();
                                Active_Kunde = mdbconnect.get_KundenDetails(Active_Kunde);
                            } else {
                                Reset_Kunde();
                                DGV_Kunde_SelID.Text = "";
                                DGV_Kunde_SelFaName.Text = "";
                            }
                        }
                    }
                }
            }
        }
        
        private void bt_Reset_Copy_Click(object sender, RoutedEventArgs e) {
            Reset_Kunde_Device();
            ShowMainMenu();
        }
        
        private void bt_KundeDevice_Filter_Click(object sender, RoutedEventArgs e) {
            MsgBox(1, 0, 3, "GeräteID / Name", "KundenDeviceFilter");
        }
        
        private void bt_Kundelöschen_Click(object sender, RoutedEventArgs e) {
            MsgBox(0, 2, 2, "Möchten Sie den Kunden \n" + (Active_Kunde[1] + (" (" + (Active_Kunde[2] + ")\nwirklich löschen?"))), "DeleteKunde");
        }
        
        private void Image_MouseUp_1(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if ((ActiveUser[0] == "true")) {
                ShowMainMenu();
            }
        }
        
        private void bt_Login_Panel_break_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
        
        private void bt_Login_Panel_Login_Click(object sender, RoutedEventArgs e) {
            // ActiveUser is replaced as a whole; only "true" in slot 0 counts as logged in. On
            // failure the password box is emptied.
            ActiveUser = mdbconnect.get_User(LoginScreen_Benutzer.Text, LoginScreen_Passwort.Password);
            if ((ActiveUser[0] == "true")) {
                LoginError.Visibility = Visibility.Hidden;
                ShowMainMenu();
            } else {
                LoginScreen_Passwort.Password = "";
                LoginError.Visibility = Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Recorded as "bt_Arbeitsauftrag", without "_Click"; bt_zurück_Click compares against this
        /// exact string.
        /// </summary>
        private void bt_Arbeitsauftrag_Click(object sender, RoutedEventArgs e) {
            FilterString_Kunden = "";
            BW_WorkOrderPreview.RunWorkerAsync();
            if ((zurückButtonPressed == false)) {
                WindowZeiger = (WindowZeiger + 1);
                WindowZeigerArray[WindowZeiger] = "bt_Arbeitsauftrag";
            }
            LabelMain.Content = "Arbeitsaufträge";
        }
        
        public void Set_AA_Vorschau() {
            VorschauRB.Document.Blocks.Clear();
            VorschauRB.Document.Blocks.Add(new Paragraph(new Run(crypt.ConvertTätigkeitToString(AA_Tätigkeit_intCache))));
        }
        
        private void testButton_Click(object sender, RoutedEventArgs e) {
            if (crypt.isItaDouble(Active_Kunde[0])) {
            }
        }
        
        /// <summary>
        /// With rounding enabled, the start time snaps by minutes past the full hour, seconds
        /// included. Up to 21 gives :15, up to 42 gives :30, under 52 gives :45, and 52 or more
        /// gives the next full hour. Example: 10:23 gives 10:30, and 23:55 gives 00:00 with the
        /// date moved to the next day.
        /// </summary>
        private void AA_GetStartZeit_Click(object sender, RoutedEventArgs e) {
            DateTime volleStunde;
            TimeSpan abstand;
            if ((RoundStart.IsChecked == false)) {
                AA_StartTag.Text = DateTime.Now.ToString("dd.MM.yyyy");
                AA_StartZeit.Text = DateTime.Now.ToString("HH:mm");
            } else {
                // Builds the full hour by formatting with "00" minutes and parsing it back with
                // Convert.ToDateTime, which uses the current culture.
                volleStunde = Convert.ToDateTime(DateTime.Now.ToString("dd.MM.yyyy HH:00"));
                abstand = DateTime.Now - volleStunde;
                AA_StartTag.Text = DateTime.Now.ToString("dd.MM.yyyy");
                if ((abstand.TotalMinutes < 7)) {
                    AA_StartZeit.Text = DateTime.Now.ToString("HH:00");
                }
                if (((abstand.TotalMinutes <= 21) 
                            && (abstand.TotalMinutes > 7))) {
                    AA_StartZeit.Text = DateTime.Now.ToString("HH:15");
                }
                if (((abstand.TotalMinutes <= 42) 
                            && (abstand.TotalMinutes > 21))) {
                    AA_StartZeit.Text = DateTime.Now.ToString("HH:30");
                }
                if (((abstand.TotalMinutes < 52) 
                            && (abstand.TotalMinutes > 42))) {
                    AA_StartZeit.Text = DateTime.Now.ToString("HH:45");
                }
                if ((abstand.TotalMinutes >= 52)) {
                    AA_StartTag.Text = DateTime.Now.AddHours(1).ToString("dd.MM.yyyy");
                    AA_StartZeit.Text = DateTime.Now.AddHours(1).ToString("HH:00");
                }
            }
        }
        
        /// <summary>
        /// Acts only while Arbeitsauftrag_Aktiv is set. SelectionChanged is a routed event, so
        /// selection changes in lists or combo boxes inside the tabs also arrive here. Any tab past
        /// 0 requires a parseable start date and time.
        /// </summary>
        private void TabControl_Arbeitsauftrag_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if ((Arbeitsauftrag_Aktiv == true)) {
                Panel_DeviceHistory.Visibility = Visibility.Hidden;
                WindowAutoSize();
                if ((TabControl_Arbeitsauftrag.SelectedIndex != 0)) {
                    if ((crypt.isItaDatetime((AA_StartTag.Text + (" " + AA_StartZeit.Text))) == false)) {
                        MsgBox(0, 2, 1, "Bitte geben Sie die Startzeit des Arbeitsauftrags an!", "SetToDefaultAA");
                    } else {
                        if ((TabControl_Arbeitsauftrag.SelectedIndex != 0)) {
                            // PictureStartTime is set whenever the module is active. The timer
                            // starts only if the AA_BildImportActive setting has "true" in element
                            // 3.
                            if ((Modul_AutoImageImport == true)) {
                                PictureStartTime = System.DateTime.Now;
                                string[] bildImport = mdbconnect.get_GlobVar("AA_BildImportActive");
                                if ((bildImport[3] == "true")) {
                                    dispatcherTimer.Start();
                                }
                            }
                        }
                        // Any switch past tab 0 with a valid start time marks the work order as
                        // unsaved.
                        UnsavedWorkOrder = true;
                        if ((TabControl_Arbeitsauftrag.SelectedIndex == 1)) {
                            string tätigkeit = WPFRichToText(AA_TätigkeitRich);
                            // A text of "?\r\n" is treated the same as an empty activity field.
                            if (((tätigkeit == "") 
                                        || (tätigkeit == "?\r\n"))) {
                                AA_Tätigkeit_Entfernen.IsEnabled = false;
                                AA_Tätigkeit_Übernehmen.IsEnabled = false;
                                AA_Tätigkeit_Neu.IsEnabled = true;
                                AA_TätigkeitChanged = false;
                            } else {
                                AA_Tätigkeit_Entfernen.IsEnabled = true;
                                AA_Tätigkeit_Übernehmen.IsEnabled = true;
                                AA_Tätigkeit_Neu.IsEnabled = true;
                            }
                        }
                        // PhotosCollection is created once, on the first visit to tab 3, and
                        // reused afterwards.
                        if ((TabControl_Arbeitsauftrag.SelectedIndex == 3)) {
                            if ((photocollection == null)) {
                                photocollection = new PhotosCollection(workingDir2, mdbconnect, crypt);
                            }
                            AA_Bilder_KundeGlob_Click(sender, e);
                        }
                        if ((TabControl_Arbeitsauftrag.SelectedIndex == 4)) {
                            Set_AA_Vorschau();
                        }
                        // Tab 5 starts from a clean state: the brutto and sum labels are hidden,
                        // the signature is cleared, and hours and sum are recalculated.
                        // Active_Kunde[6] is the customer's mail address, the same slot the edit
                        // form loads into Kunde_Neu_Mail.
                        if ((TabControl_Arbeitsauftrag.SelectedIndex == 5)) {
                            AA_Close_Label_Brutto.Visibility = Visibility.Hidden;
                            AA_Close_Berechnete_Summe.Visibility = Visibility.Hidden;
                            AA_Close_BerechnungPreisOhneMatLabel.Visibility = Visibility.Hidden;
                            AA_Close_Unterschrift.Strokes.Clear();
                            AA_CloseStartLabel.Content = (AA_StartTag.Text + (" " + AA_StartZeit.Text));
                            Berechne_Stunden();
                            Berechne_Summe();
                            AA_Close_MailCopy.Content = "Kopie per Mail an: " + Active_Kunde[6];
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// With backup-on-close enabled, the window closes only if Backup leaves BackupError false;
        /// otherwise it stays open.
        /// </summary>
        private void bt_Close_Click(object sender, RoutedEventArgs e) {
            if ((DB_SicherungAfterClose == true)) {
                Backup();
                if ((BackupError == false)) {
                    this.Close();
                }
            } else {
                this.Close();
            }
        }
        
        /// <summary>
        /// A fresh array of ten nulls means ActiveUser[0] is no longer "true", and BW_Start reruns
        /// the start sequence. RunWorkerAsync throws if BW_Start is still running.
        /// </summary>
        private void bt_Logout_Click(object sender, RoutedEventArgs e) {
            ActiveUser = new string[10];
            BW_Start.RunWorkerAsync();
        }
        
        private void bt_NeuesDevice_Click(object sender, RoutedEventArgs e) {
            UnvisibleAllWindows();
            Device_Neu.Visibility = Visibility.Visible;
            Device_Neu_ID.Text = "";
            if ((zurückButtonPressed == false)) {
                WindowZeiger = (WindowZeiger + 1);
                WindowZeigerArray[WindowZeiger] = "bt_NeuesDevice_Click";
            }
        }
        
        /// <summary>
        /// A device can be saved only under a selected customer, and only its name is required.
        /// Device_Neu_ID is empty for a new device and filled when editing, and is passed in slot
        /// 0.
        /// </summary>
        private void bt_NeuesDeviceAnlegen_Click(object sender, RoutedEventArgs e) {
            if ((crypt.isItaDouble(Active_Kunde[0]) == true)) {
                bool newDeviceError = false;
                if ((Device_Neu_Name.Text == "")) {
                    newDeviceError = true;
                    Device_Neu_Name.Background = Brushes.Pink;
                } else {
                    Device_Neu_Name.Background = Brushes.White;
                }
                if ((newDeviceError == false)) {
                    string[] deviceDaten = new string[10];
                    deviceDaten[0] = Device_Neu_ID.Text;
                    deviceDaten[1] = Device_Neu_Name.Text;
                    deviceDaten[2] = Device_Neu_EAN.Text;
                    bool success = mdbconnect.add_AddKundeDevice(deviceDaten, Active_Kunde);
                    if ((success == true)) {
                        MsgBox(0, 1, 1, "Das Device wurde erfolgreich erstellt und zugewiesen!", "");
                    } else {
                        MsgBox(0, 2, 1, "Es ist ein Fehler beim Erstellen des Datensatzes aufgetreten, der Vorgang wurde abgebrochen!", "");
                    }
                } else {
                    MsgBox(0, 2, 1, "Bitte prüfen Sie Ihre Eingabe!", "");
                }
            } else {
                MsgBox(0, 2, 1, "dem Device wurde kein Kunde zugewiesen, Vorgang abgebrochen!", "");
            }
        }
        
        private void bt_DeviceLöschen_Click(object sender, RoutedEventArgs e) {
            if ((crypt.isItaDouble(Active_Device[0]) == true)) {
                MsgBox(0, 3, 2, "Wollen Sie das aktive Device wirklich löschen?", "DeleteDevice");
            } else {
                MsgBox(0, 2, 1, "Bitte wählen Sie das zu löschende Device aus", "");
            }
        }
        
        private void bt_Device_Edit_Click(object sender, RoutedEventArgs e) {
            UnvisibleAllWindows();
            Device_Neu.Visibility = Visibility.Visible;
            Device_Neu_ID.Text = Active_Device[0];
            Device_Neu_Name.Text = Active_Device[1];
            Device_Neu_EAN.Text = Active_Device[2];
            if ((zurückButtonPressed == false)) {
                WindowZeiger = (WindowZeiger + 1);
                WindowZeigerArray[WindowZeiger] = "bt_Device_Edit_Click";
            }
        }
        
        private void AA_DeviceFrei_Click(object sender, RoutedEventArgs e) {
            Reset_Kunde_Device();
        }
        
        /// <summary>
        /// The device may be switched only when the activity text is unchanged or the document
        /// holds just "\r\n". Otherwise the user is asked to save or discard first.
        /// </summary>
        private void DGV_AA_KundenDevice_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.IInputElement ie = e.MouseDevice.DirectlyOver;
            if (((ie != null) 
                        && (ie is FrameworkElement))) {
                if ((((FrameworkElement)(ie)).Parent is DataGridCell)) {
                    var grid = sender as DataGrid;
                    if (((grid != null) 
                                && (grid.SelectedItems != null))) {
                        if ((grid.SelectedItems.Count == 1)) {
                            string tätigkeitText = new TextRange(AA_TätigkeitRich.Document.ContentStart, AA_TätigkeitRich.Document.ContentEnd).Text;
                            if (((AA_TätigkeitChanged == false) 
                                        || (tätigkeitText == "\r\n"))) {
                                var selectedItem = grid.SelectedItem as DataRowView;
                                if ((selectedItem != null)) {
                                    Reset_Kunde_Device();
                                    Active_Device[0] = selectedItem.Row.ItemArray[0].ToString();
                                    Active_Device[1] = selectedItem.Row.ItemArray[3].ToString();
                                    LabelMain_SelectedDevice.Content = ("Gerät: " + (Active_Device[1] + (" (" + (Active_Device[0] + ")"))));
                                    AA_TätigkeitRich.Document.Blocks.Clear();
                                    // The flag is reset after the document is cleared, because the
                                    // clear itself goes through RichTextBox_TextChanged_1 and sets
                                    // it to true.
                                    AA_TätigkeitChanged = false;
                                } else {
                                    Reset_Kunde_Device();
                                    DGV_Kunde_SelID.Text = "";
                                    DGV_Kunde_SelFaName.Text = "";
                                    LabelMain_SelectedDevice.Content = "Gerät:";
                                    AA_TätigkeitRich.Document.Blocks.Clear();
                                    AA_TätigkeitChanged = false;
                                }
                            } else {
                                MsgBox(0, 2, 1, "Bitte übernehmen oder Verwerfen Sie die Änderungen\nbevor Sie das Gerät wechseln", "");
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Any edit of the activity text marks it as changed, disables removal and enables "new".
        /// </summary>
        private void RichTextBox_TextChanged_1(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            AA_TätigkeitChanged = true;
            try {
                AA_Tätigkeit_Entfernen.IsEnabled = false;
            } catch {
            }
            try {
                AA_Tätigkeit_Neu.IsEnabled = true;
            } catch {
            }
        }
        
        /// <summary>
        /// "Neu" passes true and "Übernehmen" passes false to Set_AA_Tätigkeit_intCache. Both
        /// refuse an empty text.
        /// </summary>
        private void AA_Tätigkeit_Neu_Click(object sender, RoutedEventArgs e) {
            if ((WPFRichToText(AA_TätigkeitRich) != "")) {
                Set_AA_Tätigkeit_intCache(Active_Device, WPFRichToText(AA_TätigkeitRich), true);
            } else {
                MsgBox(0, 1, 1, "Tätigkeitsfeld ist unausgefüllt,Vorgang abgebrochen!", "");
            }
        }
        
        private void AA_Tätigkeit_Übernehmen_Click(object sender, RoutedEventArgs e) {
            if ((WPFRichToText(AA_TätigkeitRich) != "")) {
                Set_AA_Tätigkeit_intCache(Active_Device, WPFRichToText(AA_TätigkeitRich), false);
            } else {
                MsgBox(0, 1, 1, "Tätigkeitsfeld ist unausgefüllt,Vorgang abgebrochen!", "");
            }
        }
    }
}
