/*
 * Event handlers for the additional-modules page of the main window, all sharing the SelModule
 * array. A mouse-up on the module grid takes the id and name from the single selected row, reloads
 * the full record for that id and the current ActiveCPUID, and enables the start and activate
 * buttons to match. Start and activate then rely on that record: index 7 is appended to
 * workingDir2 to form the module's file path, and indexes 8 and 10 hold the start flag and the
 * cost.
 */
using Microsoft.Win32;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfOrderAgent
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void AA_Zusatz_ModulStart_Click(object sender, RoutedEventArgs e)
        {
            if (!System.IO.File.Exists(workingDir2 + SelModule[7]))
            {
                MsgBox(0, 1, 2, "Das Modul konnte nicht auf Ihrem Rechner gefunden werden!\nWollen Sie das notwendige Update aus dem Internet laden?", "LoadSelModule");
            }
            else
            {
                // The module starts only when SelModule[8] is exactly "true". It is launched with
                // "-SoftStart" plus three values, each encrypted and prefixed with "-":
                // Active_Kunde[0], workingDir2 and ActiveUser[6].
                if (SelModule[8] == "true") System.Diagnostics.Process.Start(workingDir2 + SelModule[7], "-SoftStart -" + crypt.EncryptMessage(Active_Kunde[0], false) + " -" + crypt.EncryptMessage(workingDir2, false) + " -" + crypt.EncryptMessage(ActiveUser[6], false));
                else MsgBox(0, 2, 1, "Das Modul kann nicht gestartet werden, registrierung erforderlich!", "");
            }
        }

        private void DGV_AA_Module_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.IInputElement ie = e.MouseDevice.DirectlyOver;
            if (ie != null && ie is FrameworkElement)
            {
                var grid = sender as DataGrid;
                // With zero or several rows selected, SelModule keeps its earlier values, so the
                // previous module stays in effect.
                if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count == 1)
                {
                    var dataRowView = grid.SelectedItem as System.Data.DataRowView;
                    if (dataRowView != null)
                    {
                        // Only the first two columns are taken here; the rest of the record is
                        // filled by the reload below.
                        SelModule[0] = dataRowView.Row.ItemArray[0].ToString();
                        SelModule[1] = dataRowView.Row.ItemArray[1].ToString();
                    }
                    else
                    {
                        // The selection is not a DataRowView, so the array is replaced with ten
                        // null entries, dropping the earlier selection.
                        SelModule = new string[10];
                    }
                }

                // The full record is reloaded only when the id passes crypt.isItaDouble; otherwise
                // both buttons are disabled.
                if (crypt.isItaDouble(SelModule[0]) && SelModule[0] != null)
                {
                    // Replaces the whole array, so indexes 4, 7, 8 and 10 used later come from
                    // this result.
                    SelModule = mdbconnect.get_SelModule(SelModule[0], ActiveCPUID);
                    // Activate is disabled only for the exact value "Vollversion"; any other value
                    // enables it.
                    if (SelModule[4] == "Vollversion")
                    {
                        AA_Zusatz_Aktivieren.IsEnabled = false;
                    }
                    else
                    {
                        AA_Zusatz_Aktivieren.IsEnabled = true;
                    }
                    AA_Zusatz_ModulStart.IsEnabled = true;
                }
                else
                {
                    AA_Zusatz_Aktivieren.IsEnabled = false;
                    AA_Zusatz_ModulStart.IsEnabled = false;
                }
            }

        }

        private void mod_Aktivieren_Click(object sender, RoutedEventArgs e)
        {
            if (crypt.isItaDouble(SelModule[0]))
            {
                if (!System.IO.File.Exists(workingDir2 + SelModule[7]))
                {
                    MsgBox(0, 1, 2, "Das Modul konnte nicht auf Ihrem Rechner gefunden werden!\nWollen Sie das notwendige Update aus dem Internet laden?", "LoadSelModule");
                }
                else
                {
                    mod_Register_ModName.Text = SelModule[1];
                    // The cost is shown with a euro sign appended.
                    mod_Register_Cost.Text = SelModule[10] + "€";
                    mod_Register_Code.Text = "";
                    mod_Register_Hardware.Text = ActiveCPUID;

                    // Unregistered software asks the user to register it first instead of opening
                    // the module registration dialog.
                    if (RegisteredVersion)
                    {
                        MsgBox(5, 1, 2, "", "RegisterModule");
                    }
                    else MsgBox(0, 2, 2, "Diese Software läuft derzeit im Demo Mode,\nDas von Ihnen ausgewählte Modul kann erst nach der Registrierung\ngeordert werden!\n\nWollen Sie Die Software registrieren?", "RegisterSoftware");
                }
            }
            else MsgBox(0, 2, 1, "Bitte wählen Sie das zu aktivierende Modul aus", "");
        }

        /// <summary>
        /// A click while a previous check is still running is ignored.
        /// </summary>
        private void mod_CheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            //Start Update function for module data
            if (!BW_CheckUpdates_Module.IsBusy) BW_CheckUpdates_Module.RunWorkerAsync();
        }

        private void bt_Home_Click(object sender, RoutedEventArgs e)
        {
            // The main menu is shown only when ActiveUser[0] is exactly "true"; otherwise the
            // click does nothing.
            if (ActiveUser[0] == "true")
            {
                ShowMainMenu();
            }
        }
    }
}
