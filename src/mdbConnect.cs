/*
 * Gives the order agent's screens read and write access to an Access .mdb database over ODBC,
 * covering customers, their devices, work orders with their activities, photos, the mileage log,
 * users, add-on modules, mail sender settings and global variables. Every public method except
 * Set_DebugString borrows a slot from a fixed pool of 30 connection, command and reader triples
 * through OpenDatabaseSQLA, runs its statements on that slot's command, and hands the slot back
 * through CloseDatabaseSQLA (get_KundenDevices borrows two). Set_DebugString has to run first
 * because it supplies the database path and the working folder. Most inserts take their new row ID
 * from a per-table counter in the TPK table. Results go back either as DataTables for grids or as
 * fixed-size string arrays whose indexes, or blocks of 1000, form the contract with callers, while
 * errors are caught inside each method and show up only as default values.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net.Mail;
using System.Windows;
using System.Windows.Forms;

namespace WpfOrderAgent
{
    /// <summary>
    /// Holds no connection between calls: each public method that touches the database claims a
    /// pooled slot and releases it before returning. The pool arrays and flags belong to the
    /// instance, so every call made on one instance shares the same 30 slots.
    /// </summary>
    class mdbConnect
    {
        /// <summary>
        /// Shared helper used for debug logging (FileWriteDebugging), the number and date tests
        /// (isItaDouble, isItaDatetime), and the password and licence-key calls; Set_DebugString
        /// hands it the debug file name.
        /// </summary>
        private Crypt crypt = new Crypt();

        private string WorkingDir2 = "";
        /// <summary>
        /// Path of the .mdb file, placed into both DBQ and Database of the ODBC string. While it is
        /// still empty, opening the connection fails and OpenDatabaseSQLA reports failure to its
        /// caller.
        /// </summary>
        private string MDBPath = "";

        /// <summary>
        /// Upper bound for the free-slot search in OpenDatabaseSQLA; it must not exceed 30, the
        /// length of ODBCisUsed and of the three slot arrays, or the search would index past their
        /// ends.
        /// </summary>
        private int MaxODBC = 30;
        /// <summary>
        /// One flag per slot, set from the moment OpenDatabaseSQLA claims the slot until
        /// CloseDatabaseSQLA has closed its connection; these flags alone decide which slot the
        /// next call receives.
        /// </summary>
        private bool[] ODBCisUsed = new bool[30];

        /// <summary>
        /// Parallel arrays indexed by slot number: the connection, the command created from it, and
        /// the last reader executed on that command. A new connection and command replace the old
        /// ones each time a slot is claimed, so every method starts with an empty statement and no
        /// parameters.
        /// </summary>
        private OdbcConnection[] dbAccessA = new OdbcConnection[30];
        private OdbcCommand[] AccessCommandsA = new OdbcCommand[30];
        private OdbcDataReader[] AccessReadersA = new OdbcDataReader[30];

        /// <summary>
        /// Must be called before any database method, because OpenDatabaseSQLA reads MDBPath and
        /// the photo lookups read WorkingDir2 at the time of each call. Calling it again changes
        /// the path for connections opened afterwards only.
        /// </summary>
        public void Set_DebugString(string Workingdir, string DebugFile, string _mdbPath)
        {
            MDBPath = _mdbPath;
            WorkingDir2 = Workingdir;
            crypt.set_InternalDebugFilenameString(DebugFile);
        }

        /// <summary>
        /// Replaces the statement on a slot's command and binds Values in the order given. ODBC
        /// matches ? markers by position, not by name, so Values must follow the markers' order in
        /// CommandText; clearing first stops values of an earlier statement on the same slot from
        /// binding to the new one. Called without values it just resets text and parameters, which
        /// several methods use before appending text by hand.
        /// </summary>
        private void SetCommand(int DBArray, string CommandText, params string[] Values)
        {
            AccessCommandsA[DBArray].Parameters.Clear();
            AccessCommandsA[DBArray].CommandText = CommandText;
            foreach (string Value in Values)
            {
                AddParameter(DBArray, Value);
            }
        }

        private void AddParameter(int DBArray, string Value)
        {
            // Every parameter is named "?" because ODBC binds positionally. A null value is sent
            // as an empty string, so a null array entry writes '' rather than NULL. Code that
            // appends markers to CommandText by hand calls this right after each marker so the
            // order stays aligned.
            AccessCommandsA[DBArray].Parameters.AddWithValue("?", Value ?? "");
        }

        /// <summary>
        /// Guard for values that are spliced straight into SQL text rather than bound. "true" or
        /// "false" in any casing pass unchanged; any other text must parse with double.TryParse
        /// under invariant culture and NumberStyles.Float, otherwise FormatException is thrown and
        /// the caller's catch turns it into that method's failure result. Example: "17" and "-3.5"
        /// pass, "1,5" throws because Float allows no group separator, which is why callers swap
        /// commas for dots first.
        /// </summary>
        private string SqlValue(string Value)
        {
            double Number;
            // The null test comes first so ToLower is never called on null; a null value then
            // fails TryParse and throws. The original spelling is returned, so "True" stays
            // "True".
            if (Value != null && (Value.ToLower() == "true" || Value.ToLower() == "false")) return Value;
            // The parsed number is discarded; only parse success matters, and the caller gets its
            // own text back, not a reformatted number.
            if (!double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out Number)) throw new FormatException("Invalid number in SQL statement");
            return Value;
        }

        /// <summary>
        /// Claims the lowest free slot, opens a new connection on it and creates that connection's
        /// command. Returns {1, slot} on success, {0, 0} when all MaxODBC slots are in use, and {0,
        /// slot} with the slot released again when opening throws. Callers must test element 0
        /// before using element 1, and must pass element 1 to CloseDatabaseSQLA when done.
        /// </summary>
        public int[] OpenDatabaseSQLA()
        {
            int[] Result = new int[2];

            try
            {
                int i = 0;
                while (i < MaxODBC)
                {
                    if (ODBCisUsed[i] == false)
                    {
                        // The slot is marked used before the connection exists; the catch below
                        // clears the flag again if opening fails.
                        ODBCisUsed[i] = true;
                        Result[0] = 1;
                        Result[1] = i;
                        break;
                    }
                    i++;
                }
                // The loop only reaches MaxODBC without a break when every slot is in use; Result
                // is still {0, 0} here and no connection is touched.
                if (i == MaxODBC) return Result;

                // The database path is given twice, as DBQ and as Database, for the Access ODBC
                // driver.
                string ODBCString = @"Driver={Microsoft Access Driver (*.mdb)};DBQ=" + MDBPath + ";Database=" + MDBPath + ";pwd=<database-password>";

                dbAccessA[Result[1]] = new OdbcConnection(ODBCString);
                dbAccessA[Result[1]].Open();
                // Creating a fresh command per claim drops any text and parameters left from the
                // slot's previous user.
                AccessCommandsA[Result[1]] = dbAccessA[Result[1]].CreateCommand();

            }
            catch (Exception ex)
            {
                Result[0] = 0;
                Result[0] = 0;
                // Releases the claimed slot so that a failed open does not permanently shrink the
                // pool; the caller sees element 0 as 0 and skips its work.
                ODBCisUsed[Result[1]] = false;
                crypt.FileWriteDebugging("ODBC ConnectionFailed:\n" + ex);
            }
            return Result;
        }

        /// <summary>
        /// Closes the slot's connection and then marks the slot free. The flag is cleared only
        /// after Close returns, and any exception is swallowed, so callers always continue normally
        /// after this call.
        /// </summary>
        private void CloseDatabaseSQLA(int DBArray)
        {
            try
            {
                dbAccessA[DBArray].Close();
                ODBCisUsed[DBArray] = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the Wert of one row of the Variables table, looked up by the variable name. The
        /// returned four strings hold the connection status text at [0], the read status ("ReadData
        /// Successfully" or "ReadData Error") at [1], a row counter text at [2] and the value at
        /// [3]; callers should check [1] before trusting [3].
        /// </summary>
        public string[] get_GlobVar(string Field)
        {
            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    int Völlig_unnötiger_Zähler = 0;

                    // The variable name is bound as a parameter, so any text, quotes included, is
                    // matched literally.
                    SetCommand(Result2[1], "select Wert from Variables where Variable=?", Field);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        Result[3] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                        Völlig_unnötiger_Zähler++;
                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";
                    Result[2] = Völlig_unnötiger_Zähler.ToString();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                // The slot is handed back whether the read succeeded or threw.
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return Result;
        }

        /// <summary>
        /// Builds a grid table of customers with eight text columns whose headers differ from the
        /// database names (surname becomes Name, street Straße, plzort PLZ/Ort). An empty filter
        /// lists all customers; any other text matches anywhere in Firma or surname through LIKE,
        /// and rows are sorted by Firma, then surname. A table is always returned; on failure it
        /// holds whatever rows were added before the error, possibly none.
        /// </summary>
        public DataTable get_Kunden(string FilterString)
        {

            DataTable DTResult = new DataTable();

            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("Firma");
            DTResult.Columns.Add("Name");
            DTResult.Columns.Add("Straße");
            DTResult.Columns.Add("PLZ/Ort");
            DTResult.Columns.Add("Telefon");
            DTResult.Columns.Add("EMail");
            DTResult.Columns.Add("Fax");

            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    int Völlig_unnötiger_Zähler = 0;
                    string IDToCompare = "";
                    // This branch sets CommandText directly, which works without SetCommand
                    // because OpenDatabaseSQLA has just created the command with no parameters.
                    // The else branch binds the filter twice, once per ? marker, so "abc" is
                    // matched as %abc% against both Firma and surname.
                    if (FilterString == "") AccessCommandsA[Result2[1]].CommandText = "select ID,Firma,surname,street,plzort,Telefon,EMail,Fax from Kunden ORDER BY Firma, surname";
                    else SetCommand(Result2[1], "select ID,Firma,surname,street,plzort,Telefon,EMail,Fax from Kunden where Firma like ? or surname like ? ORDER BY Firma, surname", "%" + FilterString + "%", "%" + FilterString + "%");

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            // Convert.ToString turns DBNull into an empty string, so NULL columns
                            // appear as blank cells rather than throwing.
                            string IDConverted = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key3 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Key4 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            string Key5 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            string Key6 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                            string Key7 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(7));
                            string Key8 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = IDConverted;
                            Row["Firma"] = Key8 + Key1;
                            Row["Name"] = Key8 + Key2;
                            Row["Straße"] = Key8 + Key3;
                            Row["PLZ/Ort"] = Key8 + Key4;
                            Row["Telefon"] = Key8 + Key5;
                            Row["EMail"] = Key8 + Key6;
                            Row["Fax"] = Key8 + Key7;

                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";
                    Result[2] = Völlig_unnötiger_Zähler.ToString();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return DTResult;
        }

        /// <summary>
        /// Lists devices not flagged as deleted (geloescht=0), sorted by DeviceName. When
        /// Active_Kunde[0] is a number, only that customer's devices are shown and the Kunde column
        /// stays empty; otherwise the devices of all customers are listed and each row gets its
        /// customer text from a separate lookup. A numeric filter matches DeviceName by LIKE or the
        /// device ID exactly; any other filter uses LIKE alone.
        /// </summary>
        public DataTable get_KundenDevices(string FilterString, string[] Active_Kunde)
        {
            // FilterIsID decides whether the filter text may also serve as an ID; in that branch
            // it is written into the SQL unquoted, so the branch depends on crypt.isItaDouble
            // having accepted it.
            bool FilterIsID = crypt.isItaDouble(FilterString);
            bool actAllKunden = true;
            // An empty or non-numeric customer ID means no customer is selected, which switches to
            // the all-customers listing with the extra Kunde lookup.
            if (crypt.isItaDouble(Active_Kunde[0])) actAllKunden = false;

            DataTable DTResult = new DataTable();
            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("Kunde");
            DTResult.Columns.Add("KdID");
            DTResult.Columns.Add("DeviceName");
            DTResult.Columns.Add("EAN");

            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            // Two slots are claimed: the first streams the device rows while the second runs one
            // Kunden lookup per device, so the open outer reader and the inner queries never share
            // a command. Both claims must succeed; otherwise the else branch releases whichever
            // one did open.
            int[] Result2 = OpenDatabaseSQLA();
            int[] Result3 = OpenDatabaseSQLA();
            if (Result2[0] == 1 && Result3[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    int Völlig_unnötiger_Zähler = 0;

                    if (actAllKunden)
                    {
                        if (FilterString == "") AccessCommandsA[Result2[1]].CommandText = "select ID,KundenID,DeviceName,EAN from Kunden_Device where geloescht=0 ORDER BY DeviceName";
                        else
                        {
                            if (!FilterIsID)
                            {
                                SetCommand(Result2[1], "select ID,KundenID,DeviceName,EAN from Kunden_Device where DeviceName like ? and geloescht=0 ORDER BY DeviceName", "%" + FilterString + "%");
                            }
                            else
                            {
                                // Example: filter "42" produces DeviceName like %42% or ID=42, so
                                // devices whose name contains 42 and the device with ID 42 both
                                // appear.
                                SetCommand(Result2[1], "select ID,KundenID,DeviceName,EAN from Kunden_Device where ((DeviceName like ?) or (ID=" + FilterString + ")) and geloescht=0 ORDER BY DeviceName", "%" + FilterString + "%");
                            }
                        }
                    }
                    else
                    {
                        // Active_Kunde[0] goes into the SQL unquoted; this branch is only reached
                        // when crypt.isItaDouble accepted it, because actAllKunden is false.
                        if (FilterString == "") AccessCommandsA[Result2[1]].CommandText = "select ID,KundenID,DeviceName,EAN from Kunden_Device where KundenID=" + Active_Kunde[0] + " and geloescht=0 ORDER BY DeviceName";
                        else
                        {
                            if (!FilterIsID)
                            {
                                SetCommand(Result2[1], "select ID,KundenID,DeviceName,EAN from Kunden_Device where ((KundenID=" + Active_Kunde[0] + ") and (DeviceName like ?)and geloescht=0) ORDER BY DeviceName", "%" + FilterString + "%");
                            }
                            else
                            {
                                SetCommand(Result2[1], "select ID,KundenID,DeviceName,EAN from Kunden_Device where ((KundenID=" + Active_Kunde[0] + ") and (DeviceName like ? or ID=" + FilterString + ")and geloescht=0) ORDER BY DeviceName", "%" + FilterString + "%");
                            }
                        }
                    }

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            string IDConverted = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key3 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Key8 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = IDConverted;

                            if (actAllKunden)
                            {
                                string KundeDat = "";
                                // The KundenID read from the device row passes SqlValue before
                                // being spliced in; a non-numeric value throws and ends the whole
                                // listing in the catch, keeping the rows collected so far.
                                AccessCommandsA[Result3[1]].CommandText = "select Firma,surname from Kunden where ID=" + SqlValue(Key1);
                                AccessReadersA[Result3[1]] = AccessCommandsA[Result3[1]].ExecuteReader();
                                if (AccessReadersA[Result3[1]].HasRows)
                                {
                                    while (AccessReadersA[Result3[1]].Read())
                                    {
                                        string Key4 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(0));
                                        string Key5 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(1));
                                        // The text is Firma followed by surname in parentheses,
                                        // e.g. Firma "A" and surname "B" give "A (B)"; if several
                                        // rows share the ID, the last one read wins.
                                        KundeDat = Key4 + " (" + Key5 + ")";
                                    }
                                }

                                // The inner reader is closed before the next outer row so the next
                                // lookup can execute a new reader on the same command.
                                AccessReadersA[Result3[1]].Close();
                                Row["Kunde"] = Key8 + KundeDat;
                            }

                            Row["KdID"] = Key8 + Key1;
                            Row["DeviceName"] = Key8 + Key2;
                            Row["EAN"] = Key8 + Key3;

                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";
                    Result[2] = Völlig_unnötiger_Zähler.ToString();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                // Both slots go back here after success and failure alike.
                CloseDatabaseSQLA(Result2[1]);
                CloseDatabaseSQLA(Result3[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
                // Only slots whose claim succeeded are released; a failed claim has already freed
                // its slot inside OpenDatabaseSQLA.
                if (Result2[0] == 1) CloseDatabaseSQLA(Result2[1]);
                if (Result3[0] == 1) CloseDatabaseSQLA(Result3[1]);
            }

            return DTResult;
        }

        /// <summary>
        /// Lists the mileage-log rows for the month of Datum, ordered by Tag. Unless WithoutLogin
        /// is set, only rows whose UserID equals Active_User[6] are included, which is the slot
        /// where get_User stores the user ID. Jahr and Monat are compared as text, so they must be
        /// stored as a four-digit year and a two-digit month, the formats Add_kmEntry and
        /// Add_newActivityWorkOrder write.
        /// </summary>
        public DataTable get_kmNachweis(DateTime Datum, string[] Active_User, bool WithoutLogin)
        {

            DataTable DTResult = new DataTable();

            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("Tag");
            DTResult.Columns.Add("Kunde");
            DTResult.Columns.Add("km");

            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    
                    // SqlValue rejects a non-numeric user ID with FormatException, which ends in
                    // the catch and returns an empty table.
                    if (!WithoutLogin) AccessCommandsA[Result2[1]].CommandText = "select ID,Kunde,km,Jahr,Monat,Tag from kmNachweis where ((Jahr='" + Datum.ToString("yyyy") + "') and (Monat='" + Datum.ToString("MM") + "') and (UserID=" + SqlValue(Active_User[6]) + ")) ORDER by Tag";
                    else AccessCommandsA[Result2[1]].CommandText = "select ID,Kunde,km,Jahr,Monat,Tag from kmNachweis where ((Jahr='" + Datum.ToString("yyyy") + "') and (Monat='" + Datum.ToString("MM") + "')) ORDER by Tag";
                    
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            string IDConverted = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key3 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Key4 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            string Key5 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            string Key8 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = IDConverted;
                            // The three stored text fields are joined in dd.MM.yyyy order (Tag,
                            // Monat, Jahr) to form a single display date.
                            Row["Tag"] = Key8 + Key5 + "." + Key4 + "." + Key3;
                            Row["Kunde"] = Key8 + Key1;
                            Row["km"] = Key8 + Key2;

                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return DTResult;
        }

        /// <summary>
        /// Runs the same monthly, per-user query as get_kmNachweis but returns a 9999-slot array in
        /// blocks of 1000: row i has its ID at i, Kunde at i+1000, km at i+2000, "Tag.Monat" at
        /// i+3000 and Anfahrt at i+4000. Slots after the last row stay null, which marks the end
        /// for callers. Example: the third row (i = 2) keeps its km at index 2002.
        /// </summary>
        public string[] get_kmNachweis_Array(DateTime Datum, string[] Active_User)
        {
            string[] Result = new string[9999];
            int[] Result2 = OpenDatabaseSQLA();
            int i = 0;

            if (Result2[0] == 1)
            {
                try
                {

                    AccessCommandsA[Result2[1]].CommandText = "select ID,Kunde,km,Jahr,Monat,Tag,Anfahrt from kmNachweis where ((Jahr='" + Datum.ToString("yyyy") + "') and (Monat='" + Datum.ToString("MM") + "') and (UserID=" + SqlValue(Active_User[6]) + ")) ORDER by Tag";

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            Result[i] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            Result[i + 1000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            Result[i + 2000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Monat = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            string Jahr = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Tag = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            Result[i + 3000] = Tag + "." + Monat;
                            Result[i + 4000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                            // A non-numeric Anfahrt or km, including a NULL read as "", is
                            // replaced by "0", so callers can sum these blocks without checking
                            // each entry.
                            if (!crypt.isItaDouble(Result[i + 4000])) Result[i + 4000] = "0";
                            if (!crypt.isItaDouble(Result[i + 2000])) Result[i + 2000] = "0";

                            i++;
                        }
                    }

                    AccessReadersA[Result2[1]].Close();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Lists every module in ZusatzModule, appending its licence state to the Beschreibung
        /// cell. A module counts as a full version when crypt.DecryptMasterKeyMessage applied to
        /// its FreischaltSchluessel returns exactly "&lt;ModulName&gt; &lt;CPUID&gt;"; otherwise it
        /// is a demo, shown with its DemoEnde as dd.MM.yyyy, or with "Demo n.initiiert" when
        /// DemoEnde is not a date. No expiry test happens here; get_SelModule performs that.
        /// </summary>
        public DataTable get_VerfModule(string CPUID)
        {

            DataTable DTResult = new DataTable();

            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("ModulName");
            DTResult.Columns.Add("Handwerk");
            DTResult.Columns.Add("Beschreibung");

            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    

                    AccessCommandsA[Result2[1]].CommandText = "select ID,ModulName,Handwerk,DemoVersion,DemoEnde,FreischaltSchluessel,DownloadPfad,Beschreibung from ZusatzModule";

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key3 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key4 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Key5 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            string Key6 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            string Key7 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                            string Key8 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(7));

                            // Example: ModulName "X" and CPUID "ABC" require the decrypted key to
                            // equal "X ABC", so a key that matches for one CPUID does not match
                            // for any other.
                            string PasswordCompareString = Key2 + " " + CPUID;
                            string Version = "Demo-Version";
                            string LifeTo = "unlimitiert";
                            if (crypt.DecryptMasterKeyMessage(Key6, "") == PasswordCompareString)
                            {
                                Version = "Vollversion";
                                LifeTo = "unlimitiert";
                            }
                            else
                            {
                                Version = "Demo-Version";
                                // DemoEnde is stored as text, which set_DemoPeriode writes as
                                // "dd.MM.yyyy HH:mm"; Convert.ToDateTime parses it with the
                                // current culture, and only the date part is shown.
                                if (crypt.isItaDatetime(Key5)) LifeTo = Convert.ToDateTime(Key5).ToString("dd.MM.yyyy");
                                else LifeTo = "Demo n.initiiert";
                            }

                            string Key10 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = Key1;
                            Row["ModulName"] = Key10 + Key2;
                            Row["Handwerk"] = Key10 + Key3;
                            // The description ends with a blank line and two lines, e.g.
                            // "Version:Vollversion" and "Lauffähig bis :unlimitiert".
                            Row["Beschreibung"] = Key10 + Key8 + "\n\nVersion:" + Version + "\nLauffähig bis :" + LifeTo;

                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return DTResult;
        }

        /// <summary>
        /// Applies the same licence evaluation as get_VerfModule but only to modules that are in
        /// demo or carry a non-empty key, ordered by ModulName, and returns only ID, ModulName and
        /// Handwerk.
        /// </summary>
        public DataTable get_VerfSelModule(string CPUID)
        {

            DataTable DTResult = new DataTable();

            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("ModulName");
            DTResult.Columns.Add("Handwerk");

            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {


                    // The filter keeps modules whose demo was started through set_DemoPeriode or
                    // that received a code through set_ActivateModul, since both set
                    // DemoVersion=1.
                    AccessCommandsA[Result2[1]].CommandText = "select ID,ModulName,Handwerk,DemoVersion,DemoEnde,FreischaltSchluessel,DownloadPfad,Beschreibung from ZusatzModule where (DemoVersion=1 or FreischaltSchluessel<>'') order by ModulName";

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key3 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key4 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Key5 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            string Key6 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            string Key7 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                            string Key8 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(7));

                            string PasswordCompareString = Key2 + " " + CPUID;
                            string Version = "Demo-Version";
                            string LifeTo = "unlimitiert";
                            if (crypt.DecryptMasterKeyMessage(Key6, "") == PasswordCompareString)
                            {
                                Version = "Vollversion";
                                LifeTo = "unlimitiert";
                            }
                            else
                            {
                                Version = "Demo-Version";
                                if (crypt.isItaDatetime(Key5)) LifeTo = Convert.ToDateTime(Key5).ToString("dd.MM.yyyy");
                                else LifeTo = "Demo n.initiiert";
                            }

                            string Key10 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = Key1;
                            Row["ModulName"] = Key10 + Key2;
                            Row["Handwerk"] = Key10 + Key3;

                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return DTResult;
        }

        /// <summary>
        /// Synchronises ZusatzModule with a module list given in blocks of 1000: ID at i, ModulName
        /// at i+1000, Handwerk at i+2000, DownloadPfad at i+3000, Beschreibung at i+4000, StartPfad
        /// at i+5000, Version at i+6000 and Cost at i+7000. Entries are processed from index 0
        /// until the first ID that crypt.isItaDouble rejects, at most 1000. Returns true only if
        /// every statement ran; an exception stops the loop with earlier entries already written,
        /// returns false and is not logged.
        /// </summary>
        public bool set_ModulUpdates(string[] Übergabe)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int i = 0;
                    while (i < 1000)
                    {
                        int ExcistInDB = -1;

                        if (crypt.isItaDouble(Übergabe[i]))
                        {

                            // The ID goes into the SQL unquoted, which is why the loop continues
                            // only while crypt.isItaDouble accepts it; SetCommand without values
                            // also clears the parameters of the previous update.
                            SetCommand(Result2[1], "select ID from ZusatzModule where ID=" + Übergabe[i]);
                            AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                            if (AccessReadersA[Result2[1]].HasRows)
                            {
                                while (AccessReadersA[Result2[1]].Read())
                                {
                                    // Only the first row matters. ExcistInDB stays -1 for a new
                                    // module, while an existing module with ID 0 yields 0, which
                                    // still counts as existing.
                                    ExcistInDB = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                                    break;
                                }
                            }
                            AccessReadersA[Result2[1]].Close();

                            if (ExcistInDB < 0)
                            {
                                // A new module is inserted with its bare ID and then filled by one
                                // update that resets the demo and key fields to 0 and '', so it
                                // starts unlicensed.
                                SetCommand(Result2[1], "insert into ZusatzModule (ID)  values (" + Übergabe[i] + ")");
                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                AccessReadersA[Result2[1]].Close();

                                // The seven bound values follow the seven ? markers: ModulName,
                                // Handwerk, DownloadPfad, Beschreibung, StartPfad, Version, Cost.
                                SetCommand(Result2[1], "Update ZusatzModule set  ModulName=?,  Handwerk=?,  DemoVersion=0,  DemoEnde='',  FreischaltSchluessel='',  DownloadPfad=?,  Beschreibung=?,  StartPfad=?,  Version=?,  Cost=?  where ID=" + Übergabe[i], Übergabe[i + 1000], Übergabe[i + 2000], Übergabe[i + 3000], Übergabe[i + 4000], Übergabe[i + 5000], Übergabe[i + 6000], Übergabe[i + 7000]);
                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                AccessReadersA[Result2[1]].Close();
                            }
                            else
                            {
                                // An existing module keeps ModulName, StartPfad, DemoVersion,
                                // DemoEnde and FreischaltSchluessel; only Handwerk, DownloadPfad,
                                // Beschreibung, Version and Cost are refreshed, so an installed
                                // licence or running demo survives an update of the list.
                                SetCommand(Result2[1],
                                "Update ZusatzModule set  Handwerk=?,  DownloadPfad=?,  Beschreibung=?,  Version=?,  Cost=?  where ID=" +
                                Übergabe[i],
                                Übergabe[i + 2000],
                                Übergabe[i + 3000],
                                Übergabe[i + 4000],
                                Übergabe[i + 6000],
                                Übergabe[i + 7000]);

                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                AccessReadersA[Result2[1]].Close();

                            }
                        }
                        else
                        {
                            break;
                        }
                        i++;
                    }

                    Result = true;
                }
                catch (Exception)
                {

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Reads one module by ID into a 15-slot array: [0] ID, [1] ModulName, [2] Handwerk, [3]
        /// Beschreibung, [4] "Vollversion" or "Demo-Version", [5] expiry text, [6] DownloadPfad,
        /// [7] StartPfad, [8] "true" or "false" for whether it may run, [9] the Version column and
        /// [10] Cost, while [11] to [14] stay null. An unknown ID, a non-numeric ModulID or a
        /// failed connection leave every slot null.
        /// </summary>
        public string[] get_SelModule(string ModulID, string CPUID)
        {
            string[] Result = new string[15];
            string[] Result2 = new string[4];
            Result2[0] = "";
            Result2[1] = "ReadData Error";
            Result2[2] = "";
            Result2[3] = "";

            int[] Result3 = OpenDatabaseSQLA();
            if (Result3[0] == 1)
            {
                Result2[0] = "DB Connection is successfully";
                try
                {
                    

                    AccessCommandsA[Result3[1]].CommandText = "select ID,ModulName,Handwerk,DemoVersion,DemoEnde,FreischaltSchluessel,DownloadPfad,Beschreibung,StartPfad,Version,Cost from ZusatzModule where ID=" + SqlValue(ModulID);

                    AccessReadersA[Result3[1]] = AccessCommandsA[Result3[1]].ExecuteReader();
                    if (AccessReadersA[Result3[1]].HasRows)
                    {
                        while (AccessReadersA[Result3[1]].Read())
                        {

                            string Key1 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(0));
                            string Key2 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(1));
                            string Key3 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(2));
                            string Key4 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(3));
                            string Key5 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(4));
                            string Key6 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(5));
                            string Key7 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(6));
                            string Key8 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(7));
                            string Key9 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(8));
                            string Key10 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(9));
                            string Key11 = Convert.ToString(AccessReadersA[Result3[1]].GetValue(10));

                            string PasswordCompareString = Key2 + " " + CPUID;
                            string Version = "Demo-Version";
                            string LifeTo = "unlimitiert";
                            bool Running = false;

                            if (crypt.DecryptMasterKeyMessage(Key6, "") == PasswordCompareString)
                            {
                                Version = "Vollversion";
                                LifeTo = "unlimitiert";
                                Running = true;
                            }
                            else
                            {
                                Version = "Demo-Version";
                                if (crypt.isItaDatetime(Key5))
                                {
                                    LifeTo = Convert.ToDateTime(Key5).ToString("dd.MM.yyyy");
                                    // A demo may run up to and including DemoEnde: Running is true
                                    // while the current time is not later than it, so a demo
                                    // ending at 14:00 still runs at 14:00 but not at 14:01. A
                                    // DemoEnde that is not a date never runs.
                                    if (DateTime.Now <= Convert.ToDateTime(Key5)) Running = true;
                                }
                                else LifeTo = "Demo n.initiiert";

                            }

                            string Key12 = "";

                            Result[0] = Key1;
                            Result[1] = Key2;
                            Result[2] = Key3;
                            Result[3] = Key8;
                            // Slot 4 holds the licence label computed above, whereas slot 9 holds
                            // the module's own Version column.
                            Result[4] = Version;
                            Result[5] = LifeTo;
                            Result[6] = Key7;
                            Result[7] = Key9;
                            // Stored lowercase so callers can compare the text with "true".
                            Result[8] = Running.ToString().ToLower();
                            Result[9] = Key10;
                            Result[10] = Key11;


                        }

                    }
                    else Result2[2] = "NoResults";

                    Result2[1] = "ReadData Successfully";

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result2[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result3[1]);
            }
            else
            {
                Result2[0] = "Lost MDB Connection";
            }

            return Result;
        }

        /// <summary>
        /// Starts a demo by setting DemoVersion=1 and storing RealDateTime in DemoEnde as text
        /// "dd.MM.yyyy HH:mm", which get_SelModule later parses and compares with the current time.
        /// Returns false without logging when ModulID is not a number or the update throws; an ID
        /// that matches no row still returns true.
        /// </summary>
        public bool set_DemoPeriode(string ModulID, DateTime RealDateTime)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {

                    AccessCommandsA[Result2[1]].CommandText = "Update ZusatzModule set DemoVersion=1, DemoEnde='" + RealDateTime.ToString("dd.MM.yyyy HH:mm") + "' where ID=" + SqlValue(ModulID);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    Result = true;

                }
                catch (Exception)
                {

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }


        /// <summary>
        /// Stores Code as FreischaltSchluessel, bound as a parameter so the text is kept literally,
        /// and sets DemoVersion=1 so the module appears in get_VerfSelModule. Whether it then
        /// counts as a full version is decided only by the licence comparison against ModulName and
        /// CPUID when modules are read.
        /// </summary>
        public bool set_ActivateModul(string ModulID, string Code)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {

                    SetCommand(Result2[1], "Update ZusatzModule set DemoVersion=1, FreischaltSchluessel=? where ID=" + SqlValue(ModulID), Code);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    Result = true;

                }
                catch (Exception)
                {

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Inserts or updates a customer. Uebergabe holds Firma, surname, street, plzort, Telefon,
        /// EMail and Fax at 0 to 6, the ID at 7, and Kosten_Anfahrt, Kosten_Stundensatz and km at 8
        /// to 10. A numeric ID at 7 updates that row; anything else creates a new customer whose ID
        /// comes from the TPK counter 'Kunden'.
        /// </summary>
        public bool add_AddKunde(string[] Uebergabe)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int ZähltVariable = 0;

                    // The branch depends on whether crypt.isItaDouble accepts Uebergabe[7], so a
                    // new customer has to arrive with an empty or non-numeric ID.
                    if (!crypt.isItaDouble(Uebergabe[7]))
                    {

                        AccessCommandsA[Result2[1]].CommandText = "select Wert from TPK where Beschreibung='Kunden'";
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            while (AccessReadersA[Result2[1]].Read())
                            {
                                ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                                break;
                            }
                        }
                        AccessReadersA[Result2[1]].Close();

                        // The counter holds the next free ID: it is read, written back plus one,
                        // and the old value becomes the new ID. Example: Wert 41 is set to 42 and
                        // the customer gets ID 41. Without a 'Kunden' row the counter stays 0, the
                        // update changes nothing and the customer gets ID 0.
                        ZähltVariable++;

                        AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='Kunden'";
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        ZähltVariable--;
                        AccessReadersA[Result2[1]].Close();

                        // Commas in the three cost fields become dots, so comma decimal input such
                        // as "12,50" is stored as "12.50"; a null in slots 8 to 10 throws here and
                        // ends in the logged catch. Bound values follow the column list order.
                        SetCommand(Result2[1], "insert into Kunden (ID,Firma,surname,street,plzort,Telefon,EMail,Fax,Kosten_Anfahrt,Kosten_Stundensatz,km)  values (" + ZähltVariable + ",?,?,?,?,?,?,?,?,?,?)", Uebergabe[0], Uebergabe[1], Uebergabe[2], Uebergabe[3], Uebergabe[4], Uebergabe[5], Uebergabe[6], Uebergabe[8].Replace(',', '.'), Uebergabe[9].Replace(',', '.'), Uebergabe[10].Replace(',', '.'));
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        AccessReadersA[Result2[1]].Close();

                    }
                    else
                    {
                        // In this update Fax is bound last, after km, to match the position of its
                        // ? marker rather than its array slot.
                        SetCommand(Result2[1], "Update Kunden set  Firma=?,  surname=?,  street=?, plzort=?, Telefon=?, EMail=?, Kosten_Anfahrt=?, Kosten_Stundensatz=?, km=?, Fax=? where ID=" + Uebergabe[7], Uebergabe[0], Uebergabe[1], Uebergabe[2], Uebergabe[3], Uebergabe[4], Uebergabe[5], Uebergabe[8].Replace(',', '.'), Uebergabe[9].Replace(',', '.'), Uebergabe[10].Replace(',', '.'), Uebergabe[6]);
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        AccessReadersA[Result2[1]].Close();
                    }

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Fills Active_Kunde[1] to [10] in place with Firma, surname, street, plzort, Telefon,
        /// EMail, Fax, Kosten_Anfahrt, Kosten_Stundensatz and km of the customer whose ID is in
        /// Active_Kunde[0], and returns that same array, which needs at least 11 slots. When the ID
        /// is unknown or non-numeric, or the read fails, the earlier entries remain as they were.
        /// Add_newActivityWorkOrder reads slots 1, 2 and 10 of this layout.
        /// </summary>
        public string[] get_KundenDetails(string[] Active_Kunde)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int Zähler_Cachearray = 0;
                    AccessCommandsA[Result2[1]].CommandText = "select Firma,surname,street,plzort,Telefon,EMail,Fax,Kosten_Anfahrt,Kosten_Stundensatz,km from Kunden where ID=" + SqlValue(Active_Kunde[0]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            Active_Kunde[1] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            Active_Kunde[2] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            Active_Kunde[3] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            Active_Kunde[4] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            Active_Kunde[5] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            Active_Kunde[6] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            Active_Kunde[7] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                            Active_Kunde[8] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(7));
                            Active_Kunde[9] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(8)); 
                            Active_Kunde[10] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(9));
                            break;
                        }
                    }
                    AccessReadersA[Result2[1]].Close();


                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Active_Kunde;
        }

        /// <summary>
        /// Removes only the Kunden row; devices, orders, activities, images and mileage rows that
        /// carry the customer ID are not touched here.
        /// </summary>
        public bool Del_Kunde(string[] Active_Kunde)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    AccessCommandsA[Result2[1]].CommandText = "delete from Kunden where ID=" + SqlValue(Active_Kunde[0]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }





        /// <summary>
        /// Works in two modes. With an empty username and the password text "withoutLoginName" it
        /// reads a User row without any comparison and sets [0] to "true" unless the read throws;
        /// otherwise it looks the username up, decrypts the stored password via
        /// crypt.DecryptMessage and succeeds only on an exact match. Layout: [0] "true", "false" or
        /// "Lost MDB Connection", [1] status text, [3] password, [4] Vorname, [5] Nachname, [6] ID,
        /// [7] EMail, [8] KFZKennzeichen (first mode only). Slot 6 is what other methods read as
        /// Active_User[6].
        /// </summary>
        public string[] get_User(string Benutzername, string Password)
        {
            string[] Result = new string[10];
            Result[0] = "false";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[1] = "DB Connection is successfully";
                try
                {

                    

                    if (Benutzername == "" && Password == "withoutLoginName")
                    {
                        AccessCommandsA[Result2[1]].CommandText = "select password,Vorname,Nachname,ID,EMail,KFZKennzeichen from User";
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            Result[3] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            Result[4] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            Result[5] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            Result[6] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            Result[7] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            Result[8] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            
                            // Only a non-empty stored password is passed to crypt.DecryptMessage;
                            // an empty one stays empty.
                            if (Result[3] != "") Result[3] = crypt.DecryptMessage(Result[3]);
                        }
                        AccessReadersA[Result2[1]].Close();
                        Result[0] = "true";
                    }
                    else
                    {
                        // The username is bound as a parameter, so it is matched literally.
                        SetCommand(Result2[1], "select password,Vorname,Nachname,ID,EMail from User where username=?", Benutzername);
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            Result[3] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            Result[4] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            Result[5] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            Result[6] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            Result[7] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            
                            if (Result[3] != "") Result[3] = crypt.DecryptMessage(Result[3]);
                        }
                        // All three must hold: a non-empty username, an ID that was read
                        // (Result[6] not null), and an exact, case-sensitive match between the
                        // given and the decrypted password.
                        if (Benutzername != "" && Result[6] != null && Password == Result[3])
                        {
                            Result[0] = "true";
                        }
                        else
                        {
                            // On failure the array is replaced by a fresh one, so none of the
                            // fields read, the decrypted password included, reach the caller; only
                            // [0] = "false" is set.
                            Result = new string[10];
                            Result[0] = "false";
                        }
                        AccessReadersA[Result2[1]].Close();
                    }
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return Result;
        }

        /// <summary>
        /// Lists all users for a grid. The pwd column carries the password column exactly as
        /// stored, without the crypt.DecryptMessage step that get_User applies, and Login carries
        /// the username.
        /// </summary>
        public DataTable get_UserDT()
        {

            DataTable DTResult = new DataTable();

            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("Vorname");
            DTResult.Columns.Add("Nachname");
            DTResult.Columns.Add("Mail");
            DTResult.Columns.Add("pwd");
            DTResult.Columns.Add("KFZ");
            DTResult.Columns.Add("Login");

            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    

                    AccessCommandsA[Result2[1]].CommandText = "select ID,Vorname,Nachname,password,EMail,KFZKennzeichen, username from User";

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key3 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key4 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Key5 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            string Key6 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            string Key7 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                            
                            string Key8 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = Key1;
                            Row["Vorname"] = Key8 + Key2;
                            Row["Nachname"] = Key8 + Key3;
                            Row["Mail"] = Key8 + Key5;
                            Row["pwd"] = Key8 + Key4;
                            Row["KFZ"] = Key8 + Key6;
                            Row["Login"] = Key8 + Key7;


                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return DTResult;
        }

        /// <summary>
        /// Returns true when at least one User row has this username; a failed connection or query
        /// also yields false, the same result as a free name.
        /// </summary>
        public bool get_UserExcist(string Benutzername)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                try
                {
                    SetCommand(Result2[1], "select password,Vorname,Nachname,ID,EMail from User where username=?", Benutzername);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        Result = true;
                    }
                    AccessReadersA[Result2[1]].Close();
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Inserts or updates a user keyed by the username at Uebergabe[6]; slots 1 to 5 hold
        /// Vorname, Nachname, EMail, password and KFZKennzeichen. An unknown username first gets a
        /// row with an ID from the TPK counter 'User', then both cases share one update. The
        /// password is written as passed, and get_User later feeds the stored value through
        /// crypt.DecryptMessage.
        /// </summary>
        public bool Add_User(string[] Uebergabe)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int ZähltVariable = -1;

                    SetCommand(Result2[1], "select ID from User where username=?", Uebergabe[6]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                            break;
                        }
                    }
                    AccessReadersA[Result2[1]].Close();

                    // A negative value means the username was not found; any existing user's ID, 0
                    // included, skips the allocation.
                    if (ZähltVariable < 0)
                    {

                        SetCommand(Result2[1], "select Wert from TPK where Beschreibung='User'");
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            while (AccessReadersA[Result2[1]].Read())
                            {
                                ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                                break;
                            }
                        }
                        AccessReadersA[Result2[1]].Close();

                        // Example: Wert 7 is written back as 8 and the new user gets ID 7. If the
                        // 'User' row is missing, the value is still -1 from the lookup, becomes 0
                        // for an update that changes nothing, and the user gets ID -1.
                        ZähltVariable++;

                        SetCommand(Result2[1], "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='User'");
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        ZähltVariable--;
                        AccessReadersA[Result2[1]].Close();

                        SetCommand(Result2[1], "insert into User (ID,username)  values (" + ZähltVariable + ",?)", Uebergabe[6]);
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        AccessReadersA[Result2[1]].Close();
                    }

                    // The same statement serves new and existing users; the ID is an int from the
                    // lookup or the allocation, so it needs no SqlValue check.
                    SetCommand(Result2[1], "Update User set  password=?,  Vorname=?,  Nachname=?, EMail=?, KFZKennzeichen=?  where ID=" + ZähltVariable.ToString(), Uebergabe[4], Uebergabe[1], Uebergabe[2], Uebergabe[3], Uebergabe[5]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();


                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Deletes a user by ID; SqlValue rejects a non-numeric ID, which the catch logs and
        /// reports as false.
        /// </summary>
        public bool Del_User(string ID)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    AccessCommandsA[Result2[1]].CommandText = "delete from User where ID=" + SqlValue(ID);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    Result = true;


                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }


        /// <summary>
        /// Inserts or updates a device of the current customer. Uebergabe[0] is the device ID
        /// (non-numeric means new), [1] DeviceName, [2] EAN; KundenID always comes from
        /// Active_Kunde[0], so an update also assigns the device to the current customer.
        /// </summary>
        public bool add_AddKundeDevice(string[] Uebergabe, string[] Active_Kunde)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int ZähltVariable = 0;

                    if (!crypt.isItaDouble(Uebergabe[0]))
                    {

                        AccessCommandsA[Result2[1]].CommandText = "select Wert from TPK where Beschreibung='Kunden_Device'";
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            while (AccessReadersA[Result2[1]].Read())
                            {
                                ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                                break;
                            }
                        }
                        AccessReadersA[Result2[1]].Close();

                        // Same counter scheme with 'Kunden_Device': the stored value is raised by
                        // one and the old value becomes the device ID.
                        ZähltVariable++;

                        AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='Kunden_Device'";
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        ZähltVariable--;
                        AccessReadersA[Result2[1]].Close();

                        // geloescht is not set here, so the column's default decides whether
                        // get_KundenDevices, which lists only geloescht=0, shows the new device.
                        SetCommand(Result2[1], "insert into Kunden_Device (ID,KundenID,DeviceName,EAN)  values (" + ZähltVariable + ",?,?,?)", Active_Kunde[0], Uebergabe[1], Uebergabe[2]);
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        AccessReadersA[Result2[1]].Close();

                    }
                    else
                    {
                        SetCommand(Result2[1], "Update Kunden_Device set  KundenID=?,  DeviceName=?,  EAN=?  where ID=" + Uebergabe[0], Active_Kunde[0], Uebergabe[1], Uebergabe[2]);
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        AccessReadersA[Result2[1]].Close();
                    }

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Marks the device deleted with geloescht=1 instead of removing it, so it drops out of
        /// get_KundenDevices while its row, and activities that refer to its ID, stay in the
        /// database.
        /// </summary>
        public bool Del_KundeDevice(string[] Active_Device)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    AccessCommandsA[Result2[1]].CommandText = "Update Kunden_Device set geloescht=1 where ID=" + SqlValue(Active_Device[0]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Returns full paths of existing image files for a customer, a device or an order, chosen
        /// by Bereich: "getAll" filters by customer, "getDevice" by customer and device, "getOrder"
        /// by customer and order. Paths are packed from index 0 into a 999-slot array with nulls
        /// after the last; rows in Kunde_Images whose file is not on disk are skipped, so indexes
        /// do not match table rows.
        /// </summary>
        public string[] get_PhotoFiles(string[] Active_Kunde, string[] Active_Device, string[] Active_Order, string Bereich)
        {
            int i = 0;
            string[] Result = new string[999];


            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                try
                {
                    // Clearing the text first lets the test below tell whether any branch matched;
                    // an unknown Bereich or a non-numeric ID runs no query and returns an all-null
                    // array.
                    AccessCommandsA[Result2[1]].CommandText = "";



                    // IDs go into the SQL unquoted only after crypt.isItaDouble accepted them; at
                    // most one of the three conditions can hold, since Bereich equals one value.
                    if (Bereich == "getAll" && crypt.isItaDouble(Active_Kunde[0])) AccessCommandsA[Result2[1]].CommandText = "select filename from Kunde_Images where KundeID=" + Active_Kunde[0];
                    if (Bereich == "getDevice" && crypt.isItaDouble(Active_Device[0]) && crypt.isItaDouble(Active_Kunde[0])) AccessCommandsA[Result2[1]].CommandText = "select filename from Kunde_Images where KundeID=" + Active_Kunde[0] + " and DeviceID=" + Active_Device[0];
                    if (Bereich == "getOrder" && crypt.isItaDouble(Active_Order[0]) && crypt.isItaDouble(Active_Kunde[0])) AccessCommandsA[Result2[1]].CommandText = "select filename from Kunde_Images where KundeID=" + Active_Kunde[0] + " and OrderID=" + Active_Order[0];

                    if (AccessCommandsA[Result2[1]].CommandText != "")
                    {
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            while (AccessReadersA[Result2[1]].Read())
                            {
                                // Example: customer 3 and file name a.jpg give
                                // <WorkingDir2>\Database\Kunden\3\a.jpg.
                                string FileToEvaluate = WorkingDir2 + "\\Database\\Kunden\\" + Active_Kunde[0] + "\\" + Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                                if (File.Exists(FileToEvaluate))
                                {
                                    Result[i] = FileToEvaluate;
                                    i++;
                                }

                            }
                        }
                        AccessReadersA[Result2[1]].Close();
                    }
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Performs the same lookup and packing as get_PhotoFiles, limited to images whose
        /// Export2Mail flag is 1; Set_newImage sets that flag for new images and
        /// Update_SendImageMail toggles it.
        /// </summary>
        public string[] get_PhotoFilesSendMail(string[] Active_Kunde, string[] Active_Device, string[] Active_Order, string Bereich)
        {
            int i = 0;
            string[] Result = new string[999];


            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                try
                {
                    AccessCommandsA[Result2[1]].CommandText = "";

                    if (Bereich == "getAll" && crypt.isItaDouble(Active_Kunde[0])) AccessCommandsA[Result2[1]].CommandText = "select filename from Kunde_Images where ((KundeID=" + Active_Kunde[0] + ") and (Export2Mail=1))";
                    if (Bereich == "getDevice" && crypt.isItaDouble(Active_Device[0]) && crypt.isItaDouble(Active_Kunde[0])) AccessCommandsA[Result2[1]].CommandText = "select filename from Kunde_Images where ((KundeID=" + Active_Kunde[0] + ") and (DeviceID=" + Active_Device[0] + ") and (Export2Mail=1))";
                    if (Bereich == "getOrder" && crypt.isItaDouble(Active_Order[0]) && crypt.isItaDouble(Active_Kunde[0])) AccessCommandsA[Result2[1]].CommandText = "select filename from Kunde_Images where ((KundeID=" + Active_Kunde[0] + ") and (OrderID=" + Active_Order[0] + ") and (Export2Mail=1))";

                    if (AccessCommandsA[Result2[1]].CommandText != "")
                    {
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            while (AccessReadersA[Result2[1]].Read())
                            {
                                string FileToEvaluate = WorkingDir2 + "\\Database\\Kunden\\" + Active_Kunde[0] + "\\" + Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                                if (File.Exists(FileToEvaluate))
                                {
                                    Result[i] = FileToEvaluate;
                                    i++;
                                }

                            }
                        }
                        AccessReadersA[Result2[1]].Close();
                    }
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Creates an open work order (Abgeschlossen=0) for Active_Kunde[0], with AA_Start stored
        /// as text "dd.MM.yyyy HH:mm" and CreateUserID taken from Active_User[6], using the TPK
        /// counter 'Kunden_Order' for its ID. Returns the new order ID at [0] and the customer ID
        /// at [1]; both stay null if any step fails.
        /// </summary>
        public string[] get_newOrderID(string[] Active_Kunde, DateTime AA_Start, string[] Active_User)
        {
            string[] Result = new string[10];

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int ZähltVariable = 0;

                    AccessCommandsA[Result2[1]].CommandText = "select Wert from TPK where Beschreibung='Kunden_Order'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                            break;
                        }
                    }
                    AccessReadersA[Result2[1]].Close();

                    ZähltVariable++;

                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='Kunden_Order'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    ZähltVariable--;
                    AccessReadersA[Result2[1]].Close();

                    // Customer and user IDs pass SqlValue, so a non-numeric value throws here and
                    // the logged catch leaves the result empty.
                    AccessCommandsA[Result2[1]].CommandText = "insert into Kunden_Order (ID,KundenID,AA_Start,Abgeschlossen,CreateUserID)  values (" + ZähltVariable + "," + SqlValue(Active_Kunde[0]) + ",'" + AA_Start.ToString("dd.MM.yyyy HH:mm") + "',0," + SqlValue(Active_User[6]) + ")";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    Result[0] = ZähltVariable.ToString();
                    Result[1] = Active_Kunde[0];
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Registers an image file name in Kunde_Images with Export2Mail=1 and links it to the
        /// customer and, when they are numeric, to the order and the device. The row is first
        /// inserted with only ID, Filename and Export2Mail, then linked by a second update
        /// assembled piece by piece. The returned array is always ten nulls, so success shows only
        /// in the database and the debug log.
        /// </summary>
        public string[] Set_newImage(string[] Active_Kunde, string[] Active_Device, string[] Active_Order, string Filename)
        {
            string[] Result = new string[10];

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int ZähltVariable = 0;

                    AccessCommandsA[Result2[1]].CommandText = "select Wert from TPK where Beschreibung='Kunde_Images'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                            break;
                        }
                    }
                    AccessReadersA[Result2[1]].Close();

                    ZähltVariable++;

                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='Kunde_Images'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    ZähltVariable--;
                    AccessReadersA[Result2[1]].Close();

                    SetCommand(Result2[1], "insert into Kunde_Images (ID,Filename,Export2Mail)  values (" + ZähltVariable + ",?,1)", Filename);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();



                    // SetCommand clears the filename parameter of the insert; the rest of the
                    // statement is appended as text. Example: order 5, no device, customer 3 and
                    // new ID 41 give "Update Kunde_Images set OrderID=5, KundeID=3 where ID=41".
                    SetCommand(Result2[1], "Update Kunde_Images set ");
                    if (crypt.isItaDouble(Active_Order[0])) AccessCommandsA[Result2[1]].CommandText += "OrderID=" + Active_Order[0] + ", ";
                    if (crypt.isItaDouble(Active_Device[0])) AccessCommandsA[Result2[1]].CommandText += "DeviceID=" + Active_Device[0] + ", ";
                    // KundeID always closes the SET list, so any trailing comma left by the
                    // optional parts is followed by a column.
                    AccessCommandsA[Result2[1]].CommandText += "KundeID=" + SqlValue(Active_Kunde[0]) + " where ID=" + ZähltVariable;
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Reports on one image path: [0] is true when the file exists and is not the placeholder
        /// noPhoto.gif, and [1] reflects the Export2Mail flag of the Kunde_Images row with the same
        /// file name; the remaining eight entries stay false.
        /// </summary>
        public bool[] SendImageMail(string Filename)
        {
            bool[] Result = new bool[10];
            Result[0] = false;

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    if (File.Exists(Filename))
                    {
                        FileInfo File1 = new FileInfo(Filename);
                        string ReduktFN = File1.Name;
                        if (ReduktFN != "noPhoto.gif") //DefaultBild nicht versenden
                        {
                            Result[0] = true;
                            // Only the file-name part is matched, so the folder in Filename does
                            // not matter, and images with the same name in different customer
                            // folders share this lookup.
                            SetCommand(Result2[1], "select Export2Mail from Kunde_Images where Filename=?", ReduktFN);
                            AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                            if (AccessReadersA[Result2[1]].HasRows)
                            {
                                string IstGesetzt = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0)).ToLower();
                                if (IstGesetzt == "true") Result[1] = true; else Result[1] = false;
                            }
                            AccessReadersA[Result2[1]].Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }
        /// <summary>
        /// Flips Export2Mail of the image row matching the file name and returns the state before
        /// the flip in [1], with [0] true when the file exists and is not noPhoto.gif. Example: a
        /// flag read as true is written as 0 and [1] comes back true. When no row matches, nothing
        /// is updated.
        /// </summary>
        public bool[] Update_SendImageMail(string Filename)
        {
            bool[] Result = new bool[10];
            Result[0] = false;

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    if (File.Exists(Filename))
                    {
                        FileInfo File1 = new FileInfo(Filename);
                        string ReduktFN = File1.Name;
                        if (ReduktFN != "noPhoto.gif")
                        {
                            Result[0] = true;
                            string IdZähler = "";
                            SetCommand(Result2[1], "select ID, Export2Mail from Kunde_Images where Filename=?", ReduktFN);
                            AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                            if (AccessReadersA[Result2[1]].HasRows)
                            {
                                IdZähler = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0)).ToLower();
                                string IstGesetzt = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1)).ToLower();
                                if (IstGesetzt == "true") Result[1] = true; else Result[1] = false;
                            }
                            AccessReadersA[Result2[1]].Close();

                            // The row ID is spliced into the SQL unquoted, so the update runs only
                            // when crypt.isItaDouble accepts it.
                            if (crypt.isItaDouble(IdZähler))
                            {
                                if (Result[1])
                                {
                                    SetCommand(Result2[1], "Update Kunde_Images set Export2Mail=0 where ID=" + IdZähler);
                                }
                                else
                                {
                                    SetCommand(Result2[1], "Update Kunde_Images set Export2Mail=1 where ID=" + IdZähler);
                                }
                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                AccessReadersA[Result2[1]].Close();
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Saves a work order in three steps on one slot: it upserts each cached activity into
        /// Kunden_Activity, updates the Kunden_Order row Active_Order[0] with Übergabe's fields,
        /// and, for a positive trip count, keeps one kmNachweis row per order. Returns [0] = "true"
        /// only when every step completes; an exception stops at that point with earlier statements
        /// already written.
        /// </summary>
        public string[] Add_newActivityWorkOrder(string[] Active_Kunde, string[] Active_Order, string[] WorkOrderActivityCache, string[] Active_User, string[] Übergabe)
        {
            string[] Result = new string[10];
            Result[0] = "false";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int ii = 0;

                    // The cache is laid out in blocks of 1000, with ActivityID at ii, DeviceID at
                    // ii+1000, DeviceName at ii+2000 and the activity text at ii+3000, the layout
                    // Get_WorkOrder_TempTätigkeit returns. Processing stops at the first null
                    // ActivityID.
                    while (ii < 1000)
                    {
                        if (WorkOrderActivityCache[ii] == null)
                        {
                            break;
                        }

                        string IdToChange = "";
                        // An activity row is identified by order plus ActivityID; both pass
                        // SqlValue, so a non-numeric entry throws and stops the save.
                        SetCommand(Result2[1], "select ID from Kunden_Activity where OrderID=" + SqlValue(Active_Order[0]) + " and ActivityID=" + SqlValue(WorkOrderActivityCache[ii]));
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        if (AccessReadersA[Result2[1]].HasRows)
                        {
                            while (AccessReadersA[Result2[1]].Read())
                            {
                                IdToChange = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                                break;
                            }
                        }
                        AccessReadersA[Result2[1]].Close();

                        // When no row matches, an ID is allocated from the TPK counter
                        // 'Kunden_Activity' and a row holding creation time, user and customer is
                        // inserted; the update below then fills in the rest for new and existing
                        // rows alike.
                        if (!crypt.isItaDouble(IdToChange))
                        {
                            int ZähltVariable = 0;

                            SetCommand(Result2[1], "select Wert from TPK where Beschreibung='Kunden_Activity'");
                            AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                            if (AccessReadersA[Result2[1]].HasRows)
                            {
                                while (AccessReadersA[Result2[1]].Read())
                                {
                                    ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                                    break;
                                }
                            }
                            AccessReadersA[Result2[1]].Close();

                            ZähltVariable++;

                            SetCommand(Result2[1], "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='Kunden_Activity'");
                            AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                            ZähltVariable--;
                            AccessReadersA[Result2[1]].Close();

                            IdToChange = ZähltVariable.ToString();
                            SetCommand(Result2[1], "insert into Kunden_Activity (ID,CreateDate,Mitarbeiter,KundenID)  values (" + ZähltVariable + ",'" + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + "'," + SqlValue(Active_User[6]) + "," + SqlValue(Active_Kunde[0]) + ")");
                            AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                            AccessReadersA[Result2[1]].Close();

                        }

                        // The update is assembled from optional pieces. Each ? marker is appended
                        // together with its AddParameter call, so the parameters follow the
                        // markers: DeviceName (only when a device ID is given), then Activity.
                        // Example: order 5, device 8, activity 2 and row 41 give "... set
                        // OrderID=5, DeviceID=8, DeviceName=?, ActivityID=2, Activity=? where
                        // ID=41".
                        SetCommand(Result2[1], "Update Kunden_Activity set ");

                        if (crypt.isItaDouble(Active_Order[0])) AccessCommandsA[Result2[1]].CommandText += "OrderID=" + Active_Order[0] + ", ";
                        if (crypt.isItaDouble(WorkOrderActivityCache[ii + 1000]))
                        {
                            AccessCommandsA[Result2[1]].CommandText += "DeviceID=" + WorkOrderActivityCache[ii + 1000] + ", DeviceName=?, ";
                            AddParameter(Result2[1], WorkOrderActivityCache[ii + 2000]);
                        }

                        AccessCommandsA[Result2[1]].CommandText += "ActivityID=" + SqlValue(WorkOrderActivityCache[ii]) + ", Activity=? where ID=" + IdToChange;
                        AddParameter(Result2[1], WorkOrderActivityCache[ii + 3000]);
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        AccessReadersA[Result2[1]].Close();



                        ii++;
                    }

                    // Übergabe layout: 0 Bemerkung, 1 Material, 2 int_Bemerkung, 3 SelUser, 4
                    // SelAnfahrt, 5 SelPause, 7 zzglh, 9 Abgeschlossen, 10 Mailcopy, 12 and 13
                    // start date and time, 14 and 15 end date and time, 16 Payedh, 17 GesNetto, 19
                    // ShowInPreview. From slot 7 onward the indexes match those
                    // Get_WorkOrder_Details returns.
                    SetCommand(Result2[1], "Update Kunden_Order set ");

                    // Start and end are written only when date and time together parse; otherwise
                    // the stored value is kept. The joined text is reformatted to "dd.MM.yyyy
                    // HH:mm" so every stored time shares one format.
                    if (crypt.isItaDatetime(Übergabe[12] + " " + Übergabe[13]))
                    {
                        DateTime zeit = Convert.ToDateTime(Übergabe[12] + " " + Übergabe[13]);
                        AccessCommandsA[Result2[1]].CommandText +=
                        "AA_Start='" +
                        zeit.ToString("dd.MM.yyyy HH:mm") +
                        "', ";
                    }
                    if (crypt.isItaDatetime(Übergabe[14] + " " + Übergabe[15]))
                    {
                        DateTime zeit = Convert.ToDateTime(Übergabe[14] + " " + Übergabe[15]);
                        AccessCommandsA[Result2[1]].CommandText += "AA_Ende='" + zeit.ToString("dd.MM.yyyy HH:mm") + "', ";
                    }
                    // The three free-text fields are bound as parameters in the order of their
                    // markers, while the numeric fields below are spliced in through SqlValue.
                    AccessCommandsA[Result2[1]].CommandText += "Bemerkung=?, ";
                    AddParameter(Result2[1], Übergabe[0]);
                    AccessCommandsA[Result2[1]].CommandText += "Material=?, ";
                    AddParameter(Result2[1], Übergabe[1]);
                    AccessCommandsA[Result2[1]].CommandText += "int_Bemerkung=?, ";
                    AddParameter(Result2[1], Übergabe[2]);
                    AccessCommandsA[Result2[1]].CommandText += "SelUser=" + SqlValue(Übergabe[3]) + ", ";
                    AccessCommandsA[Result2[1]].CommandText += "SelAnfahrt=" + SqlValue(Übergabe[4]) + ", ";
                    // Commas in SelPause and zzglh become dots before SqlValue, so "0,5" is stored
                    // as 0.5; SelUser and SelAnfahrt must already be plain numbers or SqlValue
                    // throws.
                    AccessCommandsA[Result2[1]].CommandText += "SelPause=" + SqlValue(Übergabe[5].Replace(',', '.')) + ", ";
                    AccessCommandsA[Result2[1]].CommandText += "zzglh=" + SqlValue(Übergabe[7].Replace(',', '.')) + ", ";

                    // Gross is net times 1.19, e.g. a net of 100 stores 119. A net of -1 or less,
                    // or a net that crypt.isItaDouble rejects, stores 0 for both values.
                    if (crypt.isItaDouble(Übergabe[17]))
                    {
                        double DoubleConverted = Convert.ToDouble(Übergabe[17].Replace(',', '.'), CultureInfo.InvariantCulture);
                        double DoubleConvertedBrutto = DoubleConverted * 1.19;
                        if (DoubleConverted > -1)
                        {
                            // double.ToString follows the current culture, so a comma decimal
                            // separator is replaced with a dot to keep the SQL text valid.
                            AccessCommandsA[Result2[1]].CommandText += "GesNetto=" + DoubleConverted.ToString().Replace(',', '.') + ", ";
                            AccessCommandsA[Result2[1]].CommandText += "Gesbrutto=" + DoubleConvertedBrutto.ToString().Replace(',', '.') + ", ";
                        }
                        else
                        {
                            AccessCommandsA[Result2[1]].CommandText += "GesNetto=0, ";
                            AccessCommandsA[Result2[1]].CommandText += "Gesbrutto=0, ";
                        }
                    }
                    else
                    {
                        AccessCommandsA[Result2[1]].CommandText += "GesNetto=0, ";
                        AccessCommandsA[Result2[1]].CommandText += "Gesbrutto=0, ";
                    }

                    // A Payedh of "-1" is stored as 0; any other value has to pass SqlValue. The
                    // three flags become 1 only for the exact lowercase text "true".
                    if (Übergabe[16] == "-1") AccessCommandsA[Result2[1]].CommandText += "Payedh=0, "; else AccessCommandsA[Result2[1]].CommandText += "Payedh=" + SqlValue(Übergabe[16]) + ", ";
                    if (Übergabe[10] == "true") AccessCommandsA[Result2[1]].CommandText += "Mailcopy=1, "; else AccessCommandsA[Result2[1]].CommandText += "Mailcopy=0, ";
                    if (Übergabe[9] == "true") AccessCommandsA[Result2[1]].CommandText += "Abgeschlossen=1, "; else AccessCommandsA[Result2[1]].CommandText += "Abgeschlossen=0, ";

                    if (Übergabe[19] == "true") AccessCommandsA[Result2[1]].CommandText += "ShowInPreview=1, "; else AccessCommandsA[Result2[1]].CommandText += "ShowInPreview=0, ";
                    
                    // CreateUserID is overwritten with the saving user on every save; the order ID
                    // in the WHERE passes SqlValue.
                    AccessCommandsA[Result2[1]].CommandText += "CreateUserID=" + SqlValue(Active_User[6]) + " ";
                    
                    AccessCommandsA[Result2[1]].CommandText += "where ID=" + SqlValue(Active_Order[0]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    // Convert.ToInt16 needs a whole number; a value that crypt.isItaDouble accepts
                    // but Int16 conversion does not, such as a fraction, throws here after the
                    // order update has been written, leaving Result[0] at "false".
                    if (crypt.isItaDouble(Übergabe[4]))
                    {
                        int Anfahrt = Convert.ToInt16(Übergabe[4]);
                        if (Anfahrt > 0) //Eintrag in kmNachweis
                        {
                            bool ExcistOKm = false;
                            // Checking by OrderID keeps a single mileage row per order however
                            // often the order is saved.
                            SetCommand(Result2[1], "select ID from kmNachweis where OrderID=?", Active_Order[0]);
                            AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                            if (AccessReadersA[Result2[1]].HasRows)
                            {
                                while (AccessReadersA[Result2[1]].Read())
                                {
                                    ExcistOKm = true;
                                    break;
                                }
                            }
                            AccessReadersA[Result2[1]].Close();

                            // Active_Kunde[10] is the customer's km from get_KundenDetails; a
                            // missing or non-numeric value is replaced by "0" in the caller's
                            // array itself.
                            if (!crypt.isItaDouble(Active_Kunde[10])) Active_Kunde[10] = "0";

                            if (!ExcistOKm)
                            {
                                int ZähltVariable = -1;

                                // Uses the TPK counter 'km', shared with Add_kmEntry. Starting at
                                // -1 means a missing counter row leads to ID -1 after the raise
                                // and lower.
                                SetCommand(Result2[1], "select Wert from TPK where Beschreibung='km'");
                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                if (AccessReadersA[Result2[1]].HasRows)
                                {
                                    while (AccessReadersA[Result2[1]].Read())
                                    {
                                        ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                                        break;
                                    }
                                }
                                AccessReadersA[Result2[1]].Close();

                                ZähltVariable++;

                                SetCommand(Result2[1], "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='km'");
                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                ZähltVariable--;
                                AccessReadersA[Result2[1]].Close();

                                // The Kunde text is Firma and surname from Active_Kunde[1] and [2]
                                // joined by a space; OrderID is bound as a parameter.
                                SetCommand(Result2[1], "insert into kmNachweis (ID,KundeID,Kunde,km,OrderID,UserID)  values (" + ZähltVariable + "," + SqlValue(Active_Kunde[0]) + ",?," + SqlValue(Active_Kunde[10].Replace(',', '.')) + ",?," + SqlValue(Active_User[6]) + ")", Active_Kunde[1] + " " + Active_Kunde[2], Active_Order[0]);
                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                AccessReadersA[Result2[1]].Close();

                            }

                            //Update!
                            if (crypt.isItaDatetime(Übergabe[12] + " " + Übergabe[13]))
                            {
                                // The mileage row's date and trip count follow the order start on
                                // every save that has a valid start, for a row just inserted and
                                // for an existing one alike; without a valid start a new row keeps
                                // Jahr, Monat and Tag unset, so get_kmNachweis lists it under no
                                // month.
                                DateTime zeit = Convert.ToDateTime(Übergabe[12] + " " + Übergabe[13]);
                                SetCommand(Result2[1],
                                "Update kmNachweis set Jahr='" +
                                zeit.ToString("yyyy") +
                                "', Monat='" +
                                zeit.ToString("MM") +
                                "', Tag='" +
                                zeit.ToString("dd") +
                                "', Anfahrt=" +
                                Anfahrt.ToString() +
                                " where OrderID=?",
                                Active_Order[0]);

                                AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                                AccessReadersA[Result2[1]].Close();
                            }


                        }
                    }

                    Result[0] = "true";
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);

            }
            else
            {

            }
            return Result;
        }


        /// <summary>
        /// Lists a customer's orders that are still open or flagged ShowInPreview. The von and bis
        /// columns show AA_Start and AA_Ende as stored, Bemerkung shows the internal remark
        /// int_Bemerkung, and Ges.h shows Payedh; there is no ORDER BY, so row order is the
        /// database's.
        /// </summary>
        public DataTable get_WorkOrder(string[] Active_Kunde)
        {

            DataTable DTResult = new DataTable();

            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("von");
            DTResult.Columns.Add("bis");
            DTResult.Columns.Add("Bemerkung");
            DTResult.Columns.Add("Ges.h");

            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    int Völlig_unnötiger_Zähler = 0;

                    // The customer ID passes SqlValue; a non-numeric value throws and returns the
                    // empty table.
                    AccessCommandsA[Result2[1]].CommandText = "select ID,AA_Start,AA_Ende,int_Bemerkung,Payedh from Kunden_Order where ((KundenID=" + SqlValue(Active_Kunde[0]) + ") and (ShowInPreview=1 or abgeschlossen=0))";
                    
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            string IDConverted = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key3 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            string Key4 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            
                            string Key8 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = IDConverted;
                            Row["von"] = Key8 + Key1;
                            Row["bis"] = Key8 + Key2;
                            Row["Bemerkung"] = Key8 + Key3;
                            Row["Ges.h"] = Key8 + Key4;

                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";
                    Result[2] = Völlig_unnötiger_Zähler.ToString();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return DTResult;
        }

        /// <summary>
        /// Returns the activities of one order in the block layout Add_newActivityWorkOrder
        /// consumes, indexed by ActivityID rather than by row number: the ActivityID text at n,
        /// DeviceID at n+1000, DeviceName at n+2000 and the activity text at n+3000. Example:
        /// ActivityID 3 fills 3, 1003, 2003 and 3003. Activity IDs that are absent leave null
        /// slots, and the save loop stops at the first null.
        /// </summary>
        public string[] Get_WorkOrder_TempTätigkeit(string WorkOrderID)
        {
            string[] Result = new string[9999];
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {

                    AccessCommandsA[Result2[1]].CommandText = "select ID,ActivityID,DeviceID,DeviceName,Activity from Kunden_Activity where OrderID=" + SqlValue(WorkOrderID) + " order by ActivityID";

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            if (crypt.isItaDouble(Convert.ToString(AccessReadersA[Result2[1]].GetValue(1))))
                            {
                                // Rows whose ActivityID crypt.isItaDouble rejects are skipped
                                // above; a value Convert.ToInt16 cannot convert throws and ends
                                // the read in the catch, keeping the entries filled so far.
                                int Zähler = Convert.ToInt16(Convert.ToString(AccessReadersA[Result2[1]].GetValue(1)));
                                Result[Zähler] = Zähler.ToString();
                                Result[Zähler + 1000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                                Result[Zähler + 2000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                                Result[Zähler + 3000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            }
                        }
                    }

                    AccessReadersA[Result2[1]].Close();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Reads one order into a 9999-slot array: 0 ID, 1 Bemerkung, 2 Material, 3 int_Bemerkung,
        /// 4 SelUser, 5 SelAnfahrt, 6 SelPause, 7 zzglh, 9 Abgeschlossen, 10 MailCopy, 12 and 13
        /// start date and time, 14 and 15 end date and time, 16 Payedh, 17 GesNetto, 18 GesBrutto,
        /// 19 ShowInPreview. Slots 8, 11 and everything after 19 stay null, as do all slots for an
        /// unknown ID.
        /// </summary>
        public string[] Get_WorkOrder_Details(string WorkOrderID)
        {
            string[] Result = new string[9999];
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {

                    AccessCommandsA[Result2[1]].CommandText = "select ID,Bemerkung,Material,int_Bemerkung,SelUser,SelAnfahrt,SelPause,zzglh,Abgeschlossen,MailCopy,AA_Start,AA_Ende,Payedh,GesNetto,GesBrutto,ShowInPreview from Kunden_Order where ID=" + SqlValue(WorkOrderID);

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            Result[0] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            Result[1] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            Result[2] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            Result[3] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                            Result[4] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                            Result[5] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5));
                            Result[6] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                            Result[7] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(7));
                            // The flags are lowercased so callers can compare them with "true",
                            // the same test Add_newActivityWorkOrder applies to slots 9, 10 and
                            // 19.
                            Result[9] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(8)).ToLower();
                            Result[10] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(9)).ToLower();
                            string virtDate = Convert.ToString(AccessReadersA[Result2[1]].GetValue(10));
                            string virtDate2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(11));
                            // Start and end are stored as text, parsed by Convert.ToDateTime with
                            // the current culture, and split into "dd.MM.yyyy" and "HH:mm"; a
                            // value that does not parse leaves both slots null.
                            if (crypt.isItaDatetime(virtDate))
                            {
                                DateTime Zeitpunkt = Convert.ToDateTime(virtDate);
                                Result[12] = Zeitpunkt.ToString("dd.MM.yyyy");
                                Result[13] = Zeitpunkt.ToString("HH:mm");
                            }
                            if (crypt.isItaDatetime(virtDate2))
                            {
                                DateTime Zeitpunkt = Convert.ToDateTime(virtDate2);
                                Result[14] = Zeitpunkt.ToString("dd.MM.yyyy");
                                Result[15] = Zeitpunkt.ToString("HH:mm");
                            }
                            Result[16] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(12));
                            Result[17] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(13));
                            Result[18] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(14));
                            Result[19] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(15)).ToLower();
                        }

                    }

                    AccessReadersA[Result2[1]].Close();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// First stage of the order hand-off: lists closed orders (Abgeschlossen=1) that have not
        /// yet been exported. Row i has its ID at i, KundenID at i+1000 and MailCopy at i+2000,
        /// with nulls after the last row. Update_AA_ExportGenerated moves an order out of this list
        /// and into Get_WorkOrder_MailSendList.
        /// </summary>
        public string[] Get_WorkOrder_ExportList()
        {
            
            string[] Result = new string[9999];

            int i = 0;

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {

                    AccessCommandsA[Result2[1]].CommandText = "select ID,KundenID,MailCopy from Kunden_Order where ExportGeneriert=0 and Abgeschlossen=1";

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            Result[i] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            Result[i + 1000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            Result[i + 2000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));

                            i++;
                        }

                    }

                    AccessReadersA[Result2[1]].Close();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Marks an order as exported, after which it leaves Get_WorkOrder_ExportList and appears
        /// in Get_WorkOrder_MailSendList as long as MailSent is 0.
        /// </summary>
        public bool Update_AA_ExportGenerated(string OrderID)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                try
                {

                    AccessCommandsA[Result2[1]].CommandText = "Update Kunden_Order set ExportGeneriert=1 where ID=" + SqlValue(OrderID);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    Result = true;

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }

            return Result;
        }

        /// <summary>
        /// Only the exact lowercase text "true" stores 1; anything else, "True" included, stores 0.
        /// A value of 1 keeps a closed order visible in get_WorkOrder.
        /// </summary>
        public bool Update_AA_ShowPreview(string OrderID,string ShowPreview)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                try
                {
                    string Wert = "0";
                    if (ShowPreview == "true") Wert = "1";

                    AccessCommandsA[Result2[1]].CommandText = "Update Kunden_Order set ShowInPreview=" + Wert + " where ID=" + SqlValue(OrderID);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    Result = true;

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }

            return Result;
        }

        /// <summary>
        /// Second stage of the hand-off: lists orders that are closed and exported but whose mail
        /// has not been sent, in the same i, i+1000 and i+2000 layout as the export list.
        /// Update_AA_MailSend with "true" removes an order from it.
        /// </summary>
        public string[] Get_WorkOrder_MailSendList()
        {

            string[] Result = new string[9999];

            int i = 0;

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {

                    AccessCommandsA[Result2[1]].CommandText = "select ID,KundenID,MailCopy from Kunden_Order where MailSent=0 and Abgeschlossen=1 and ExportGeneriert=1";

                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            Result[i] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            Result[i + 1000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            Result[i + 2000] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            
                            i++;
                        }

                    }

                    AccessReadersA[Result2[1]].Close();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);

                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Only the exact text "true" stores 1; writing 0 puts an exported order back on the mail
        /// list.
        /// </summary>
        public bool Update_AA_MailSend(string OrderID, string MailSend)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                try
                {
                    string Wert = "0";
                    if (MailSend == "true") Wert = "1";

                    AccessCommandsA[Result2[1]].CommandText = "Update Kunden_Order set MailSent=" + Wert + " where ID=" + SqlValue(OrderID);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    Result = true;

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }

            return Result;
        }


        /// <summary>
        /// Reads the sender row with ID 1 into a 99-slot array: [0] connection status, [1] SMTP,
        /// [2] Anzeigename, [3] EMail, [4] Passwort as stored (Update_Einstellungen writes it
        /// through crypt.EncryptMessage), [5] Port, [6] SSL lowercased, [7] header, [8] footer, [9]
        /// subject. Slot 1 keeps "ReadData Error" when nothing could be read, so it serves as both
        /// status and server field.
        /// </summary>
        public string[] get_MailAbsender()
        {
            string[] Result = new string[99];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";
            int i = 0;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {


                    // Column names containing a hyphen have to be bracketed in Access SQL.
                    AccessCommandsA[Result2[1]].CommandText = "select SMTP,Anzeigename,EMail,Passwort,Port,SSL,[E-MailHeader],[E-MailFooter],[E-MailSubject]  from E_Mail_Absender where ID=1";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        Result[1] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                        Result[2] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                        Result[3] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                        Result[4] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(3));
                        Result[5] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(4));
                        Result[6] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(5)).ToLower();
                        Result[7] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(6));
                        Result[8] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(7));
                        Result[9] = Convert.ToString(AccessReadersA[Result2[1]].GetValue(8));

                    }
                    AccessReadersA[Result2[1]].Close();


                }
                catch (Exception)
                {
                    // Unlike the other methods, this catch writes nothing to the debug log.
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return Result;
        }

        /// <summary>
        /// Saves the settings: sender row 1 of E_Mail_Absender plus several Variables rows.
        /// Übergabe layout: 1 SMTP, 2 Anzeigename, 3 EMail, 4 password, 5 Port, 6 SSL, 7
        /// E_AA_Zentrale, 8 AA_BildQuellFolder, 9 E_AA_AutoPicDelete, 10 DB_BackupFolder, 11
        /// E_DB_AutoBackuponClose, 12 E-MailZentrale_PicSend, 13 header, 14 footer, 15 subject, 16
        /// AutoLogin. Statements run one by one, so a failure leaves the earlier ones applied and
        /// returns false.
        /// </summary>
        public bool Update_Einstellungen(string[] Übergabe)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                try
                {
                    string SSL = "0";
                    // SSL is stored as '1' or '0', decided by a case-insensitive comparison with
                    // "true".
                    if (Übergabe[6].ToLower() == "true") SSL = "1";

                    SetCommand(Result2[1], "Update E_Mail_Absender set SMTP=?, Anzeigename=?, EMail=?, Port=?, [E-MailHeader]=?, [E-MailFooter]=?, [E-MailSubject]=?, SSL='" + SSL + "' where ID=1", Übergabe[1], Übergabe[2], Übergabe[3], Übergabe[5], Übergabe[13], Übergabe[14], Übergabe[15]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    // An empty password field keeps the stored password; only a new value is
                    // passed through crypt.EncryptMessage and written.
                    if (Übergabe[4] != "")
                    {
                        SetCommand(Result2[1], "Update E_Mail_Absender set Passwort=? where ID=1", crypt.EncryptMessage(Übergabe[4], false));
                        AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                        AccessReadersA[Result2[1]].Close();
                    }

                    SetCommand(Result2[1], "Update Variables set Wert=? where Variable='E_AA_Zentrale'", Übergabe[7]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    SetCommand(Result2[1], "Update Variables set Wert=? where Variable='AA_BildQuellFolder'", Übergabe[8]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    // Slots 9, 10 and 11 are lowercased before storing, so readers of these
                    // Variables see "true" and "false" in one spelling.
                    SetCommand(Result2[1], "Update Variables set Wert=? where Variable='E_AA_AutoPicDelete'", Übergabe[9].ToLower());
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    SetCommand(Result2[1], "Update Variables set Wert=? where Variable='DB_BackupFolder'", Übergabe[10].ToLower());
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    SetCommand(Result2[1], "Update Variables set Wert=? where Variable='E_DB_AutoBackuponClose'", Übergabe[11].ToLower());
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    SetCommand(Result2[1], "Update Variables set Wert=? where Variable='E-MailZentrale_PicSend'", Übergabe[12]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    SetCommand(Result2[1], "Update Variables set Wert=? where Variable='AutoLogin'", Übergabe[16]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    // Saving settings sets FirstSoftwareStart to 'false'; Del_kplDatabase sets it
                    // back to 'true'.
                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='false' where Variable='FirstSoftwareStart'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }

        /// <summary>
        /// Lists the current customer's activities for one device or, when Active_Device[0] is not
        /// a number, the activities recorded without a device (DeviceID is NULL). Datum shows
        /// CreateDate as stored text, and there is no ORDER BY.
        /// </summary>
        public DataTable get_DeviceHistory(string[] Active_Kunde, string[] Active_Device)
        {
            DataTable DTResult = new DataTable();

            DTResult.Columns.Clear();
            DTResult.Columns.Add("ID");
            DTResult.Columns.Add("Datum");
            DTResult.Columns.Add("Aktivität");
            
            string[] Result = new string[4];
            Result[0] = "";
            Result[1] = "ReadData Error";
            Result[2] = "";
            Result[3] = "";

            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {
                Result[0] = "DB Connection is successfully";
                try
                {
                    int Völlig_unnötiger_Zähler = 0;
                    // The device ID is spliced in unquoted only after crypt.isItaDouble accepts
                    // it; the customer ID goes through SqlValue.
                    if (crypt.isItaDouble(Active_Device[0])) AccessCommandsA[Result2[1]].CommandText = "select CreateDate,ID,Activity from Kunden_Activity where ((KundenID=" + SqlValue(Active_Kunde[0]) + ") and (DeviceID=" + Active_Device[0] + "))";
                    else AccessCommandsA[Result2[1]].CommandText = "select CreateDate,ID,Activity from Kunden_Activity where ((KundenID=" + SqlValue(Active_Kunde[0]) + ") and (DeviceID is NULL))";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {

                            string Datum = Convert.ToString(AccessReadersA[Result2[1]].GetValue(0));
                            string Key1 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(1));
                            string Key2 = Convert.ToString(AccessReadersA[Result2[1]].GetValue(2));
                            string Key3 = "";

                            DataRow Row = DTResult.NewRow();

                            Row["ID"] = Key1;
                            Row["Datum"] = Datum;
                            Row["Aktivität"] = Key3 + Key2;

                            DTResult.Rows.Add(Row);
                        }

                    }
                    else Result[2] = "NoResults";

                    Result[1] = "ReadData Successfully";
                    Result[2] = Völlig_unnötiger_Zähler.ToString();

                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                    Result[1] = "ReadData Error";
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            else
            {
                Result[0] = "Lost MDB Connection";
            }

            return DTResult;
        }

        /// <summary>
        /// Adds a manual mileage entry that belongs to no order: KundeID -1, OrderID '-1', Anfahrt
        /// 1 and UserID from Active_User[6]. Übergabe holds the date text at 0, the Kunde text at 1
        /// and km at 2, where a comma is allowed. The 'km' counter is shared with
        /// Add_newActivityWorkOrder, so both kinds of entry draw IDs from one sequence.
        /// </summary>
        public bool Add_kmEntry(string[] Übergabe, string[] Active_User)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    int ZähltVariable = -1;

                    AccessCommandsA[Result2[1]].CommandText = "select Wert from TPK where Beschreibung='km'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    if (AccessReadersA[Result2[1]].HasRows)
                    {
                        while (AccessReadersA[Result2[1]].Read())
                        {
                            ZähltVariable = Convert.ToInt32(AccessReadersA[Result2[1]].GetValue(0));
                            break;
                        }
                    }
                    AccessReadersA[Result2[1]].Close();

                    ZähltVariable++;

                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=" + ZähltVariable + " where Beschreibung='km'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    ZähltVariable--;
                    AccessReadersA[Result2[1]].Close();

                    // Example: km "12,5" is stored as 12.5; the Kunde text is bound as a
                    // parameter.
                    SetCommand(Result2[1], "insert into kmNachweis (ID,KundeID,Kunde,km,OrderID,UserID)  values (" + ZähltVariable + ",-1,?," + SqlValue(Übergabe[2].Replace(',', '.')) + ",'-1'," + SqlValue(Active_User[6]) + ")", Übergabe[1]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    //Update!
                    DateTime zeit = Convert.ToDateTime(Übergabe[0]);
                    // The date is applied in a second update. If Convert.ToDateTime rejects
                    // Übergabe[0], the throw comes after the insert, leaving the row without Jahr,
                    // Monat and Tag and returning false. The fields are written as "yyyy", "MM"
                    // and "dd" text so the month filter of get_kmNachweis finds them.
                    SetCommand(Result2[1],
                    "Update kmNachweis set Jahr='" +
                    zeit.ToString("yyyy") +
                    "', Monat='" +
                    zeit.ToString("MM") +
                    "', Tag='" +
                    zeit.ToString("dd") +
                    "', Anfahrt=1 where ID=" +
                    ZähltVariable);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);

            }
            else
            {

            }
            return Result;
        }

        /// <summary>
        /// Deletes one mileage row by ID. A row belonging to an order is recreated the next time
        /// that order is saved with a positive trip count, since Add_newActivityWorkOrder checks
        /// existence by OrderID.
        /// </summary>
        public bool Del_kmEntry(string[] Active_km)
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    AccessCommandsA[Result2[1]].CommandText = "delete from kmNachweis where ID=" + SqlValue(Active_km[0]);
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }




        /// <summary>
        /// Resets the database to a first-start state. It empties kmNachweis, Kunde_Images, Kunden,
        /// Kunden_Activity, Kunden_Device and Kunden_Order, setting each one's TPK counter to 0 so
        /// new IDs restart at 0, then resets several Variables and blanks the sender settings. The
        /// User and ZusatzModule tables and the 'User' counter are left alone, as are image files
        /// on disk. Statements run in sequence, so a failure part-way leaves the earlier deletions
        /// in place and returns false.
        /// </summary>
        public bool Del_kplDatabase()
        {
            bool Result = false;
            int[] Result2 = OpenDatabaseSQLA();
            if (Result2[0] == 1)
            {

                try
                {
                    AccessCommandsA[Result2[1]].CommandText = "delete from kmNachweis";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=0 where Beschreibung='km'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "delete from Kunde_Images";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=0 where Beschreibung='Kunde_Images'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "delete from Kunden";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=0 where Beschreibung='Kunden'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "delete from Kunden_Activity";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=0 where Beschreibung='Kunden_Activity'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "delete from Kunden_Device";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=0 where Beschreibung='Kunden_Device'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "delete from Kunden_Order";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();
                    AccessCommandsA[Result2[1]].CommandText = "Update TPK set Wert=0 where Beschreibung='Kunden_Order'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='' where Variable='E-MailFooter'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='' where Variable='E-MailHeader'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='' where Variable='E_AA_Zentrale'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='false' where Variable='E_DB_AutoBackuponClose'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    // Update_Einstellungen sets this back to 'false' the next time settings are
                    // saved.
                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='true' where Variable='FirstSoftwareStart'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='' where Variable='DB_BackupFolder'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='true' where Variable='AA_BildImportActive'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='' where Variable='AA_BildQuellFolder'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    AccessCommandsA[Result2[1]].CommandText = "Update Variables set Wert='true' where Variable='AA_AutoImport'";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    // Without a WHERE clause every sender row is blanked, not only ID 1, and SSL
                    // is set to 0; Anzeigename and Port keep their values.
                    AccessCommandsA[Result2[1]].CommandText = "Update E_Mail_Absender set [E-MailHeader]='', [E-MailFooter]='',[E-MailSubject]='', Passwort='', EMail='', SMTP='', SSL=0";
                    AccessReadersA[Result2[1]] = AccessCommandsA[Result2[1]].ExecuteReader();
                    AccessReadersA[Result2[1]].Close();

                    Result = true;
                }
                catch (Exception ex)
                {
                    crypt.FileWriteDebugging("MDB-Fehler:\n" + ex);
                }
                CloseDatabaseSQLA(Result2[1]);
            }
            return Result;
        }
    }
}
