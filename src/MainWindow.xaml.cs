using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Imaging;

namespace WpfOrderAgent
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    // Paddingfactor to calculates left and right width for a DataGrid column
    public const int PaddingFactor = 24;

    private System.Windows.Forms.Integration.WindowsFormsHost host;

    /// <summary>
    /// Replaces the module database with a copy of default.mdb, and only when default.mdb exists.
    /// Errors are swallowed; if the delete succeeds but the copy fails, VDE701702.mdb is left
    /// missing.
    /// </summary>
    public void ResetModulDatabase()
    {
      if (File.Exists(workingDir2 + "\\Module\\Elektriker\\VDE701702\\database\\default.mdb"))
      {
        try
        {
          File.Delete(workingDir2 + "\\Module\\Elektriker\\VDE701702\\database\\VDE701702.mdb");
          File.Copy(workingDir2 + "\\Module\\Elektriker\\VDE701702\\database\\default.mdb", workingDir2 + "\\Module\\Elektriker\\VDE701702\\database\\VDE701702.mdb");
        }
        catch
        {
          // ignored
        }
      }
    }

    public void Reset_Kunde_Device()
    {
      // Only the device selection is cleared; the customer and the order stay selected.
      Active_Device = new string[100];
      LabelMain_SelectedDevice.Content = "Gerät:";
    }

    /// <summary>
    /// UnsavedWorkOrder is cleared and all selection arrays are replaced before
    /// Reset_Arbeitsauftrag runs. Every slot starts as null, which callers test at index 0.
    /// </summary>
    public void Reset_Kunde()
    {
      UnsavedWorkOrder = false;
      Active_Kunde = new string[100];
      Active_Device = new string[100];
      Active_Order = new string[100];
      LabelMain_SelectedKunde.Content = "Kunde: ";
      // The activity cache holds 9999 slots. The customer, device and order arrays hold 100 each.
      AA_Tätigkeit_intCache = new string[9999];
      LabelMain_SelectedDevice.Content = "Gerät:";
      Reset_Arbeitsauftrag();
    }

    public void Reset_Arbeitsauftrag()
    {
      AA_StartTag.Text = "";
      AA_StartZeit.Text = "";
      // Tätigkeit
      AA_TätigkeitRich.Document.Blocks.Clear();
      DGV_AA_KundenDevice.ItemsSource = null;
      // Bemerkung
      AA_Bemerkung_Bemerkung.Document.Blocks.Clear();
      AA_Bemerkung_Material.Document.Blocks.Clear();
      AA_Bemerkung_intBemerkung.Document.Blocks.Clear();
      // Close
      AA_Close_Tag.Text = "";
      AA_Close_Zeit.Text = "";
      // These are the defaults for a new order: one worker, one trip, and no break or surcharge.
      AA_Close_int_Mitarbeiter = 1;
      AA_Close_int_Anfahrt = 1;
      AA_Close_int_Pause = 0;
      AA_Close_int_zzgl = 0;
      AA_Close_OF.IsChecked = false;
      AA_Close_MailCopy.IsChecked = false;
      AA_Close_ShowPreview.IsChecked = false;
      AA_Close_Unterschrift.Strokes.Clear();
      // Save is re-enabled so the next order can be stored.
      AA_Close_Save.IsEnabled = true;
    }

    /// <summary>
    /// Returns the plain text of the whole document. Each paragraph end becomes "\r\n", so the text
    /// usually ends with a line break.
    /// </summary>
    public string WPFRichToText(RichTextBox rtb)
    {
      var textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
      return textRange.Text;
    }

    // ***************************************************************************
    // Auomatisch beim Start des Fotoarbeitsauftrags zum "DispatchTimer_Tick"
    private void dispatcherTimer_Tick(object sender, EventArgs e)
    {
      // new pictures assigned?
      bool isNew = false;

      // is DB Check for Image Import Activ
      var validate = mdbconnect.get_GlobVar("AA_BildImportActive");

      // Import runs only when field 3 of "AA_BildImportActive" is exactly the lowercase string
      // "true" and Active_Kunde[0] passes crypt.isItaDouble.
      if (validate[3] == "true" && crypt.isItaDouble(Active_Kunde[0]))
      {

        // Aufnahmezeit für den aktuellen AA.
        DateTime startTime2 = PictureStartTime;

        // iCloud-Ordner abfragen
        var validate2 = mdbconnect.get_GlobVar("AA_BildQuellFolder");
        // The source folder is re-read on every tick, so a changed setting takes effect without a
        // restart.
        iCloud_Ordner = validate2[3];

        // 1. Bilder einlesen
        if (Directory.Exists(iCloud_Ordner))
        {
          string[] list = Directory.GetFiles(iCloud_Ordner);

          // 2. Aktuellstes Bild auf die Aktuelle Uhrzeit überprüfen
          foreach (string picPath in list)
          {
            var currentFile = new FileInfo(picPath);

            // Nur für .jpg gültig  (.jpeg, .jpg)
            if (currentFile.Extension.ToLower() == ".jpeg" || currentFile.Extension.ToLower() == ".jpg")
            {
              // Aufnahmezeit des Bildes
              DateTime startTime1 = currentFile.CreationTime;
              // Files created at or after PictureStartTime give ts <= 0 and are imported. With a
              // start of 10:00:00, a photo created 10:00:05 gives -5 s and is taken; one created
              // 09:59:59 gives +1 s and is left alone.
              TimeSpan ts = startTime2 - startTime1;

              // Formatierung des Dateinamens anpassen; der Quellname hält zwei Bilder derselben Sekunde auseinander
              string newNum = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + currentFile.Name;

              if (ts.TotalSeconds <= 0)
              {
                // Neuen Auftrag generieren
                if (Active_Order[0] == null)
                {
                  // The order is created only when the first matching photo arrives.
                  // Active_Order[0] is null after Reset_Kunde because it allocates a fresh array.
                  Active_Order = mdbconnect.get_newOrderID(Active_Kunde, startTime2, ActiveUser);
                }

                // Datei in den definierten Ordner verschieben; eine noch gesperrte Datei (z. B. vom
                // Sync-Client) bleibt liegen und wird beim nächsten Tick übernommen.
                try { File.Move(currentFile.FullName, iCloud_Ordner + "\\" + newNum); }
                catch (IOException) { continue; }

                // check for order folder
                if (!Directory.Exists(workingDir2 + "\\Database\\Kunden\\" + Active_Kunde[0])) Directory.CreateDirectory(workingDir2 + "\\Database\\Kunden\\" + Active_Kunde[0]);

                // Check, file Move or Copy
                if (E_AA_AutoPicDelete_Bool)
                  File.Move(iCloud_Ordner + "\\" + newNum, workingDir2 + "\\Database\\Kunden\\" + Active_Kunde[0] + "\\" + newNum);
                else
                {
                  // Without auto-delete, the customer folder gets a copy, and the original is
                  // moved into the "zugewiesen" subfolder of the source folder.
                  File.Copy(iCloud_Ordner + "\\" + newNum, workingDir2 + "\\Database\\Kunden\\" + Active_Kunde[0] + "\\" + newNum);

                  // check target-folder
                  if (!Directory.Exists(iCloud_Ordner + "\\zugewiesen\\")) Directory.CreateDirectory(iCloud_Ordner + "\\zugewiesen\\");

                  // move File into target
                  File.Move(iCloud_Ordner + "\\" + newNum, iCloud_Ordner + "\\zugewiesen\\" + newNum);
                }

                // Datenbankeintrag erstellen um Datei zuordnen zu können
                mdbconnect.Set_newImage(Active_Kunde, Active_Device, Active_Order, newNum);

                // Hinweis, dass AA Fotografiert wurde
                isNew = true;
              }
            }
          }
          // Bildervorschau updaten
          if (isNew)
          {
            // Activate Image Preview
            AA_Bilder_AA.Focus();

            try
            {
              // The preview shows the first photo of the current order. Any exception while
              // loading it is swallowed so the timer keeps running.
              if (photocollection.GetPhotoCollection(workingDir2, Active_Kunde, Active_Device, Active_Order, "getOrder") > 0)
              {
                // start displaying photos
                photocollection.MyIndex = 0;
                Zeige_Foto();
              }
              else MessageBox.Show("No photos found in this folder.", "photo viewer");
            }
            catch
            {
              // ignored
            }
          }
        }
      }
    }
    // ***************************************************************************

    // **************************************************************************
    // Automatisches wiederholtes versenden von noch nicht verschickten E-Mail
    private void TryToSendMail_Timer_Tick(object sender, EventArgs e)
    {
      // Hintergundjob ausführen, wenn nicht bereits aktiv
      if (!BW_TryToSendMail.IsBusy) BW_TryToSendMail.RunWorkerAsync();
    }

    // Start VK
    private void StartVirtKeyboard()
    {
      string OpenString = workingDir2 + "\\ThirdPart\\VK\\FreeVK.exe";
      var _info = new System.Diagnostics.ProcessStartInfo
      {
        FileName = "cmd",
        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
      };

      _info.Arguments = "/C \"\"" + OpenString + "\"\"";
      System.Diagnostics.Process.Start(_info);

      VirtKeyboardIsVisible = true;
    }

    // Stop VK
    private void StopVirtKeyboard()
    { 
      // Taskkill /IM /F force-ends every running FreeVK.exe by image name, not just one started by
      // StartVirtKeyboard.
      string OpenString = "Taskkill /IM FreeVK.exe /F";
      var _info = new System.Diagnostics.ProcessStartInfo
      {
        FileName = "cmd",
        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
      };

      _info.Arguments = "/C " + OpenString;
      System.Diagnostics.Process.Start(_info);

      VirtKeyboardIsVisible = false;
    }

    // Datensicherung
    private void Backup()
    {
      var validate = mdbconnect.get_GlobVar("DB_BackupFolder");

      if (Directory.Exists(validate[3]))
      {
        BackupError = false;

        // The archive is named by date only, so the name changes once per day.
        string archive = validate[3] + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".zip";

        // create a new 7z Archive
        string OpenString = "\"\"" + workingDir2 + "\\ThirdPart\\7zip\\7z\" u \"" + archive + "\" \"" + workingDir2 + "\\*.*\" -r\"";

        // If today's archive already exists, 7z "u" updates it; otherwise "a" creates it. So all
        // backups made on one day end up in a single file.
        if (!File.Exists(archive)) OpenString = "\"\"" + workingDir2 + "\\ThirdPart\\7zip\\7z\" a \"" + archive + "\" \"" + workingDir2 + "\\*.*\" -r\"";

        var _info = new System.Diagnostics.ProcessStartInfo
        {
          FileName = "cmd",
          WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal
        };

        // cmd /C strips the first and last quote of a line that starts and ends with one. The
        // extra outer quotes keep the 7z path and the archive path quoted after that.
        _info.Arguments = "/C " + OpenString;
        // Process.Start returns at once. BackupError being false only means the backup folder
        // existed, not that 7z finished or succeeded.
        System.Diagnostics.Process.Start(_info);
      }
      else
      {
        BackupError = true;

        // msgbox wenn nicht an den Pfad angekommen werden kann
        if (DB_SicherungAfterClose) MsgBox( 0, 2, 1, "Datensicherung abgebrochen, Backup Pfad nicht erreichbar!", "CloseApp");
        else MsgBox( 0, 2, 1, "Datensicherung abgebrochen, Backup Pfad nicht erreichbar!", "");
      }
    }

    // Export Tagesabschluss
    private void WordFormular()
    {
      var validate = mdbconnect.get_GlobVar("DB_BackupFolder");

      // The document opens only when the backup folder exists; the check does not look at where
      // ExportVorlage.doc lies.
      if (Directory.Exists(validate[3]))
      {
        var _info = new System.Diagnostics.ProcessStartInfo
        {
          FileName = "cmd",
          WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
        };

        string OpenString = workingDir2 + "\\ExportVorlage.doc";

        // cmd /C with a document path starts whatever program is associated with that file type;
        // the doubled quotes keep a path with spaces in one piece, as in OpenFile.
        _info.Arguments = "/C \"\"" + OpenString + "\"\"";
        System.Diagnostics.Process.Start(_info);
      }
    }

    private void WordFormularKM()
    {
      var validate = mdbconnect.get_GlobVar("DB_BackupFolder");

      if (Directory.Exists(validate[3]))
      {
        var _info = new System.Diagnostics.ProcessStartInfo
        {
          FileName = "cmd",
          WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
        };

        string OpenString = workingDir2 + "\\KMNachweis.doc";

        _info.Arguments = "/C \"\"" + OpenString + "\"\"";
        System.Diagnostics.Process.Start(_info);
      }
    }

    // ÖffnenDatei
    private void OpenFile(string Filename)
    {
      var _info = new System.Diagnostics.ProcessStartInfo
      {
        FileName = "cmd",
        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
      };

      // The doubled quotes survive cmd's stripping of the outer pair, so a file name containing
      // spaces still reaches the associated program as one path.
      _info.Arguments = "/C \"\"" + Filename + "\"\"";
      System.Diagnostics.Process.Start(_info);

      VirtKeyboardIsVisible = true;
    }
  }
}
