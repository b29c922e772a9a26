/*
 * Starts the program on BW_Start, works out the hours and price of the open work order and shows
 * its photos. The start worker sets the program folder and the debug and database paths, and stops
 * early if the database test fails. Otherwise it loads the settings, reads the hardware IDs and
 * sets RegisteredVersion and ErrorRegisterCode from Licence.key or the demo period.
 * Berechne_Stunden writes Payedh, which Berechne_Summe reads, so the hours must be computed before
 * the sum. Lade_Fotos fills the static PhotosCollection.photofiles, and Zeige_Foto shows the entry
 * at MyIndex.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WpfOrderAgent
{
    /// <summary>
    /// Start, Tätigkeiten-Cache, Stunden- und Kostenberechnung, Bildvorschau.
    /// </summary>
    public partial class MainWindow : Window
    {
        // Bezahlte Stunden und Nettobetrag des offenen Arbeitsauftrags, "-1" bei ungültigen Zeiten.
        // Payedh steht mit Punkt, so wie Add_newActivityWorkOrder ihn in die Datenbank schreibt.
        private string Payedh = "-1";
        /// <summary>
        /// GesNetto is formatted with the current culture, unlike Payedh. A net amount of 123.5
        /// becomes "123,50" under a German culture.
        /// </summary>
        private string GesNetto = "-1";

        private void BW_Start_DoWork(object sender, DoWorkEventArgs e)
        {
            BW_Start.ReportProgress(0);

            // Programmordner ohne abschließenden Backslash
            workingDir2 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            mdbconnect.Set_DebugString(workingDir2, workingDir2 + "\\Debug.txt", workingDir2 + "\\Database\\WorkOrder.mdb");
            crypt.set_InternalDebugFilenameString(workingDir2 + "\\Debug.txt");
            if (!Directory.Exists(workingDir2 + "\\Temp")) Directory.CreateDirectory(workingDir2 + "\\Temp");

            // The first element of the AutoLogin result serves as the connection status. Any other
            // text sets StartResponse, reports 1 and 2, and returns before the settings, hardware
            // IDs or licence are read.
            if (mdbconnect.get_GlobVar("AutoLogin")[0] != "DB Connection is successfully")
            {
                StartResponse = "Die Datenbank konnte nicht geöffnet werden,\ndie Software wird beendet!";
                BW_Start.ReportProgress(1);
                BW_Start.ReportProgress(2);
                return;
            }

            // Settings are loaded before the licence check because FirstSoftwareStart decides
            // between codes 5 and -1, and WithoutLogin decides the last step.
            Lade_Einstellungen();

            // Hardware
            try { ActiveCPUID = get_CPUID(); } catch { ActiveCPUID = ""; }
            try { ActiveHDDID = get_HardwareID(""); } catch { ActiveHDDID = ""; }

            // Lizenz
            if (File.Exists(workingDir2 + "\\Licence.key"))
            {
                RegisteredVersion = LicenceKeyPasst(File.ReadAllText(workingDir2 + "\\Licence.key").Trim());
                if (!RegisteredVersion) ErrorRegisterCode = 4;
                else if (FirstSoftwareStart) ErrorRegisterCode = 5;
                else ErrorRegisterCode = -1;
            }
            else
            {
                RegisteredVersion = false;
                if ((End_DemoPeriode - DateTime.Now).TotalMinutes <= 0) ErrorRegisterCode = 2;
                else ErrorRegisterCode = 3;
            }

            if (WithoutLogin) ActiveUser = mdbconnect.get_User("", "withoutLoginName");
        }

        /// <summary>
        /// Liest die Einstellungen, die zur Laufzeit gelten: beim Start und nach dem Speichern.
        /// </summary>
        private void Lade_Einstellungen()
        {
            // Each flag is true only for the exact text "true" in element 3 of its setting, so
            // "True" or an empty value gives false.
            WithoutLogin = mdbconnect.get_GlobVar("AutoLogin")[3] == "true";
            DB_SicherungAfterClose = mdbconnect.get_GlobVar("E_DB_AutoBackuponClose")[3] == "true";
            E_AA_AutoPicDelete_Bool = mdbconnect.get_GlobVar("E_AA_AutoPicDelete")[3] == "true";
            E_MailZentrale_mitProjektBilder = mdbconnect.get_GlobVar("E-MailZentrale_PicSend")[3] == "true";
            string zentrale = mdbconnect.get_GlobVar("E_AA_Zentrale")[3];
            if (zentrale != "") WorkOrderInterneMailAdresse = zentrale;
            Modul_AutoImageImport = mdbconnect.get_GlobVar("AA_AutoImport")[3] == "true";
            iCloud_Ordner = mdbconnect.get_GlobVar("AA_BildQuellFolder")[3];
            FirstSoftwareStart = mdbconnect.get_GlobVar("FirstSoftwareStart")[3] == "true";
            E_MailAbsender = mdbconnect.get_MailAbsender();
            E_MailHeader = E_MailAbsender[7];
            E_MailFooter = E_MailAbsender[8];
            E_MailSubject = E_MailAbsender[9];
        }

        /// <summary>
        /// Ein Lizenzschlüssel passt, wenn seine Prüfsumme stimmt und sein Text die letzten fünf
        /// Stellen der CPU-ID ist.
        /// </summary>
        private bool LicenceKeyPasst(string key)
        {
            string[] check = crypt.LicenceKeyValidating(key);
            // Example: CPU-ID "ABCDEFGH" gives "DEFGH". An ID of five characters or fewer,
            // including the empty one, is used whole.
            string cpuEnde = ActiveCPUID.Length > 5 ? ActiveCPUID.Substring(ActiveCPUID.Length - 5) : ActiveCPUID;
            return check[1] == "true" && check[2] == cpuEnde;
        }

        /// <summary>
        /// neu: hängt die Tätigkeit an die erste freie Stelle an; sonst überschreibt sie die Stelle
        /// von AA_TätigkeitArrayZeiger (anhängen, wenn er -1 ist oder die Stelle leer).
        /// </summary>
        public void Set_AA_Tätigkeit_intCache(string[] device, string text, bool neu)
        {
            // The array holds four blocks 1000 apart: at i the slot number as text, at i+1000 and
            // i+2000 the first two device values, at i+3000 the activity text. A null at i marks a
            // free slot.
            int stelle = AA_TätigkeitArrayZeiger;
            // stelle < 0 is tested before the array is indexed, so a pointer of -1 never reads
            // element -1. Example: with slots 0 and 1 used and neu true, the search stops at 2 and
            // the label shows 3.
            if (neu || stelle < 0 || AA_Tätigkeit_intCache[stelle] == null)
            {
                stelle = 0;
                while (AA_Tätigkeit_intCache[stelle] != null) stelle++;
            }
            AA_Tätigkeit_intCache[stelle] = stelle.ToString();
            AA_Tätigkeit_intCache[stelle + 1000] = device[0];
            AA_Tätigkeit_intCache[stelle + 2000] = device[1];
            AA_Tätigkeit_intCache[stelle + 3000] = text;
            AA_TätigkeitArrayZeiger = stelle;
            IntTätigkeitID.Content = (stelle + 1).ToString();
            if (neu) AA_TätigkeitRich.Document.Blocks.Clear();
            AA_TätigkeitChanged = false;
        }

        /// <summary>
        /// Arbeitszeit = (Ende - Start - Pause) x Mitarbeiter.
        /// </summary>
        public void Berechne_Stunden()
        {
            AA_Close_Label_Pause.Content = AA_Close_int_Pause.ToString("0.00") + " h";
            AA_Close_Label_zzgl.Content = AA_Close_int_zzgl.ToString("0.00") + " h";
            AA_Close_Label_Anfahrt.Content = AA_Close_int_Anfahrt.ToString();
            AA_Close_Label_Mitarbeiter.Content = AA_Close_int_Mitarbeiter.ToString();

            string start = AA_StartTag.Text + " " + AA_StartZeit.Text;
            string ende = AA_Close_Tag.Text + " " + AA_Close_Zeit.Text;
            if (crypt.isItaDatetime(start) && crypt.isItaDatetime(ende))
            {
                // Example: start 08:00, end 12:30, pause 0.5 h, two workers gives (4.5 - 0.5) x 2
                // = 8. Payedh gets "8.00" in invariant format, while the label shows "8,00 h"
                // under a German culture.
                double stunden = ((Convert.ToDateTime(ende) - Convert.ToDateTime(start)).TotalHours - AA_Close_int_Pause) * AA_Close_int_Mitarbeiter;
                Payedh = stunden.ToString("0.00", CultureInfo.InvariantCulture);
                AA_Close_BerechneteZeit.Content = stunden.ToString("0.00") + " h";
            }
            else
            {
                Payedh = "-1";
                AA_Close_BerechneteZeit.Content = "-";
            }
        }

        /// <summary>
        /// Netto = (Stunden + zzgl) x Stundensatz + Anfahrten x Anfahrtskosten, Brutto = Netto x 1,19.
        /// </summary>
        public void Berechne_Summe()
        {
            // Needs valid hours and numeric customer fields 8 (cost per trip) and 9 (hourly rate),
            // as the formula below uses them.
            if (Payedh == "-1" || !crypt.isItaDouble(Active_Kunde[8]) || !crypt.isItaDouble(Active_Kunde[9]))
            {
                GesNetto = "-1";
                AA_Close_BerechnungPreisOhneMatLabel.Content = "Preis ohne Material: -";
                AA_Close_Berechnete_Summe.Content = "-";
                return;
            }
            // Payedh is parsed with the same invariant culture it was written with. Example: 8.00
            // h plus 0.5 h at 50 per hour and 2 trips at 15 gives 8.5 x 50 + 2 x 15 = 455 net and
            // 541.45 gross.
            double netto = (double.Parse(Payedh, CultureInfo.InvariantCulture) + AA_Close_int_zzgl) * Zahl(Active_Kunde[9], 0)
                + AA_Close_int_Anfahrt * Zahl(Active_Kunde[8], 0);
            GesNetto = netto.ToString("0.00");
            AA_Close_BerechnungPreisOhneMatLabel.Content = "Preis ohne Material: " + GesNetto + " € netto";
            AA_Close_Berechnete_Summe.Content = (netto * 1.19).ToString("0.00") + " € brutto";
        }

        private void AA_Bilder_KundeGlob_Click(object sender, RoutedEventArgs e)
        {
            Lade_Fotos("getAll");
        }

        // Lädt die Fotos des Bereichs ("getAll", "getDevice", "getOrder") und zeigt das erste.
        private void Lade_Fotos(string Bereich)
        {
            if (photocollection == null) photocollection = new PhotosCollection(workingDir2, mdbconnect, crypt);
            photocollection.GetPhotoCollection(workingDir2, Active_Kunde, Active_Device, Active_Order, Bereich);
            // photofiles holds at least one entry after GetPhotoCollection (noPhoto.gif when the
            // area has no photo), so index 0 always exists.
            photocollection.MyIndex = 0;
            Zeige_Foto();
        }

        // Zeigt das Foto an MyIndex, dazu ob es per Mail mitgeht (Bildbuttons und dispatcherTimer_Tick).
        private void Zeige_Foto()
        {
            try
            {
                // Any exception in this block, for example a MyIndex outside photofiles or a
                // missing file, is swallowed. Steps done before it, such as the new name label,
                // stay.
                photocollection.FileName = PhotosCollection.photofiles.GetValue(photocollection.MyIndex).ToString();
                fname.Content = photocollection.FileName;

                BitmapImage bild = new BitmapImage();
                bild.BeginInit();
                // OnLoad reads the whole file at EndInit, so the file is not held open afterwards.
                // IgnoreImageCache loads the file anew even when the same path was shown before.
                bild.CacheOption = BitmapCacheOption.OnLoad;
                bild.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bild.UriSource = new Uri(photocollection.FileName, UriKind.RelativeOrAbsolute);
                bild.EndInit();
                image1.Source = bild;

                bool[] mail = mdbconnect.SendImageMail(photocollection.FileName);
                E_MailIcon_Copy.Visibility = mail[0] ? Visibility.Visible : Visibility.Hidden;
                if (mail[0]) E_MailIcon_Copy.Source = new BitmapImage(new Uri(workingDir2 + (mail[1] ? "\\Images\\Layout_Neu\\E_Mail_Aktiv.png" : "\\Images\\Layout_Neu\\E_Mail.png")));
            }
            catch
            {
            }
        }
    }
}
