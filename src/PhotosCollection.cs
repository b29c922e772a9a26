using System;
using System.Linq;

namespace WpfOrderAgent
{
    /// <summary>
    /// Die Fotos eines Kunden, Geräts oder Arbeitsauftrags für die Bildvorschau.
    /// </summary>
    class PhotosCollection
    {
        public static Array photofiles = new string[0];
        public int MyIndex = 0;
        public string FileName = "";

        private readonly mdbConnect mdbconnect;

        public PhotosCollection(string workingDir, mdbConnect mdbconnect, Crypt crypt)
        {
            this.mdbconnect = mdbconnect;
        }

        /// <summary>
        /// Bereich "getAll", "getDevice" oder "getOrder". Füllt photofiles mit den vorhandenen
        /// Dateien und gibt ihre Anzahl zurück; ohne Foto steht nur images\noPhoto.gif darin (0).
        /// </summary>
        public int GetPhotoCollection(string workingDir, string[] Active_Kunde, string[] Active_Device, string[] Active_Order, string Bereich)
        {
            string[] files = mdbconnect.get_PhotoFiles(Active_Kunde, Active_Device, Active_Order, Bereich).Where(f => f != null).ToArray();
            if (files.Length == 0)
            {
                photofiles = new[] { workingDir + "\\images\\noPhoto.gif" };
                return 0;
            }
            photofiles = files;
            return files.Length;
        }
    }
}
