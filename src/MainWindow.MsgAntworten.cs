/*
 * Carries out the Okay answer of the message box. The code that the last MsgBox call stored in
 * Msg_InternalCode selects the branch; most branches start a background reload, delete a record,
 * switch the view or check input. A branch that shows a follow-up box sets OpenMessageBox, so the
 * closing HideMsgBox call is skipped and the new box stays visible. The small handlers below
 * toggle the on-screen keyboard, colour focused forms, open the device search box with the code
 * AA_DeviceFilter and show or hide the device history.
 */
using System.IO;
using System.Windows;

namespace WpfOrderAgent
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Antwort "Okay"/"Ja" der Messagebox, das Gegenstück zu Msg_Abbrechen_Click. Öffnet ein
        /// Zweig eine Folgemeldung, bleibt die Box offen.
        /// </summary>
        private void Msg_Okay_Click(object sender, RoutedEventArgs e)
        {
            // Every branch that calls MsgBox has to set this first. If it stays false, HideMsgBox
            // at the end hides the new box again.
            bool OpenMessageBox = false;
            // MsgBox überschreibt Msg_InternalCode, darum wird der Code vorher gemerkt.
            string code = Msg_InternalCode;

            // Close returns to this method. No later branch matches CloseApp, so only HideMsgBox
            // still runs.
            if (code == "CloseApp") Close();

            // Kunden und Geräte
            if (code == "KundenFilter")
            {
                FilterString_Kunden = UserSearchString.Text;
                BW_KundenPreview.RunWorkerAsync();
            }
            // AA_DeviceFilter: dieselbe Suche aus dem offenen Arbeitsauftrag; Abbrechen schließt dort nur die Box.
            if (code == "KundenDeviceFilter" || code == "AA_DeviceFilter")
            {
                FilterString_KundenDevices = UserSearchString.Text;
                BW_KundenDevices.RunWorkerAsync();
            }
            if (code == "UpdateKundenPreview") BW_KundenPreview.RunWorkerAsync();
            // Order: remove the record, clear the active customer, then reload the preview list
            // without that customer.
            if (code == "DeleteKunde")
            {
                mdbconnect.Del_Kunde(Active_Kunde);
                Reset_Kunde();
                BW_KundenPreview.RunWorkerAsync();
            }
            if (code == "DeleteDevice")
            {
                mdbconnect.Del_KundeDevice(Active_Device);
                Reset_Kunde_Device();
                BW_KundenDevices.RunWorkerAsync();
            }
            if (code == "KundeFreigeben")
            {
                Reset_Kunde();
                ShowMainMenu();
            }
            if (code == "SetToDefaultAA") TabControl_Arbeitsauftrag.SelectedIndex = 0;

            // Einstellungen, Registrierung, Updates
            if (code == "StartEinstellungen") BW_L_Einstellungen.RunWorkerAsync();
            if (code == "RegisterSoftware")
            {
                UnvisibleAllWindows();
                Registrierung.Visibility = Visibility.Visible;
                Register_Hardwarekey.Text = ActiveCPUID;
                bt_Close.Visibility = Visibility.Visible;
            }
            if (code == "UpdateMainForm") BW_DownloadMainUpdate.RunWorkerAsync();
            // Both outcomes show a new box, so OpenMessageBox is set before the check. A matching
            // key is written to Licence.key in the program folder, replacing any earlier file.
            // BW_Start_DoWork checks that file again on every start.
            if (code == "LicenceKey")
            {
                OpenMessageBox = true;
                string key = WPFRichToText(FreischaltKey).Trim();
                if (LicenceKeyPasst(key))
                {
                    File.WriteAllText(workingDir2 + "\\Licence.key", key);
                    RegisteredVersion = true;
                    ShowMainMenu();
                    MsgBox(0, 1, 1, "Ihre Softwarekopie wurde erfolgreich registriert!", "");
                }
                else MsgBox(0, 2, 1, "Der Lizenzschlüssel ist ungültig,\nder Vorgang wurde abgebrochen!", "");
            }

            // Zusatzmodule
            if (code == "LoadSelModule") BW_Download_Module.RunWorkerAsync();
            if (code == "UpdateBWModule") BW_L_Module.RunWorkerAsync();
            // With a code typed in, the module in SelModule[0] is activated with that code and the
            // list is reloaded. With an empty field, a registration mail is sent on
            // BW_SendRegisterModMail instead.
            if (code == "RegisterModule")
            {
                if (mod_Register_Code.Text != "")
                {
                    mdbconnect.set_ActivateModul(SelModule[0], mod_Register_Code.Text);
                    BW_L_Module.RunWorkerAsync();
                }
                else BW_SendRegisterModMail.RunWorkerAsync();
            }

            // Kilometernachweis, Benutzer, Datenbank
            if (code == "KMSondereintrag")
            {
                // Date and distance must both parse. Otherwise nothing is stored and an error box
                // stays open.
                if (crypt.isItaDatetime(KM_Sondereintrag_Datum.Text) && crypt.isItaDouble(KM_Sondereintrag_Strecke.Text))
                {
                    // Only slots 0 to 2 of the ten are filled: date, trip text and distance, each
                    // as typed text.
                    string[] Übergabe = new string[10];
                    Übergabe[0] = KM_Sondereintrag_Datum.Text;
                    Übergabe[1] = KM_Sondereintrag_Fahrt.Text;
                    Übergabe[2] = KM_Sondereintrag_Strecke.Text;
                    mdbconnect.Add_kmEntry(Übergabe, ActiveUser);
                    BW_kmNachweis.RunWorkerAsync();
                }
                else
                {
                    OpenMessageBox = true;
                    MsgBox(0, 2, 1, "Bitte prüfen Sie Datum und Kilometer,\nder Vorgang wurde abgebrochen!", "");
                }
            }
            if (code == "DeleteKmEntry")
            {
                mdbconnect.Del_kmEntry(Active_km);
                BW_kmNachweis.RunWorkerAsync();
            }
            if (code == "DeleteUser")
            {
                mdbconnect.Del_User(BV_ID.Text);
                BW_BV.RunWorkerAsync();
            }
            // Clears the database, then the module data and the active customer, and keeps the
            // confirmation box open.
            if (code == "ResetDatabase")
            {
                OpenMessageBox = true;
                mdbconnect.Del_kplDatabase();
                ResetModulDatabase();
                Reset_Kunde();
                MsgBox(0, 1, 1, "Die Datenbank wurde zurückgesetzt.", "");
            }

            if (OpenMessageBox == false)
                HideMsgBox();
        }

        // Bildschirmtastatur ein- und ausschalten; eingeschaltet öffnet sie sich auch beim Fokus
        // eines Eingabefelds (FormColor_*).
        private void bt_Keyboard_Click(object sender, RoutedEventArgs e)
        {
            // ShowVirtKeyboard becomes the opposite of the current visibility, so it is true
            // exactly when this click starts the keyboard.
            ShowVirtKeyboard = !VirtKeyboardIsVisible;
            if (VirtKeyboardIsVisible) StopVirtKeyboard(); else StartVirtKeyboard();
        }

        // Eingabefeld mit Fokus einfärben
        private void Kunde_Neu_GotFocus(object sender, RoutedEventArgs e) { FormColor_KundeNeu(); }
        private void LoginPanel_GotFocus(object sender, RoutedEventArgs e) { FormColor_LoginMenu(); }
        private void Arbeitszeit_GotFocus(object sender, RoutedEventArgs e) { FormColor_AA_StartZeit(); }
        private void TabControl_Tätigkeit_GotFocus(object sender, RoutedEventArgs e) { FormColor_AA_Tätigkeit(); }
        private void TabControl_Bemerkung_GotFocus(object sender, RoutedEventArgs e) { FormColor_AA_Bemerkung(); }
        private void TabControl_Close_GotFocus(object sender, RoutedEventArgs e) { FormColor_AA_Close(); }
        private void Device_Search_GotFocus(object sender, RoutedEventArgs e) { FormColor_MsgBox(); }

        private void AA_DeviceFilter_Click(object sender, RoutedEventArgs e)
        {
            // Okay on this box reaches the shared filter branch in Msg_Okay_Click. That branch
            // stores the search text in FilterString_KundenDevices and runs BW_KundenDevices.
            MsgBox(1, 0, 3, "GeräteID / Name", "AA_DeviceFilter");
        }

        private void AA_DeviceHistory_Click(object sender, RoutedEventArgs e)
        {
            BW_DeviceHistory.RunWorkerAsync();
        }

        private void DeviceHistoryClose_Click(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the panel's layout space, unlike Collapsed.
            Panel_DeviceHistory.Visibility = Visibility.Hidden;
        }
    }
}
