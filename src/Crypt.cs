/*
 * Bundles helper routines for an order application: TripleDES encryption keyed from a table of 62
 * passwords, checksum checks for licence keys, EAN-13 barcode numbers, input checks for strings
 * and text-box keystrokes, SMTP mail sending, a ping test, a debug log file and the text layout of
 * an activity list. Text from EncryptMessage carries the index of its password as a one-character
 * prefix. DecryptMessage reads that prefix back to pick the same table entry, and get_allVariables
 * builds an SQL condition that matches a value under every entry. The password table is filled
 * lazily on the first encryption or decryption call. SendMail only starts an asynchronous send,
 * whose result arrives later in client_SendCompleted through public flags, and logging needs
 * set_InternalDebugFilenameString to be called first.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading;
using System.Data;
using System.Net.NetworkInformation;
using System.ComponentModel;



using System.Management;
using System.Net.Sockets;

namespace WpfOrderAgent
{
    public class Crypt
    

    {
        
         /// <summary>
         /// Static, so this one flag is shared by every Crypt instance, unlike the per-instance
         /// send flags; SendMail resets it and sets it true once SendAsync has started without an
         /// SmtpException.
         /// </summary>
         private static bool mailSent=false; 

        /// <summary>
        /// Password table indexed 0 to 61; slot 0 still being null is the marker that
        /// Passwort_Crypt_Proz has not yet run, and the encrypt and decrypt entry points test that
        /// marker before using the table.
        /// </summary>
        private String[] Passwort_Crypt = new String[62];
        /// <summary>
        /// Index of the password chosen by the last random-password EncryptMessage call on this
        /// instance, so the next call can try to pick a different one.
        /// </summary>
        private int CryptPwdCount = 0;

        /// <summary>
        /// Set by client_SendCompleted when an asynchronous send ends with an error or with
        /// success, and cleared at the start of SendMail; callers poll it because SendMail returns
        /// before the mail is delivered.
        /// </summary>
        public bool is_client_SendCompleted = false;
/// <summary>
/// Target path for FileWriteDebugging; while it stays empty every write attempt fails and nothing
/// is logged.
/// </summary>
string DebugFileName = "";

        //Methode: Prüft ob ein String ein gültiges Datum ist
        public bool isItaDatetime(String Variable)
        {
            // Parsing follows Convert.ToDateTime with the current culture, so which day and month
            // order is accepted depends on that culture; a null argument counts as valid because
            // Convert.ToDateTime returns DateTime.MinValue for null.
            try
            {
                DateTime Datum = Convert.ToDateTime(Variable);
                return (true);
            }
            catch
            {
                return (false);
            }
        }

        //Methode: Prüft ob ein Teilstring (ohne Leerzeichen, ohne Groß-/Kleinschreibung) enthalten ist
        public bool isItaSubString(String StringVoll, String SubString)
        {
            // Whitespace is removed and both sides are upper-cased before searching, so "ab c" is
            // found in "xABCy"; an empty SubString always matches because IndexOf of an empty
            // string returns 0, and a null argument makes Regex.Replace throw.
            StringVoll = Regex.Replace(StringVoll, "(\\s+)", "").ToUpper();
            SubString = Regex.Replace(SubString, "(\\s+)", "").ToUpper();
            bool SubStringVorhanden = false;
            if (StringVoll.IndexOf(SubString, 0) != -1)
            {
                SubStringVorhanden = true;
            }
            return SubStringVorhanden;
        }

        //Methode: Prüft ob ein String eine Mailadresse enthält
        public bool isItaMail(String StringVoll)
        {
            // The pattern is not anchored, so the result is true whenever any part of the text
            // looks like an address; words before or after the address do not prevent a match.
            return Regex.IsMatch(StringVoll, "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*");
        }

public void set_InternalDebugFilenameString(String DebugFilenames)
       
        {
            // FileWriteDebugging appends to this path, so it must be set before the first log
            // call.
            this.DebugFileName=DebugFilenames;

        }

public void FileWriteDebugging(String DebugMeldung)
        {

            int RetryCount = 0;
            // Up to five attempts, 250 ms apart, cover a log file that is briefly locked by
            // another writer; after the fifth failure the message is dropped without an exception
            // reaching the caller.
            for (RetryCount = 0; RetryCount < 5; RetryCount++)
            {
                try
                {
                    using (StreamWriter MyFile1 = new StreamWriter(DebugFileName, true))
                    {
                        // Each entry gets a "dd.MM.yyyy HH:mm" timestamp and ends with a bare
                        // "\n", not Environment.NewLine.
                        MyFile1.Write(DateTime.Now.ToString("dd.MM.yyyy HH:mm") + " " + DebugMeldung + "\n");
                    }
                    break;
                }
                catch
                {
                    Thread.Sleep(250);

                }

            }


        }
        //Methode: Prüft  das eine Datei existiert  
      
        public bool FileExists(String DateiPfad)
        {
            // The @ before DateiPfad only escapes the identifier and does not change the path;
            // File.Exists returns false rather than throwing for null, empty or inaccessible
            // paths.
            if (File.Exists(@DateiPfad))
            {
                return (true);
            }
            else
            {
                return (false);

            }

        }

        // Methode Prüft einen Eingabestring auf eine gültige Zahl
        public bool isItaDouble(System.String Wert)
        {
            if (Wert == null)
            {
                return (false);

            }

            Wert = Wert.Replace('.', ',');

            Double DoubleNumber;
            try
            {
                DoubleNumber = Convert.ToDouble(Wert);
                return (true);


            }
            catch
            {
                return (false);


            }

        }


        //Rückgabe des eigentlichen Passworts für den Crypt faktor 1-61 oder wenn PasswordID keine Zahl ist => Rückgabe eines Zufallscrypt faktor
        public String[] get_Password(System.String PasswordID)
        {


            // Fills the password table on first use; later calls find slot 0 set and skip this.
            if (Passwort_Crypt[0] == null)
            {
                Passwort_Crypt_Proz(); //Initial

            }

            string[] get_Password_Rückgabe;
            get_Password_Rückgabe = new String[10];

            // A non-numeric ID selects a random table entry and returns its index as text in
            // element 0; Random.Next(1, 61) yields 1 to 60, so slots 0 and 61 are not picked here.
            if (isItaDouble(PasswordID) == false)
            {
                Random rand = new Random((int)DateTime.Now.Ticks);
                int RandomNumber = rand.Next(1, 61);

                get_Password_Rückgabe[0] = Convert.ToString(RandomNumber);
                get_Password_Rückgabe[1] = Passwort_Crypt[RandomNumber];

            }
            else
            {
                // A numeric ID fills only element 1; the ID has to be a whole number from 0 to 61,
                // because Convert.ToInt16 throws on text like "3.5" and larger values run past the
                // 62-slot table.
                get_Password_Rückgabe[1] = Passwort_Crypt[Convert.ToInt16(PasswordID)];

            }


            return (get_Password_Rückgabe);

        }




        //Konvertierung des Eingabeparameter in ein BoleanArrau 0=false,1=true
        public bool[] stringToBitArray(System.String Variable)
        {


            bool[] m_Bit = new bool[Variable.Length];

            int Zeiger = 0;
            if (Variable != null)
            {
                // Each '1' becomes true and every other character false, so "1021" gives true,
                // false, false, true.
                foreach (char element in Variable)
                {
                    if (element == '1')
                    {
                        m_Bit[Zeiger] = true;

                    }
                    else
                    {
                        m_Bit[Zeiger] = false;

                    }

                    Zeiger++;
                }
            }
            return m_Bit;



        }



        public String CutBlank(String Variable)
        {
            bool BlanksInVariable = false;

            String VariableNEU = "";
            if (Variable != null)
            {
                // Only the space character is dropped; tabs and line breaks are kept, and a null
                // input gives an empty string.
                foreach (char element in Variable)
                {
                    if (element != ' ')
                    {
                        VariableNEU += element;
                        BlanksInVariable = true;

                    }
                }
            }
            return VariableNEU;



        }


        public static int HexToDec(string hexValue)
        {
            // Expects hex digits without a "0x" prefix, so "1F" gives 31 and "FFFFFFFF" gives -1;
            // text that is not hex throws FormatException.
            return int.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
        }


        public string DecToHex(int decValue)
        {
            // Lower-case hex without padding: 255 gives "ff", and a negative value prints its
            // 32-bit two's complement, so -1 gives "ffffffff".
            return String.Format("{0:x}", decValue);
        }




        public string StringToHex(String hexstring)
        {
            StringBuilder sb = new StringBuilder();

            // Each character's UTF-16 code is written in hex followed by a space, so "AB" gives
            // "41 42 ".
            foreach (char t in hexstring)
            {
                //Note: X for upper, x for lower case letters
                sb.Append(Convert.ToInt32(t).ToString("x") + " ");
            }
            return sb.ToString();


        }


        //Methode: iVerschlüsselt BarcodeNr Barcode123456789126128
        public String EncryptBarcode(String plainMessage)
        {
            // The key is fixed and no index prefix is added, unlike EncryptMessage, so equal
            // barcode numbers always produce the same Base64 text.
            string dKey = "BARCODE_KEY_PLACEHOLDER";


            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            // Every encrypt and decrypt method here sets the same eight-byte IV, so the ciphertext
            // depends only on the key and the plaintext, and both sides must keep that IV for
            // decryption to succeed.
            DES.IV = new Byte[8];
            // DeriveKey returns 16 bytes on both of its paths, a length TripleDES accepts as a
            // two-part key.
            DES.Key = DeriveKey(dKey);

            // The capacity is only a starting size; the stream grows as the padded output is
            // written.
            MemoryStream memStream = new MemoryStream(plainMessage.Length * 2);
            CryptoStream encStream = new CryptoStream(memStream, DES.CreateEncryptor(), CryptoStreamMode.Write);
            Byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainMessage);

            encStream.Write(plainBytes, 0, plainBytes.Length);
            // FlushFinalBlock writes the padded last block; without it the final block would be
            // missing. With the default PKCS7 padding a 5-byte input becomes 8 bytes and an 8-byte
            // input becomes 16.
            encStream.FlushFinalBlock();
            Byte[] encryptedBytes = new Byte[memStream.Length];

            // The bytes are copied out before encStream.Close, because closing the CryptoStream
            // also closes memStream.
            memStream.Position = 0;
            memStream.Read(encryptedBytes, 0, (int)memStream.Length);

            encStream.Close();

            // Eight cipher bytes become 12 Base64 characters, sixteen become 24.
            return Convert.ToBase64String(encryptedBytes);


        }

        // Schlüssel aus dem Passwort über CryptDeriveKey des Windows-Kryptoproviders. Mono kennt ihn
        // nicht (NotSupportedException: "CspParameters are not supported"); dort wird der
        // 128-Bit-Schlüssel als MD5-Hash des Passworts gebildet.
        private static Byte[] DeriveKey(String Passwort)
        {
            try
            {
                // RC2 with MD5 at 128 bits yields a 16-byte key; the empty salt and the eight-byte
                // IV argument make the result depend on the password alone.
                return new PasswordDeriveBytes(Passwort, new Byte[0]).CryptDeriveKey("RC2", "MD5", 128, new Byte[8]);
            }
            catch (NotSupportedException)
            {
                // MD5 also produces 16 bytes, so callers receive a key of the same length from
                // either path.
                return MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Passwort));
            }
        }

        //Methode: Berechnung der Passwörter für das Crypten und Decrypten

        public void Passwort_Crypt_Proz()
        {
            // Slot 0 is filled first, which also clears the null marker that the callers test; the
            // table has exactly the 62 slots 0 to 61.
            Passwort_Crypt[0] = "CRYPT_PASSWORD_00";
            Passwort_Crypt[1] = "CRYPT_PASSWORD_01";
            Passwort_Crypt[2] = "CRYPT_PASSWORD_02";
            Passwort_Crypt[3] = "CRYPT_PASSWORD_03";
            Passwort_Crypt[4] = "CRYPT_PASSWORD_04";
            Passwort_Crypt[5] = "CRYPT_PASSWORD_05";
            Passwort_Crypt[6] = "CRYPT_PASSWORD_06";
            Passwort_Crypt[7] = "CRYPT_PASSWORD_07";
            Passwort_Crypt[8] = "CRYPT_PASSWORD_08";
            Passwort_Crypt[9] = "CRYPT_PASSWORD_09";
            Passwort_Crypt[10] = "CRYPT_PASSWORD_10";
            Passwort_Crypt[11] = "CRYPT_PASSWORD_11";
            Passwort_Crypt[12] = "CRYPT_PASSWORD_12";
            Passwort_Crypt[13] = "CRYPT_PASSWORD_13";
            Passwort_Crypt[14] = "CRYPT_PASSWORD_14";
            Passwort_Crypt[15] = "CRYPT_PASSWORD_15";
            Passwort_Crypt[16] = "CRYPT_PASSWORD_16";
            Passwort_Crypt[17] = "CRYPT_PASSWORD_17";
            Passwort_Crypt[18] = "CRYPT_PASSWORD_18";
            Passwort_Crypt[19] = "CRYPT_PASSWORD_19";
            Passwort_Crypt[20] = "CRYPT_PASSWORD_20";
            Passwort_Crypt[21] = "CRYPT_PASSWORD_21";
            Passwort_Crypt[22] = "CRYPT_PASSWORD_22";
            Passwort_Crypt[23] = "CRYPT_PASSWORD_23";
            Passwort_Crypt[24] = "CRYPT_PASSWORD_24";
            Passwort_Crypt[25] = "CRYPT_PASSWORD_25";
            Passwort_Crypt[26] = "CRYPT_PASSWORD_26";
            Passwort_Crypt[27] = "CRYPT_PASSWORD_27";
            Passwort_Crypt[28] = "CRYPT_PASSWORD_28";
            Passwort_Crypt[29] = "CRYPT_PASSWORD_29";
            Passwort_Crypt[30] = "CRYPT_PASSWORD_30";
            Passwort_Crypt[31] = "CRYPT_PASSWORD_31";
            Passwort_Crypt[32] = "CRYPT_PASSWORD_32";
            Passwort_Crypt[33] = "CRYPT_PASSWORD_33";
            Passwort_Crypt[34] = "CRYPT_PASSWORD_34";
            Passwort_Crypt[35] = "CRYPT_PASSWORD_35";
            Passwort_Crypt[36] = "CRYPT_PASSWORD_36";
            Passwort_Crypt[37] = "CRYPT_PASSWORD_37";
            Passwort_Crypt[38] = "CRYPT_PASSWORD_38";
            Passwort_Crypt[39] = "CRYPT_PASSWORD_39";
            Passwort_Crypt[40] = "CRYPT_PASSWORD_40";
            Passwort_Crypt[41] = "CRYPT_PASSWORD_41";
            Passwort_Crypt[42] = "CRYPT_PASSWORD_42";
            Passwort_Crypt[43] = "CRYPT_PASSWORD_43";
            Passwort_Crypt[44] = "CRYPT_PASSWORD_44";
            Passwort_Crypt[45] = "CRYPT_PASSWORD_45";
            Passwort_Crypt[46] = "CRYPT_PASSWORD_46";
            Passwort_Crypt[47] = "CRYPT_PASSWORD_47";
            Passwort_Crypt[48] = "CRYPT_PASSWORD_48";
            Passwort_Crypt[49] = "CRYPT_PASSWORD_49";
            Passwort_Crypt[50] = "CRYPT_PASSWORD_50";
            Passwort_Crypt[51] = "CRYPT_PASSWORD_51";
            Passwort_Crypt[52] = "CRYPT_PASSWORD_52";
            Passwort_Crypt[53] = "CRYPT_PASSWORD_53";
            Passwort_Crypt[54] = "CRYPT_PASSWORD_54";
            Passwort_Crypt[55] = "CRYPT_PASSWORD_55";
            Passwort_Crypt[56] = "CRYPT_PASSWORD_56";
            Passwort_Crypt[57] = "CRYPT_PASSWORD_57";
            Passwort_Crypt[58] = "CRYPT_PASSWORD_58";
            Passwort_Crypt[59] = "CRYPT_PASSWORD_59";
            Passwort_Crypt[60] = "CRYPT_PASSWORD_60";
            Passwort_Crypt[61] = "CRYPT_PASSWORD_61";

        }



        //Methode: Verschlüsselt einen Text im TripleDESCryptoServiceProvider
        //Eingabeparameter: STRING: plainMessage, BOOL:  UseDefaultPassword:true = 1 /false = ZufallsPasswort
        public String EncryptMessage(String plainMessage, bool UseDefaultPassword)
        {
            // Lazy fill of the password table, as in get_Password.
            if (Passwort_Crypt[0] == null)
            {
                Passwort_Crypt_Proz(); //Initial

            }
            // A null message is encrypted as an empty string, which still yields one padded 8-byte
            // block.
            if (plainMessage == null)
            {
                plainMessage = "";
            }
            int RandomNumber = 0;
            String encryptedMessage;

            // With the default password the index is fixed at 1, so such results always start with
            // "1".
            if (UseDefaultPassword == false) // Zufallspasswort
            {
                RandomNumber = 0;
            }
            else
            {
                RandomNumber = 1;

            }

            if (UseDefaultPassword == false) // Zufallspasswort
            {
                // Up to eleven draws look for an index that differs from the previous random
                // call's; if every draw repeats it, the last draw is used anyway. Each pass
                // creates a new Random seeded from the clock, and the drawn index lies between 1
                // and 60.
                for (int Versuche = 0; Versuche <= 10; Versuche++)
                {
                    Random rand = new Random((int)DateTime.Now.Ticks);
                    RandomNumber = rand.Next(1, 61);
                    if (RandomNumber != CryptPwdCount)
                    {
                        CryptPwdCount = RandomNumber;
                        break; //... es wurde eine Neue Nummmer gefunden
                    }
                }
            }
  
            Boolean ASCII = false;
            // The index becomes a single prefix character: 1 to 9 stay digits, 10 to 35 map to "a"
            // to "z" and 36 to 61 map to "A" to "Z", so 37 is written as "B". DecryptMessage and
            // get_allVariables use the same mapping, so it must change in all three places
            // together.
            String Nummer = RandomNumber.ToString();

            if (Nummer == "10"){Nummer = "a";ASCII = true;}
            if (Nummer == "11"){Nummer = "b";ASCII = true;}
            if (Nummer == "12"){Nummer = "c";ASCII = true;}
            if (Nummer == "13"){Nummer = "d";ASCII = true;}
            if (Nummer == "14"){Nummer = "e";ASCII = true;}
            if (Nummer == "15"){Nummer = "f";ASCII = true;}
            if (Nummer == "16"){Nummer = "g";ASCII = true;}
            if (Nummer == "17"){Nummer = "h";ASCII = true;}
            if (Nummer == "18"){Nummer = "i";ASCII = true;}
            if (Nummer == "19"){Nummer = "j";ASCII = true;}

            if (Nummer == "20"){Nummer = "k";ASCII = true;}
            if (Nummer == "21"){Nummer = "l";ASCII = true;}
            if (Nummer == "22"){Nummer = "m";ASCII = true;}
            if (Nummer == "23"){Nummer = "n";ASCII = true;}
            if (Nummer == "24"){Nummer = "o";ASCII = true;}
            if (Nummer == "25"){Nummer = "p";ASCII = true;}
            if (Nummer == "26"){Nummer = "q";ASCII = true;}
            if (Nummer == "27"){Nummer = "r";ASCII = true;}
            if (Nummer == "28"){Nummer = "s";ASCII = true;}
            if (Nummer == "29"){Nummer = "t";ASCII = true;}

            if (Nummer == "30"){Nummer = "u";ASCII = true;}
            if (Nummer == "31"){Nummer = "v";ASCII = true;}
            if (Nummer == "32"){Nummer = "w";ASCII = true;}
            if (Nummer == "33"){Nummer = "x";ASCII = true;}
            if (Nummer == "34"){Nummer = "y";ASCII = true;}
            if (Nummer == "35"){Nummer = "z";ASCII = true;}
            if (Nummer == "36"){Nummer = "A";ASCII = true;}
            if (Nummer == "37"){Nummer = "B";ASCII = true;}
            if (Nummer == "38"){Nummer = "C";ASCII = true;}
            if (Nummer == "39"){Nummer = "D";ASCII = true;}

            if (Nummer == "40"){Nummer = "E";ASCII = true;}
            if (Nummer == "41"){Nummer = "F";ASCII = true;}
            if (Nummer == "42"){Nummer = "G";ASCII = true;}
            if (Nummer == "43"){Nummer = "H";ASCII = true;}
            if (Nummer == "44"){Nummer = "I";ASCII = true;}
            if (Nummer == "45"){Nummer = "J";ASCII = true;}
            if (Nummer == "46"){Nummer = "K";ASCII = true;}
            if (Nummer == "47"){Nummer = "L";ASCII = true;}
            if (Nummer == "48"){Nummer = "M";ASCII = true;}
            if (Nummer == "49"){Nummer = "N";ASCII = true;}

            if (Nummer == "50"){Nummer = "O";ASCII = true;}
            if (Nummer == "51"){Nummer = "P";ASCII = true;}
            if (Nummer == "52"){Nummer = "Q";ASCII = true;}
            if (Nummer == "53"){Nummer = "R";ASCII = true;}
            if (Nummer == "54"){Nummer = "S";ASCII = true;}
            if (Nummer == "55"){Nummer = "T";ASCII = true;}
            if (Nummer == "56"){Nummer = "U";ASCII = true;}
            if (Nummer == "57"){Nummer = "V";ASCII = true;}
            if (Nummer == "58"){Nummer = "W";ASCII = true;}
            if (Nummer == "59"){Nummer = "X";ASCII = true;}

            if (Nummer == "60"){Nummer = "Y";ASCII = true;}
            if (Nummer == "61"){Nummer = "Z";ASCII  = true;}


            String PwdNummer = Nummer;
            // The prefix and the key come from the same index, which is what lets DecryptMessage
            // find the key again from the prefix alone.
            String CryptPwd = Passwort_Crypt[RandomNumber];


            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.IV = new Byte[8];
            DES.Key = DeriveKey(CryptPwd);

            MemoryStream memStream = new MemoryStream(plainMessage.Length * 2);
            CryptoStream encStream = new CryptoStream(memStream, DES.CreateEncryptor(), CryptoStreamMode.Write);
            Byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainMessage);

            encStream.Write(plainBytes, 0, plainBytes.Length);
            encStream.FlushFinalBlock();
            Byte[] encryptedBytes = new Byte[memStream.Length];

            memStream.Position = 0;
            memStream.Read(encryptedBytes, 0, (int)memStream.Length);

            encStream.Close();

         
            // The prefix goes in front of the Base64 text: "Hallo" is 5 UTF-8 bytes, one 8-byte
            // block and 12 Base64 characters, so the result has 13 characters and starts with the
            // index character.
            encryptedMessage = PwdNummer + Convert.ToBase64String(encryptedBytes);

            return encryptedMessage;
        }

        public String EncryptMsterKey(String plainMessage, String Masterkey)
        {


            // Runs the same cipher steps as EncryptMessage but with the caller's password and no
            // prefix; get_allVariables relies on this to reproduce EncryptMessage's Base64 part
            // for each table entry. plainMessage must not be null, since its Length is read.
            String CryptPwd = Masterkey;




            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.IV = new Byte[8];
            DES.Key = DeriveKey(CryptPwd);

            MemoryStream memStream = new MemoryStream(plainMessage.Length * 2);
            CryptoStream encStream = new CryptoStream(memStream, DES.CreateEncryptor(), CryptoStreamMode.Write);
            Byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainMessage);

            encStream.Write(plainBytes, 0, plainBytes.Length);
            encStream.FlushFinalBlock();
            Byte[] encryptedBytes = new Byte[memStream.Length];

            memStream.Position = 0;
            memStream.Read(encryptedBytes, 0, (int)memStream.Length);

            encStream.Close();

            return Convert.ToBase64String(encryptedBytes);
        }

     

        //Methode:DeCrypt einen Text im TripleDESCryptoServiceProvider
        public String DecryptMessage(String encryptedBase64)
        {


            // Lazy fill of the password table, as in get_Password.
            if (Passwort_Crypt[0] == null)
            {
                Passwort_Crypt_Proz(); //Initial

            }
            String encryptedMessage = encryptedBase64;
            // The parameter is reused to hold the Base64 part once the prefix has been stripped.
            encryptedBase64 = "";
            int intRandomNumber = 0;

            String decryptedMessage = "";

            // Null and empty input both return an empty string without any decryption attempt.
            if (Convert.ToString(encryptedMessage) != "" & Convert.ToString(encryptedMessage) != null)
            {

                try
                {

                    // The first character selects the table entry: digits stay as they are and
                    // letters are mapped back by the inverse of EncryptMessage's table, so "B"
                    // gives 37 and "a" gives 10.
                    String RandomNumber1 = encryptedMessage.Substring(0, 1);
                    Boolean ASCII = false;
                    if (RandomNumber1 == "a"){RandomNumber1 = "10";ASCII = true;}
                    if (RandomNumber1 == "b"){RandomNumber1 = "11";ASCII = true;}
                    if (RandomNumber1 == "c"){RandomNumber1 = "12";ASCII = true;}
                    if (RandomNumber1 == "d"){RandomNumber1 = "13";ASCII = true;}
                    if (RandomNumber1 == "e"){RandomNumber1 = "14";ASCII = true;}
                    if (RandomNumber1 == "f"){RandomNumber1 = "15";ASCII = true;}
                    if (RandomNumber1 == "g"){RandomNumber1 = "16";ASCII = true;}
                    if (RandomNumber1 == "h"){RandomNumber1 = "17";ASCII = true;}
                    if (RandomNumber1 == "i"){RandomNumber1 = "18";ASCII = true;}
                    if (RandomNumber1 == "j"){RandomNumber1 = "19";ASCII = true;}

                    if (RandomNumber1 == "k"){RandomNumber1 = "20";ASCII = true;}
                    if (RandomNumber1 == "l"){RandomNumber1 = "21";ASCII = true;}
                    if (RandomNumber1 == "m"){RandomNumber1 = "22";ASCII = true;}
                    if (RandomNumber1 == "n"){RandomNumber1 = "23";ASCII = true;}
                    if (RandomNumber1 == "o"){RandomNumber1 = "24";ASCII = true;}
                    if (RandomNumber1 == "p"){RandomNumber1 = "25";ASCII = true;}
                    if (RandomNumber1 == "q"){RandomNumber1 = "26";ASCII = true;}
                    if (RandomNumber1 == "r"){RandomNumber1 = "27";ASCII = true;}
                    if (RandomNumber1 == "s"){RandomNumber1 = "28";ASCII = true;}
                    if (RandomNumber1 == "t"){RandomNumber1 = "29";ASCII = true;}
                    
                    if (RandomNumber1 == "u"){RandomNumber1 = "30";ASCII = true;}
                    if (RandomNumber1 == "v"){RandomNumber1 = "31";ASCII = true;}
                    if (RandomNumber1 == "w"){RandomNumber1 = "32";ASCII = true;}
                    if (RandomNumber1 == "x"){RandomNumber1 = "33";ASCII = true;}
                    if (RandomNumber1 == "y"){RandomNumber1 = "34";ASCII = true;}
                    if (RandomNumber1 == "z"){RandomNumber1 = "35";ASCII = true;}
                    if (RandomNumber1 == "A"){RandomNumber1 = "36";ASCII = true;}
                    if (RandomNumber1 == "B"){RandomNumber1 = "37";ASCII = true;}
                    if (RandomNumber1 == "C"){RandomNumber1 = "38";ASCII = true;}
                    if (RandomNumber1 == "D"){RandomNumber1 = "39";ASCII = true;}

                    if (RandomNumber1 == "E"){RandomNumber1 = "40";ASCII = true;}
                    if (RandomNumber1 == "F"){RandomNumber1 = "41";ASCII = true;}
                    if (RandomNumber1 == "G"){RandomNumber1 = "42";ASCII = true;}
                    if (RandomNumber1 == "H"){RandomNumber1 = "43";ASCII = true;}
                    if (RandomNumber1 == "I"){RandomNumber1 = "44";ASCII = true;}
                    if (RandomNumber1 == "J"){RandomNumber1 = "45";ASCII = true;}
                    if (RandomNumber1 == "K"){RandomNumber1 = "46";ASCII = true;}
                    if (RandomNumber1 == "L"){RandomNumber1 = "47";ASCII = true;}
                    if (RandomNumber1 == "M"){RandomNumber1 = "48";ASCII = true;}
                    if (RandomNumber1 == "N"){RandomNumber1 = "49";ASCII = true;}

                    if (RandomNumber1 == "O"){RandomNumber1 = "50";ASCII = true;}
                    if (RandomNumber1 == "P"){RandomNumber1 = "51";ASCII = true;}
                    if (RandomNumber1 == "Q"){RandomNumber1 = "52";ASCII = true;}
                    if (RandomNumber1 == "R"){RandomNumber1 = "53";ASCII = true;}
                    if (RandomNumber1 == "S"){RandomNumber1 = "54";ASCII = true;}
                    if (RandomNumber1 == "T"){RandomNumber1 = "55";ASCII = true;}
                    if (RandomNumber1 == "U"){RandomNumber1 = "56";ASCII = true;}
                    if (RandomNumber1 == "V"){RandomNumber1 = "57";ASCII = true;}
                    if (RandomNumber1 == "W"){RandomNumber1 = "58";ASCII = true;}
                    if (RandomNumber1 == "X"){RandomNumber1 = "59";ASCII = true;}

                    if (RandomNumber1 == "Y"){RandomNumber1 = "60";ASCII = true;}
                    if (RandomNumber1 == "Z"){RandomNumber1 = "61";ASCII = true;}
           

                    encryptedBase64 = encryptedMessage.Substring(1, encryptedMessage.Length - 1);
                    // A prefix outside 0-9, a-z and A-Z stays unconverted, so Convert.ToInt16
                    // throws and the catch turns it into "Crypt Error".
                    String CryptPwd = Passwort_Crypt[Convert.ToInt16(RandomNumber1)];
                    TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                    DES.IV = new Byte[8];
                    DES.Key = DeriveKey(CryptPwd);


                    // Invalid Base64, a wrong key or damaged text fail here or at FlushFinalBlock
                    // with a padding error, which also ends in "Crypt Error".
                    Byte[] encryptedBytes = Convert.FromBase64String(encryptedBase64);
                    MemoryStream memStream = new MemoryStream(encryptedBase64.Length);
                    CryptoStream decStream = new CryptoStream(memStream, DES.CreateDecryptor(), CryptoStreamMode.Write);

                    decStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                    decStream.FlushFinalBlock();
                    Byte[] plainBytes = new Byte[memStream.Length];

                    memStream.Position = 0;
                    memStream.Read(plainBytes, 0, (int)memStream.Length);

                    decStream.Close();


                    decryptedMessage = System.Text.Encoding.UTF8.GetString(plainBytes);


                }
                catch
                {
   
                    // Callers receive this fixed text instead of an exception, so they have to
                    // compare against it to detect a failed decryption.
                    decryptedMessage = "Crypt Error";



                }
            }
            else
            {

                decryptedMessage = "";

            }

            return decryptedMessage;


        }


        public String DecryptMasterKeyMessage(String encryptedBase64, String Masterkey)
        {
            if (Passwort_Crypt[0] == null)
            {
                Passwort_Crypt_Proz(); //Initial

            }


            String EntschlüsselungErfolgreich = "";

            try
            {

                // Unlike DecryptMessage, the whole input is Base64 with no index prefix, matching
                // the output of EncryptMsterKey with the same master key.
                String CryptPwd = Masterkey;
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                DES.IV = new Byte[8];
                DES.Key = DeriveKey(CryptPwd);

                Byte[] encryptedBytes = Convert.FromBase64String(encryptedBase64);
                MemoryStream memStream = new MemoryStream(encryptedBase64.Length);
                CryptoStream decStream = new CryptoStream(memStream, DES.CreateDecryptor(), CryptoStreamMode.Write);

                decStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                decStream.FlushFinalBlock();
                Byte[] plainBytes = new Byte[memStream.Length];

                memStream.Position = 0;
                memStream.Read(plainBytes, 0, (int)memStream.Length);

                decStream.Close();


                EntschlüsselungErfolgreich = System.Text.Encoding.UTF8.GetString(plainBytes);


            }
            catch
            {


                // Null input, invalid Base64 and a wrong master key all end here.
                EntschlüsselungErfolgreich = "Crypt Error";
            }
            return EntschlüsselungErfolgreich;


        }

        public String BarcodeGenerator(int Set_ID)
        {

            // The number is left-padded with zeros to 12 digits and then followed by an EAN-13
            // check digit.
            string BarCodeNummer = Set_ID.ToString();
            string BarErgebnis = "";
            if (BarCodeNummer.Length == 1) BarErgebnis = "00000000000" + BarCodeNummer;
            if (BarCodeNummer.Length == 2) BarErgebnis = "0000000000" + BarCodeNummer;
            if (BarCodeNummer.Length == 3) BarErgebnis = "000000000" + BarCodeNummer;
            if (BarCodeNummer.Length == 4) BarErgebnis = "00000000" + BarCodeNummer;
            if (BarCodeNummer.Length == 5) BarErgebnis = "0000000" + BarCodeNummer;
            if (BarCodeNummer.Length == 6) BarErgebnis = "000000" + BarCodeNummer;
            if (BarCodeNummer.Length == 7) BarErgebnis = "00000" + BarCodeNummer;
            if (BarCodeNummer.Length == 8) BarErgebnis = "0000" + BarCodeNummer;
            if (BarCodeNummer.Length == 9) BarErgebnis = "000" + BarCodeNummer;
            if (BarCodeNummer.Length == 10) BarErgebnis = "00" + BarCodeNummer;
            if (BarCodeNummer.Length == 11) BarErgebnis = "0" + BarCodeNummer;
            if (BarCodeNummer.Length == 12) BarErgebnis = BarCodeNummer;

            string code = BarErgebnis;
                // A negative ID yields a padded string containing "-", which fails the digit check
                // below and throws ArgumentException.
                if (code == null || code.Length != 12)
                    throw new System.ArgumentException("Code length should be 12, i.e. excluding the checksum digit");

                int sum = 0, digit;
                for (int i = 0; i < 12; i++)
                {
                    if (!int.TryParse(code[i].ToString(), out digit))
                        throw new System.ArgumentException("Invalid character encountered in specified code.");

                    // Positions 0, 2, 4 and so on weigh 1, positions 1, 3, 5 weigh 3. For ID 5 the
                    // code is "000000000005": only index 11 is non-zero, weighted by 3, so the sum
                    // is 15.
                    sum += (i % 2 == 0) ? digit : digit * 3;
                }
                // For sum 15: 10 - 5 = 5, giving "0000000000055"; when the sum is a multiple of
                // 10, check is 10 and the % 10 turns it into 0.
                int check = 10 - (sum % 10);
                string CheckSum = Convert.ToString(check % 10);

                string EAN13mitCheck = BarErgebnis + CheckSum;

                return  EAN13mitCheck;



        }





        //Verschlüsselt einen Klartext mit allen Passwörtern - erzeugt eine SQL-Bedingung für alle Varianten
        public String get_allVariables(String SQLFeld, String VariableKlartext)
        {
            Boolean ucAlleCryptVariablen = true;
            // The table is refilled on every call, so this method does not depend on an earlier
            // lazy initialisation.
            Passwort_Crypt_Proz();
            String ErgebnisAlleVariablen = "";
            Boolean Erstmalig = true;
            // Erstmalig starts true, so the first pass writes its condition without a leading " or
            // ".
            if (ucAlleCryptVariablen == true)
            {
                Erstmalig = true;
            }
            else
            {
                Erstmalig = false;
            }
            // One condition per table slot, 62 in all, joined with " or ", so a stored
            // EncryptMessage value is matched whichever password encrypted it; this works because
            // the cipher gives the same output for the same key, IV and text.
            for (int i = 0; i < Passwort_Crypt.Length; i++)
            {

                Boolean ASCII = false;
                String Nummer = i.ToString();

                // Same index-to-character mapping as in EncryptMessage, so each term carries the
                // prefix that EncryptMessage would have written for that slot.
                if (Nummer == "10") { Nummer = "a"; ASCII = true; }
                if (Nummer == "11") { Nummer = "b"; ASCII = true; }
                if (Nummer == "12") { Nummer = "c"; ASCII = true; }
                if (Nummer == "13") { Nummer = "d"; ASCII = true; }
                if (Nummer == "14") { Nummer = "e"; ASCII = true; }
                if (Nummer == "15") { Nummer = "f"; ASCII = true; }
                if (Nummer == "16") { Nummer = "g"; ASCII = true; }
                if (Nummer == "17") { Nummer = "h"; ASCII = true; }
                if (Nummer == "18") { Nummer = "i"; ASCII = true; }
                if (Nummer == "19") { Nummer = "j"; ASCII = true; }

                if (Nummer == "20") { Nummer = "k"; ASCII = true; }
                if (Nummer == "21") { Nummer = "l"; ASCII = true; }
                if (Nummer == "22") { Nummer = "m"; ASCII = true; }
                if (Nummer == "23") { Nummer = "n"; ASCII = true; }
                if (Nummer == "24") { Nummer = "o"; ASCII = true; }
                if (Nummer == "25") { Nummer = "p"; ASCII = true; }
                if (Nummer == "26") { Nummer = "q"; ASCII = true; }
                if (Nummer == "27") { Nummer = "r"; ASCII = true; }
                if (Nummer == "28") { Nummer = "s"; ASCII = true; }
                if (Nummer == "29") { Nummer = "t"; ASCII = true; }

                if (Nummer == "30") { Nummer = "u"; ASCII = true; }
                if (Nummer == "31") { Nummer = "v"; ASCII = true; }
                if (Nummer == "32") { Nummer = "w"; ASCII = true; }
                if (Nummer == "33") { Nummer = "x"; ASCII = true; }
                if (Nummer == "34") { Nummer = "y"; ASCII = true; }
                if (Nummer == "35") { Nummer = "z"; ASCII = true; }
                if (Nummer == "36") { Nummer = "A"; ASCII = true; }
                if (Nummer == "37") { Nummer = "B"; ASCII = true; }
                if (Nummer == "38") { Nummer = "C"; ASCII = true; }
                if (Nummer == "39") { Nummer = "D"; ASCII = true; }

                if (Nummer == "40") { Nummer = "E"; ASCII = true; }
                if (Nummer == "41") { Nummer = "F"; ASCII = true; }
                if (Nummer == "42") { Nummer = "G"; ASCII = true; }
                if (Nummer == "43") { Nummer = "H"; ASCII = true; }
                if (Nummer == "44") { Nummer = "I"; ASCII = true; }
                if (Nummer == "45") { Nummer = "J"; ASCII = true; }
                if (Nummer == "46") { Nummer = "K"; ASCII = true; }
                if (Nummer == "47") { Nummer = "L"; ASCII = true; }
                if (Nummer == "48") { Nummer = "M"; ASCII = true; }
                if (Nummer == "49") { Nummer = "N"; ASCII = true; }

                if (Nummer == "50") { Nummer = "O"; ASCII = true; }
                if (Nummer == "51") { Nummer = "P"; ASCII = true; }
                if (Nummer == "52") { Nummer = "Q"; ASCII = true; }
                if (Nummer == "53") { Nummer = "R"; ASCII = true; }
                if (Nummer == "54") { Nummer = "S"; ASCII = true; }
                if (Nummer == "55") { Nummer = "T"; ASCII = true; }
                if (Nummer == "56") { Nummer = "U"; ASCII = true; }
                if (Nummer == "57") { Nummer = "V"; ASCII = true; }
                if (Nummer == "58") { Nummer = "W"; ASCII = true; }
                if (Nummer == "59") { Nummer = "X"; ASCII = true; }

                if (Nummer == "60") { Nummer = "Y"; ASCII = true; }
                if (Nummer == "61") { Nummer = "Z"; ASCII = true; }


                String PwdNummer = Nummer;
                if (Erstmalig == false)
                {
                    // Each term has the form SQLFeld='<prefix><Base64>', for example a prefix "B"
                    // for slot 37.
                    ErgebnisAlleVariablen = ErgebnisAlleVariablen + " or " + SQLFeld + "='" + Nummer + EncryptMsterKey(VariableKlartext, Passwort_Crypt[i]) + "' ";
                }
                else
                {
                    // On the first pass i is 0 and Nummer is "0", so writing i gives the same
                    // prefix.
                    ErgebnisAlleVariablen = SQLFeld + "='" + i + EncryptMsterKey(VariableKlartext, Passwort_Crypt[i]) + "' ";
                    Erstmalig = false;
                }
               
            }

            return ErgebnisAlleVariablen;

        }



        //Methode prüft ob die Summe der Hexstellen 0-19 eines LicenceKeys dem Hexwert der Stellen 20-23 entspricht


        public Boolean LicenceKeyValidating_bool(string Licencekey)
        {


            // Performs the same parsing and checksum test as LicenceKeyValidating and returns only
            // whether the checksum matched.
            Boolean ucKeyOk = false;
            string[] AcceptUser;
            AcceptUser = new String[10];


            string[] Schlüsselstelle;
            Schlüsselstelle = new String[99];

            String Schlüsselstellenwert0 = "";
            String Schlüsselstellenwert1 = "";
            String Schlüsselstellenwert2 = "";
            String Schlüsselstellenwert3 = "";
            String Schlüsselstellenwert4 = "";
            String Schlüsselstellenwert5 = "";

            try
            {


                 char Block0, Block1, Block2, Block3,Block4;
                String Text = Licencekey;
                int i = 0;
                foreach (char z in Text)
                {

                    // Each character is stored by position; a key longer than 99 characters
                    // overruns this array and is rejected through the catch.
                    Schlüsselstelle[i] = Convert.ToString(z);



                    // Positions 4, 9, 14, 18 and 19 belong to none of the five three-character
                    // blocks; positions 20 to 23 hold the checksum.
                    if (i == 0 || i == 1 || i == 2){Schlüsselstellenwert0 = Schlüsselstellenwert0 + z;}
                    if (i == 3 || i == 5 || i == 6){Schlüsselstellenwert1 = Schlüsselstellenwert1 + z;}
                    if (i == 7 || i == 8 || i == 10){Schlüsselstellenwert2 = Schlüsselstellenwert2 + z;}
                    if (i == 11 || i == 12 || i == 13){Schlüsselstellenwert3 = Schlüsselstellenwert3 + z;}
                    if (i == 15 || i == 16 || i == 17){Schlüsselstellenwert4 = Schlüsselstellenwert4 + z;}
                    if (i == 20 || i == 21 || i == 22 || i == 23){Schlüsselstellenwert5 = Schlüsselstellenwert5 + z;}

                    i = i + 1;

                }

                // Each three-digit hex block becomes one character, for example "041" becomes 'A';
                // a block that is not valid hex throws and the key is rejected.
                Block0 = Convert.ToChar(int.Parse(Schlüsselstellenwert0, System.Globalization.NumberStyles.AllowHexSpecifier));
                Block1 = Convert.ToChar(int.Parse(Schlüsselstellenwert1, System.Globalization.NumberStyles.AllowHexSpecifier));
                Block2 = Convert.ToChar(int.Parse(Schlüsselstellenwert2, System.Globalization.NumberStyles.AllowHexSpecifier));
                Block3 = Convert.ToChar(int.Parse(Schlüsselstellenwert3, System.Globalization.NumberStyles.AllowHexSpecifier));
                Block4 = Convert.ToChar(int.Parse(Schlüsselstellenwert4, System.Globalization.NumberStyles.AllowHexSpecifier));


                if (Block0 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block0);}
                if (Block1 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block1);}
                if (Block2 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block2);}
                if (Block3 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block3);}
                if (Block4 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block4);}


                int HEXSummiert = 0;

                // Sums the hex value of each of the first 20 characters except "-"; any other
                // non-hex character there throws and rejects the key. Example: if those digits add
                // up to 60, positions 20 to 23 must read "003C".
                for (int x = 0; x <= 19; x++)
                {
                    if (Schlüsselstelle[x] != "-")
                    {
                        int BlockZwischenSpeicher = Convert.ToInt32(Schlüsselstelle[x], 16);
                        HEXSummiert = HEXSummiert + BlockZwischenSpeicher;


                    }
                }
                int BlockZwischenSpeicher2 = Convert.ToInt32(Schlüsselstellenwert5, 16);


                if (BlockZwischenSpeicher2 == HEXSummiert){ ucKeyOk = true;}
                else{ucKeyOk = false;}
            }
            catch
            {

                ucKeyOk = false;
            }
            return ucKeyOk;


        }



        //Methode prüft ob die Summe der Hexstellen 0-19 eines LicenceKeys dem Hexwert der Stellen 20-23 entspricht
        //Rückgabe: [1] = "true"/"false", [2] = aus den Hexblöcken gebildeter Text


        public String[] LicenceKeyValidating(string Licencekey)
        {


            // Element 1 receives "true" or "false" and element 2 the text built from the five
            // blocks; the other elements stay null.
            string[] AcceptUser;
            AcceptUser = new String[10];


            string[] Schlüsselstelle;
            Schlüsselstelle = new String[99];

            String Schlüsselstellenwert0 = "";
            String Schlüsselstellenwert1 = "";
            String Schlüsselstellenwert2 = "";
            String Schlüsselstellenwert3 = "";
            String Schlüsselstellenwert4 = "";
            String Schlüsselstellenwert5 = "";

            try
            {


                 char Block0, Block1, Block2, Block3,Block4;
            String Text = Licencekey;
            int i = 0;
            foreach (char z in Text)
            {

                Schlüsselstelle[i] = Convert.ToString(z);



                    if (i == 0 || i == 1 || i == 2) { Schlüsselstellenwert0 = Schlüsselstellenwert0 + z; }
                    if (i == 3 || i == 5 || i == 6) { Schlüsselstellenwert1 = Schlüsselstellenwert1 + z; }
                    if (i == 7 || i == 8 || i == 10) { Schlüsselstellenwert2 = Schlüsselstellenwert2 + z; }
                    if (i == 11 || i == 12 || i == 13) { Schlüsselstellenwert3 = Schlüsselstellenwert3 + z; }
                if (i == 15 || i == 16 || i == 17) { Schlüsselstellenwert4 = Schlüsselstellenwert4 + z; }
                if (i == 20 || i == 21 || i == 22 || i == 23) { Schlüsselstellenwert5 = Schlüsselstellenwert5 + z; }

                i = i + 1;

            }

            Block0 = Convert.ToChar(int.Parse(Schlüsselstellenwert0, System.Globalization.NumberStyles.AllowHexSpecifier));
            Block1 = Convert.ToChar(int.Parse(Schlüsselstellenwert1, System.Globalization.NumberStyles.AllowHexSpecifier));
            Block2 = Convert.ToChar(int.Parse(Schlüsselstellenwert2, System.Globalization.NumberStyles.AllowHexSpecifier));
            Block3 = Convert.ToChar(int.Parse(Schlüsselstellenwert3, System.Globalization.NumberStyles.AllowHexSpecifier));
            Block4 = Convert.ToChar(int.Parse(Schlüsselstellenwert4, System.Globalization.NumberStyles.AllowHexSpecifier));


            // Blocks that decode to a space are left out of the text in element 2.
            if (Block0 != ' '){AcceptUser[2] = AcceptUser[2]+Convert.ToString(Block0);}
            if (Block1 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block1);}
            if (Block2 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block2);}
            if (Block3 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block3);}
            if (Block4 != ' '){AcceptUser[2] = AcceptUser[2] + Convert.ToString(Block4);}

            

            int HEXSummiert = 0;

            // Same checksum rule as in LicenceKeyValidating_bool: the hex values of positions 0 to
            // 19, dashes excluded, must equal the hex number in positions 20 to 23.
            for(int x=0;x<=19;x++)
            {
                if (Schlüsselstelle[x] != "-")
                {
                    int BlockZwischenSpeicher = Convert.ToInt32(Schlüsselstelle[x], 16);
                    HEXSummiert = HEXSummiert + BlockZwischenSpeicher;


                }
            }
            int BlockZwischenSpeicher2 = Convert.ToInt32(Schlüsselstellenwert5, 16);


            if (BlockZwischenSpeicher2 == HEXSummiert) { AcceptUser[1] = "true"; }
            else { AcceptUser[1] = "false"; }
            }
            catch
            {

                // On failure, element 2 keeps whatever block text was appended before the
                // exception.
                AcceptUser[1] = "false";
            }
            return AcceptUser;


        }




        public String Age(String Geburtstag)
            {
            string GeburtstagAge = "";
            // Text that is not a date gives an empty string.
            if(isItaDatetime(Geburtstag)==true)
            {
                string JahrAktuell = DateTime.Now.ToString("yyyy");
                DateTime GeburtstagZwischen = Convert.ToDateTime(Geburtstag);
                

                GeburtstagAge = Convert.ToString(Convert.ToInt16(JahrAktuell) - GeburtstagZwischen.Year);

                // One is subtracted when the birthday's month and day sort after today's, so a
                // year gap of 34 with "0815" against a current "0310" gives 33.
                if (String.CompareOrdinal(GeburtstagZwischen.ToString("MMdd"), DateTime.Now.ToString("MMdd")) > 0) { GeburtstagAge = Convert.ToString(Convert.ToInt16(GeburtstagAge) - 1); }
            }
            return GeburtstagAge;



            }

    
        public bool TextBoxOnlyDouble(String Text, char Taste)
        {
            Boolean KeyHandled = true;

            String Text1 = Text.ToUpper();
            String SubString = ",";
            Boolean SubStringVorhanden = false;
            if (Text1.IndexOf(SubString) != -1)
            {
                SubStringVorhanden = true;
            }
            // Returns true to mark a keystroke as handled, that is rejected: digits and backspace
            // (8) always pass, and a comma (44) passes only while Text has none yet, so "12"
            // accepts ',' but "12,5" does not.
            if (SubStringVorhanden == true)
            {
                if ((Char.IsDigit(Taste) || Taste == 8))
                {
                    KeyHandled = false;
                    
                }
                else
                {
                    KeyHandled = true;
                }
            }
            else
            {
                if ((Char.IsDigit(Taste) || Taste == 8 || Taste == 44))
                {
                    KeyHandled = false;
                }
                else
                {
                    KeyHandled = true;
                }
            }

            return KeyHandled;

        }


        public bool TextBoxOnlyint(String Text, char Taste)
        {
            Boolean KeyHandled = true;

            String Text1 = Text.ToUpper();
            String SubString = ",";
            Boolean SubStringVorhanden = false;
            if (Text1.IndexOf(SubString) != -1)
            {
                SubStringVorhanden = true;
            }
            // Both branches accept the same keys, so only digits and backspace (8) pass, whether
            // or not Text already contains a comma.
            if (SubStringVorhanden == true)
            {
                if ((Char.IsDigit(Taste) || Taste == 8))
                {
                    KeyHandled = false;

                }
                else
                {
                    KeyHandled = true;
                }
            }
            else
            {
                if ((Char.IsDigit(Taste) || Taste == 8))
                {
                    KeyHandled = false;
                }
                else
                {
                    KeyHandled = true;
                }
            }

            return KeyHandled;

        }


        public String Validate_KeyGen()
        {
            int Zahl = -1;

            String Schlüssel = "";
            // The first outer pass draws until four digits are collected; each of the nine later
            // passes makes one draw, appends it if it differs from the last digit and then stops.
            // The result therefore has 4 to 13 digits from 1 to 9, with no digit repeated back to
            // back.
            for (int x = 0; x < 10; x++)
            {
                for (int Versuche = 0; Versuche <= 50000; Versuche++)
                {
                    int Zahl0 = 0;
                    Zahl0 = SecureNext(1, 10);
                    // Only a digit different from the one before it is appended.
                    if (Zahl0 != Zahl)
                    {
                        Zahl = Zahl0;
                        Schlüssel = Schlüssel + Zahl;

                    }

                    if (Schlüssel.Length > 3)
                    {

                        break;
                    }

                }


            }
            return Schlüssel;

        }

        // Zufallszahl zwischen min (inklusive) und maxExclusive (exklusive) aus einem kryptografischen Generator
        private static int SecureNext(int min, int maxExclusive)
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                rng.GetBytes(buffer);
                uint value = BitConverter.ToUInt32(buffer, 0);
                // Modulo maps the 32-bit value into the range, so SecureNext(1, 10) gives 1 +
                // value % 9, that is 1 to 9.
                return min + (int)(value % (uint)(maxExclusive - min));
            }
        }




        public bool SendMail(string[] Msg_To, string[] Msg_Absender, string Subject, string Message, int Prio, string[] Files)
        {
            // All three send flags are cleared so that values left over from an earlier send are
            // not mistaken for this one.
            is_client_SendCompleted = false;
            MailWasSend = false;
            mailSent = false;
            MailMessage Msg = new MailMessage();


            // Recipients are read until the first null, at most 11 (indexes 0 to 10); Msg_To
            // therefore needs either a null within that range or at least 11 elements.
            for (int n = 0; n <= 10; n++)
            {
                if (Msg_To[n] != null)
                {
                    // Receiver e-mail address.
                    Msg.To.Add(Msg_To[n]);
                }
                else
                {
                    break;
                }
            }
            // Attachments are read until the first null, at most 100; paths that do not exist are
            // skipped without notice.
            for (int n = 0; n < 100; n++)
            {


                if (Files[n] != null)
                {
                    if (File.Exists(Files[n]) == true)
                    {

                        System.Net.Mail.Attachment attachment;
                        attachment = new System.Net.Mail.Attachment(Files[n], "application/octet-stream");

                        Msg.Attachments.Add(attachment);

                    }
                }
                else
                {
                    break;
                }
            }



            // Msg_Absender is positional: [1] SMTP host, [2] display name, [3] sender address and
            // login name, [4] password in EncryptMessage format, [5] port, [6] "True" or "False"
            // for SSL.
            Msg.From = new MailAddress(Msg_Absender[3], Msg_Absender[2], System.Text.Encoding.UTF8);
            /* Subject of e-mail */
            Msg.Subject = Subject;
            Msg.SubjectEncoding = System.Text.Encoding.UTF8;

            /* Body of e-mail */
            Msg.Body = Message;
            Msg.BodyEncoding = System.Text.Encoding.UTF8;
            Msg.IsBodyHtml = false;
            // Prio 1, 0 and -1 map to High, Normal and Low; any other value keeps the MailMessage
            // default.
            if (Prio == 1) { Msg.Priority = MailPriority.High; }
            if (Prio == 0) { Msg.Priority = MailPriority.Normal; }
            if (Prio == -1) { Msg.Priority = MailPriority.Low; }



            SmtpClient client = new SmtpClient();
            // DecryptMessage returns "Crypt Error" instead of throwing for a bad stored password,
            // so such an entry surfaces later as an authentication error reported to
            // client_SendCompleted.
            client.Credentials = new System.Net.NetworkCredential(Msg_Absender[3], DecryptMessage(Msg_Absender[4]));
            client.Port = Convert.ToInt32(Msg_Absender[5]);
            client.Host = Msg_Absender[1];

            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
            // FormatException for other text.
            client.EnableSsl = Convert.ToBoolean(Msg_Absender[6]);
            client.SendCompleted += new SendCompletedEventHandler(client_SendCompleted);

            // The message itself is passed as user state so that the completion handler can read
            // its subject and dispose it.
            object userState = Msg;
            try
            {

                client.SendAsync(Msg, userState);
                // True here only means the send has started; the outcome arrives later through
                // MailWasSend and is_client_SendCompleted. Exceptions other than SmtpException are
                // not caught and reach the caller.
                mailSent = true;
            }
            catch (System.Net.Mail.SmtpException ex)
            {
                // This log entry is written only if DebugFileName has been set.
                FileWriteDebugging("Send Mail Error: " + ex.Message);
            }


            return mailSent;
        }

        public bool MailWasSend = false;

        private void client_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            MailMessage mail = (MailMessage)e.UserState;
            string subject = mail.Subject;
            // Disposing the message also releases the file handles of its attachments; the subject
            // is read first because the message is not used afterwards.
            mail.Dispose();
            // Cancellation sets both flags false; an error sets is_client_SendCompleted true and
            // MailWasSend false; success sets both true.
            if (e.Cancelled)
            {
                string Msg = String.Format("[{0}] Send canceled.", subject);
                is_client_SendCompleted = false;
                MailWasSend = false;
            }
            else if (e.Error != null)
            {
                string Msg = String.Format("[{0}] {1}", subject, e.Error.ToString());
                is_client_SendCompleted = true;

                MailWasSend = false;
            }
            else
            {
                    is_client_SendCompleted = true;

                    MailWasSend = true;
                
            }
        }


        public bool CheckInternet()
        {
            Boolean InternetOk = false;
            // Up to three pings, each with a 500 ms timeout and 200 ms apart, go to the host named
            // in the CheckInternetHost app setting; the first success ends the loop.
            for (int i = 0; i < 3; i++)
            {
                // Exceptions from Ping.Send, for example for a missing or unresolvable host
                // setting, are not caught here.
                InternetOk = new Ping().Send(System.Configuration.ConfigurationManager.AppSettings["CheckInternetHost"], 500).Status == IPStatus.Success;
                if (InternetOk == true)
                {
                    break; // Sobald das Internet da ist, kann abgebrochen werden
                }
                else
                {
                    Thread.Sleep(200);
                }

            }

            return InternetOk;
        }


        //Methode konvertiert die AA_Tätig_intCache in Strings für Email,Fax und Druckversand 
        public String ConvertTätigkeitToString(String[] AA_Tätigkeit_intCache)
        {
            // The array is read as parallel sections 1000 apart: index n marks an entry, and the
            // first null ends the list; n+1000 holds a grouping key, n+2000 a heading and n+3000
            // the text, whose last two characters are cut off. Accesses reach up to index n+3000,
            // and each text needs at least two characters.
            bool Blank = true;
            string[] Cache = new string[999];
            string Tätigkeiten = "";
            int Ztr = 0;
            for (Ztr = 0; Ztr < 999; Ztr++)
            {
                if (AA_Tätigkeit_intCache[Ztr] == null)
                {
                    break;
                }
                // First pass: entries without a heading are listed one per line, separated by
                // "\n".
                if (AA_Tätigkeit_intCache[Ztr + 2000] == "" || AA_Tätigkeit_intCache[Ztr + 2000] == null)
                {

                    // Blank stays true until the first line is written, so no separator comes
                    // before it; the Blank = false assignment runs whether or not the if matched.
                    if (Blank == false) Tätigkeiten = Tätigkeiten + "\n"; Blank = false;
                    if (AA_Tätigkeit_intCache[Ztr + 3000] != null) Tätigkeiten = Tätigkeiten + AA_Tätigkeit_intCache[Ztr + 3000].Remove(AA_Tätigkeit_intCache[Ztr + 3000].Length - 2);
                }
            }

            // One extra line break separates the lines without a heading from the grouped section
            // that follows.
            if (Blank == false) Tätigkeiten = Tätigkeiten + "\n";
            Ztr = 0;
            for (Ztr = 0; Ztr < 999; Ztr++)
            {
                if (AA_Tätigkeit_intCache[Ztr] == null)
                {
                    break;
                }
                bool TätigkeitGefunden = false;
                string TätigkeitGefunden_Name = "";
                for (int z = 0; z < 999; z++)
                {
                    // Cache holds the grouping keys already printed; the scan stops at a matching
                    // key, meaning the group is done, or at the first free slot, where the new key
                    // is recorded. An empty or null key is never grouped.
                    if (Cache[z] == AA_Tätigkeit_intCache[Ztr + 1000] || AA_Tätigkeit_intCache[Ztr + 1000] == null || AA_Tätigkeit_intCache[Ztr + 1000] == "") { break; }
                    if (Cache[z] == null)
                    {
                        TätigkeitGefunden = true;
                        Cache[z] = AA_Tätigkeit_intCache[Ztr + 1000];
                        TätigkeitGefunden_Name = AA_Tätigkeit_intCache[Ztr + 1000];
                        break;
                    }
                }
                if (TätigkeitGefunden == true)
                {
                    if (Blank == false) Tätigkeiten = Tätigkeiten + "\n"; Blank = false;
                    if (AA_Tätigkeit_intCache[Ztr + 2000] != "") Tätigkeiten = Tätigkeiten + AA_Tätigkeit_intCache[Ztr + 2000] + "\n";
                    // Lists every entry whose heading equals this entry's, each prefixed with "-",
                    // so a group's lines can come from entries with other keys as long as the
                    // heading is the same.
                    for (int z = 0; z < 999; z++)
                    {
                        if (AA_Tätigkeit_intCache[z] == null)
                        {
                            break;
                        }
                        if (AA_Tätigkeit_intCache[z + 2000] == AA_Tätigkeit_intCache[Ztr + 2000])
                        {
                            if (TätigkeitGefunden_Name != "") Tätigkeiten = Tätigkeiten + "-";
                            Tätigkeiten = Tätigkeiten + AA_Tätigkeit_intCache[z + 3000].Remove(AA_Tätigkeit_intCache[z + 3000].Length - 2) + "\n";
                        }
                    }
                }
            }


            // Example: entries {K1, H, "Wall, "}, {K1, H, "Door, "} and {"", "", "Roof, "} give
            // "Roof\n\nH\n-Wall\n-Door\n".
            return  Tätigkeiten;

        }







    }



}
