/*
 * Drives mdbConnect through the program's data tasks: customers, devices, users and login, work
 * orders with activities, export and mail queues, mileage log, photos, settings, modules and
 * wiping the database. Each test runs on a new TestDatabase under German culture. Inputs are
 * fixed-slot string arrays in the layouts the program's forms pass, built by the helpers here.
 * Results come back as DataTables read column by column, or as slot arrays. IDs start at 0 in each
 * table of a fresh database.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace WpfOrderAgent.Tests
{
    /// <summary>The data jobs of mdbConnect, each on a fresh database, called with the array layouts the
    /// program's handlers pass, in German regional settings. mdbConnect logs every statement that fails
    /// to its debug log, so each test also ends with that log empty.</summary>
    public class MdbConnectTests : IDisposable
    {
        const string Cpu = "BFEBFBFF000906EA";
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own database,
        /// mdbConnect and Crypt.
        /// </summary>
        readonly TestDatabase t = new TestDatabase();
        readonly mdbConnect db = new mdbConnect();
        readonly Crypt crypt = new Crypt();
        /// <summary>
        /// A fresh all-null array on each access, passed where a handler has no customer, device or
        /// order selected.
        /// </summary>
        static string[] None => new string[100];

        public MdbConnectTests()
        {
            // The expected values use decimal commas and dd.MM.yyyy dates, so the assertions
            // depend on this culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The program passes backslash paths. The SQLite driver is native code, which MONO_IOMAP
            // does not reach, so the database and log paths are given with forward slashes here; the
            // photo paths mdbConnect builds with backslashes need MONO_IOMAP=all under Mono.
            db.Set_DebugString(t.Dir, t.LogPath, t.MdbPath);
        }

        public void Dispose()
        {
            // The log is read before t.Dispose removes it. Asserting after disposal means cleanup
            // still happens when the log holds errors.
            string log = t.Log;
            t.Dispose();
            Assert.Equal("", log);
        }

        /// <summary>
        /// Returns one column's values in row order, so the assertions also check each query's sort
        /// order.
        /// </summary>
        static string[] Col(DataTable table, string column) =>
            table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();

        /// <summary>
        /// Picks the given slots, so one assertion can compare scattered fields of a slot array.
        /// </summary>
        static string[] At(string[] values, params int[] indices) => indices.Select(i => values[i]).ToArray();

        // Customer form (bt_KundeAnlegen): [7] is the ID, empty for a new customer.
        void SaveKunde(string id, string firma, string name, string anfahrt = "12,5", string stundensatz = "45", string km = "18,4")
        {
            // Slots 8 to 10 feed the order calculation (12,5 per trip, 45 per hour) and the km log
            // (18,4 km).
            var k = new string[99];
            k[0] = firma; k[1] = name; k[2] = "Hauptstr. 1"; k[3] = "10115 Berlin"; k[4] = "030 1"; k[5] = name.ToLower() + "@example.test";
            k[6] = "030 2"; k[7] = id; k[8] = anfahrt; k[9] = stundensatz; k[10] = km;
            Assert.True(db.add_AddKunde(k));
        }

        string[] Kunde(string id)
        {
            // The result moves the ID to slot 0 and shifts firm through second phone up by one.
            // Travel cost, rate and km keep slots 8 to 10.
            var k = new string[100];
            k[0] = id;
            return db.get_KundenDetails(k);
        }

        static string[] Device(string id)
        {
            // A device reference carries only its ID, in slot 0.
            var d = new string[100];
            d[0] = id;
            return d;
        }

        // Device form (bt_NeuesDeviceAnlegen): [0] ID (empty for a new one), [1] name, [2] EAN.
        void SaveDevice(string[] kunde, string id, string name, string ean) =>
            Assert.True(db.add_AddKundeDevice(new[] { id, name, ean }, kunde));

        /// <summary>Customer 0 "Bäckerei Korn" with devices 0 "Pumpe" and 1 "Heizung".</summary>
        string[] KundeMitGeraeten()
        {
            // On a fresh database the customer gets ID 0 and the devices get IDs 0 and 1 in
            // insertion order.
            SaveKunde("", "Bäckerei Korn", "Korn");
            string[] kunde = Kunde("0");
            SaveDevice(kunde, "", "Pumpe", "4001");
            SaveDevice(kunde, "", "Heizung", "4002");
            return kunde;
        }

        /// <summary>
        /// With an empty login and "withoutLoginName", get_User returns the built-in admin, whose
        /// ID in slot 6 is 0.
        /// </summary>
        string[] User() => db.get_User("", "withoutLoginName");

        // BV_bt_New: [1] first name, [2] last name, [3] mail, [4] password as EncryptMessage gives it, [5] car, [6] login.
        void SaveUser(string login, string storedPassword, string nachname) =>
            Assert.True(db.Add_User(new[] { "", "Max", nachname, "max@example.test", storedPassword, "B-MM 1", login }));

        // AA_Tätigkeit_intCache: slot i the activity number, i+1000 device id, i+2000 device name, i+3000 the text.
        static string[] Activities(params string[][] entries)
        {
            // An entry with an empty device ID and name stores an activity tied to no device,
            // which the device history test relies on.
            var cache = new string[9999];
            for (int i = 0; i < entries.Length; i++)
            {
                cache[i] = i.ToString();
                cache[i + 1000] = entries[i][0];
                cache[i + 2000] = entries[i][1];
                cache[i + 3000] = entries[i][2];
            }
            return cache;
        }

        /// <summary>
        /// Device 0 Pumpe and device 1 Heizung, matching the IDs KundeMitGeraeten creates.
        /// </summary>
        static readonly string[][] TwoActivities =
        {
            new[] { "0", "Pumpe", "Dichtung getauscht\r\n" },
            new[] { "1", "Heizung", "Brenner gereinigt\r\n" },
        };

        /// <summary>
        /// A fixed start time keeps the order's date known. On a fresh database the first two slots
        /// of the result are both "0".
        /// </summary>
        string[] NewOrder(string[] kunde) => db.get_newOrderID(kunde, new DateTime(2024, 3, 5, 8, 0, 0), User());

        // AA_Close_Save: 2 workers, 1 trip, 0,5 h pause, 0,25 h extra, 08:00-12:30 => 8 h paid;
        // net (8 + 0,25) * 45 + 1 * 12,5 = 383,75.
        string SaveOrder(string[] kunde, string[] order, string[] cache, bool closed)
        {
            // Slots 3 to 5 are workers, trips and pause hours, 7 extra hours, 9 closed, 12 to 15
            // start and end, 16 paid hours, 17 net. The 8 paid hours are 2 workers × (4,5 h span −
            // 0,5 h pause).
            var u = new string[20];
            u[0] = "Heizung entlüftet"; u[1] = "2 Dichtungen"; u[2] = "intern: Kunde zahlt bar"; u[3] = "2"; u[4] = "1";
            u[5] = "0,5"; u[7] = "0,25"; u[9] = closed ? "true" : "false"; u[10] = "true";
            u[12] = "05.03.2024"; u[13] = "08:00"; u[14] = "05.03.2024"; u[15] = "12:30"; u[16] = "8"; u[17] = "383,75"; u[19] = "false";
            // Slot 0 of the result holds "true" when the order and its activities were stored.
            return db.Add_newActivityWorkOrder(kunde, order, cache, User(), u)[0];
        }

        [Fact]
        public void Customers_AddListFilterEditDetailsDelete()
        {
            SaveKunde("", "Bäckerei Korn", "Korn");
            SaveKunde("", "Autohaus Rad", "Rad");

            DataTable all = db.get_Kunden("");
            // Autohaus Rad comes first; sorting by firm and by descending ID give the same order
            // here.
            Assert.Equal(new[] { "1", "0" }, Col(all, "ID"));
            Assert.Equal(new[] { "Autohaus Rad", "Bäckerei Korn" }, Col(all, "Firma"));
            // The filter ignores case and matches part of the firm or the name, as "auto" finds
            // Autohaus Rad.
            Assert.Equal(new[] { "Korn" }, Col(db.get_Kunden("korn"), "Name"));
            Assert.Equal(new[] { "Rad" }, Col(db.get_Kunden("auto"), "Name"));

            // Saving with ID "0" updates that customer instead of adding one; travel cost, rate
            // and km come back as typed.
            SaveKunde("0", "Bäckerei Korn GmbH", "Korn", "15", "49,9", "7");
            Assert.Equal(new[] { "0", "Bäckerei Korn GmbH", "Korn", "Hauptstr. 1", "10115 Berlin", "030 1", "korn@example.test", "030 2", "15", "49,9", "7" },
                Kunde("0").Take(11));
            // Customer 1 keeps its 18,4 km, so the edit touched only customer 0.
            Assert.Equal("18,4", Kunde("1")[10]);

            // Del_Kunde takes the details array as get_KundenDetails returns it, with the ID in
            // slot 0.
            Assert.True(db.Del_Kunde(Kunde("1")));
            Assert.Equal(new[] { "0" }, Col(db.get_Kunden(""), "ID"));
        }

        [Fact]
        public void Devices_AddPerCustomerListFilterEditDelete()
        {
            string[] korn = KundeMitGeraeten();
            SaveKunde("", "Autohaus Rad", "Rad");
            SaveDevice(Kunde("1"), "", "Kessel", "4003");

            Assert.Equal(new[] { "Heizung", "Pumpe" }, Col(db.get_KundenDevices("", korn), "DeviceName"));
            DataTable all = db.get_KundenDevices("", None);
            // IDs 1, 2, 0 show the list is sorted by device name (Heizung, Kessel, Pumpe), not by
            // ID. The Kunde column joins firm and name as "Firma (Name)".
            Assert.Equal(new[] { "1", "2", "0" }, Col(all, "ID"));
            Assert.Equal(new[] { "Bäckerei Korn (Korn)", "Autohaus Rad (Rad)", "Bäckerei Korn (Korn)" }, Col(all, "Kunde"));
            Assert.Equal(new[] { "0", "1", "0" }, Col(all, "KdID"));
            Assert.Equal(new[] { "Pumpe" }, Col(db.get_KundenDevices("pum", None), "DeviceName"));
            // A digit string picks the device with that ID: "2" returns Kessel, not Heizung, whose
            // EAN 4002 also contains a 2.
            Assert.Equal(new[] { "Kessel" }, Col(db.get_KundenDevices("2", None), "DeviceName"));
            Assert.Equal(new[] { "Pumpe" }, Col(db.get_KundenDevices("0", korn), "DeviceName"));
            // With a customer array the device must also belong to that customer. Device 2 belongs
            // to Rad, so Korn's filter yields no rows.
            Assert.Empty(db.get_KundenDevices("2", korn).Rows);

            // Saving with ID "1" replaces that device's name and EAN instead of adding a device.
            SaveDevice(korn, "1", "Heizung Vitola", "4009");
            DataTable edited = db.get_KundenDevices("1", None);
            Assert.Equal(new[] { "Heizung Vitola" }, Col(edited, "DeviceName"));
            Assert.Equal(new[] { "4009" }, Col(edited, "EAN"));
            Assert.Equal(new[] { "0" }, Col(edited, "KdID")); // stays with its customer

            // Deleting device 0 leaves IDs 1 and 2 in name order; a lookup of ID 0 then returns no
            // rows.
            Assert.True(db.Del_KundeDevice(Device("0")));
            Assert.Equal(new[] { "1", "2" }, Col(db.get_KundenDevices("", None), "ID"));
            Assert.Empty(db.get_KundenDevices("0", None).Rows);
        }

        [Fact]
        public void Login_RightPasswordWrongPasswordAndAutoLogin()
        {
            Assert.Equal(new[] { "true", "Admin", "0" }, At(User(), 0, 4, 6));

            // The stored password is the EncryptMessage output, as the user form saves it;
            // get_User is then given the plain text.
            SaveUser("mmeier", crypt.EncryptMessage("geheim", false), "Meier");

            string[] ok = db.get_User("mmeier", "geheim");
            // A successful login returns slot 0 "true", slot 3 the plain password, 4 and 5 the
            // names, 6 the user ID and 7 the mail. The ID is 1, the first after admin.
            Assert.Equal(new[] { "true", "geheim", "Max", "Meier", "1", "max@example.test" }, At(ok, 0, 3, 4, 5, 6, 7));

            // The password comparison is case-sensitive; a failed login gives "false" and leaves
            // the ID slot null.
            string[] wrong = db.get_User("mmeier", "Geheim");
            Assert.Equal("false", wrong[0]);
            Assert.Null(wrong[6]);
            // An unknown login fails too, even with an empty password.
            Assert.Equal("false", db.get_User("mmaier", "")[0]);
        }

        [Fact]
        public void Users_AddUpdateExistListDelete()
        {
            Assert.False(db.get_UserExcist("mmeier"));
            SaveUser("mmeier", "Verschluesselt-1", "Meier");
            Assert.True(db.get_UserExcist("mmeier"));

            // Add_User with an existing login overwrites that user under the same ID rather than
            // adding a second row.
            SaveUser("mmeier", "Verschluesselt-2", "Meier-Lang");
            DataTable users = db.get_UserDT();
            // admin is listed first, so the new user sits in row 1.
            Assert.Equal(new[] { "admin", "mmeier" }, Col(users, "Login"));
            DataRow meier = users.Rows[1];
            // The pwd column holds slot 4's text unchanged.
            Assert.Equal(new[] { "1", "Max", "Meier-Lang", "max@example.test", "B-MM 1", "Verschluesselt-2" },
                new[] { "ID", "Vorname", "Nachname", "Mail", "KFZ", "pwd" }.Select(c => meier[c].ToString()));

            // Del_User takes the user ID as a plain string, not a user array.
            db.Del_User("1");
            Assert.False(db.get_UserExcist("mmeier"));
            Assert.Equal(new[] { "admin" }, Col(db.get_UserDT(), "Login"));
        }

        [Fact]
        public void WorkOrder_SavedWithActivitiesAndTrip_ReadsBack()
        {
            string[] kunde = KundeMitGeraeten();
            string[] order = NewOrder(kunde);
            Assert.Equal(new[] { "0", "0" }, order.Take(2));
            // The closed flag is set, so the order counts as finished for the later queries.
            Assert.Equal("true", SaveOrder(kunde, order, Activities(TwoActivities), closed: true));

            string[] d = db.Get_WorkOrder_Details("0");
            // Slot 0 is the ID and slots 1 to 6 hold the form's slots 0 to 5, one place up.
            Assert.Equal(new[] { "0", "Heizung entlüftet", "2 Dichtungen", "intern: Kunde zahlt bar", "2", "1", "0,5", "0,25" }, d.Take(8));
            // Slots 9, 10, 12 to 17 and 19 match the form's slots. Slot 18 is derived on save:
            // 383,75 × 1,19 = 456,6625.
            Assert.Equal(new[] { "true", "true", "05.03.2024", "08:00", "05.03.2024", "12:30", "8", "383,75", "456,6625", "false" },
                At(d, 9, 10, 12, 13, 14, 15, 16, 17, 18, 19));

            string[] a = db.Get_WorkOrder_TempTätigkeit("0");
            // Activities come back in the cache layout they were saved in, with the device ID at
            // 1000+i and the name at 2000+i.
            Assert.Equal(new[] { "0", "0", "Pumpe", "Dichtung getauscht\r\n", "1", "1", "Heizung", "Brenner gereinigt\r\n" },
                At(a, 0, 1000, 2000, 3000, 1, 1001, 2001, 3001));
            // A null slot 2 ends the list of two activities.
            Assert.Null(a[2]);

            // The closed order adds one trip to the km log: its date, firm and name joined by a
            // space, and the customer's 18,4 km.
            DataTable km = db.get_kmNachweis(new DateTime(2024, 3, 1), User(), false);
            Assert.Equal(new[] { "05.03.2024", "Bäckerei Korn Korn", "18,4" }, new[] { "Tag", "Kunde", "km" }.Select(c => km.Rows[0][c].ToString()));
            Assert.Equal(1, km.Rows.Count);

            // The preview lists the customer's open orders and the closed ones flagged for it.
            NewOrder(kunde);
            // Only the new open order 1 is listed; closed order 0 stays hidden until flagged.
            Assert.Equal(new[] { "1" }, Col(db.get_WorkOrder(kunde), "ID"));
            // Setting its preview flag brings closed order 0 back, listed by ID.
            Assert.True(db.Update_AA_ShowPreview("0", "true"));
            Assert.Equal(new[] { "0", "1" }, Col(db.get_WorkOrder(kunde), "ID"));
            // A customer array with an unknown ID yields an empty table.
            Assert.Empty(db.get_WorkOrder(new[] { "7" }).Rows);
        }

        [Fact]
        public void WorkOrder_SavedAgain_UpdatesItsActivitiesAndKeepsOneTrip()
        {
            string[] kunde = KundeMitGeraeten();
            string[] order = NewOrder(kunde);
            string[] cache = Activities(TwoActivities);
            // The first save stores the order as open with two activities.
            SaveOrder(kunde, order, cache, closed: false);

            // Before the second save, activity 0 gets new text and a third activity for device 0
            // is appended at slot 2.
            cache[3000] = "Dichtung und Ventil getauscht\r\n";
            cache[2] = "2"; cache[1002] = "0"; cache[2002] = "Pumpe"; cache[3002] = "Probelauf\r\n";
            // Saving the same order array again updates its stored activities instead of adding
            // copies.
            Assert.Equal("true", SaveOrder(kunde, order, cache, closed: true));

            // Device 0 shows the changed text and the added activity, and no old copy of activity
            // 0 remains.
            Assert.Equal(new[] { "Dichtung und Ventil getauscht\r\n", "Probelauf\r\n" }, Col(db.get_DeviceHistory(kunde, Device("0")), "Aktivität"));
            Assert.Equal(new[] { "Brenner gereinigt\r\n" }, Col(db.get_DeviceHistory(kunde, Device("1")), "Aktivität"));
            // Two saves of the same order still leave a single trip in the km log.
            Assert.Equal(1, db.get_kmNachweis(new DateTime(2024, 3, 1), User(), true).Rows.Count);
            // The second save's closed flag replaced the open one from the first save.
            Assert.Equal("true", db.Get_WorkOrder_Details("0")[9]);
        }

        [Fact]
        public void ExportAndMailQueue_FollowTheOrderFlags()
        {
            string[] kunde = KundeMitGeraeten();
            // Order 0 is saved closed, order 1 open.
            SaveOrder(kunde, NewOrder(kunde), Activities(TwoActivities), closed: true);
            SaveOrder(kunde, NewOrder(kunde), Activities(TwoActivities), closed: false);

            // Only the closed order waits for export, and slot 1 null ends the list. ToLower lets
            // the flag match whether it comes back as "True" or "true".
            string[] export = db.Get_WorkOrder_ExportList();
            Assert.Equal(new[] { "0", "0", "true" }, new[] { export[0], export[1000], export[2000].ToLower() });
            Assert.Null(export[1]);
            // Nothing waits for mail before the export is marked done.
            Assert.Null(db.Get_WorkOrder_MailSendList()[0]);

            // Marking the export done moves order 0 from the export list to the mail queue.
            Assert.True(db.Update_AA_ExportGenerated("0"));
            Assert.Null(db.Get_WorkOrder_ExportList()[0]);
            string[] mail = db.Get_WorkOrder_MailSendList();
            Assert.Equal(new[] { "0", "0", "true" }, new[] { mail[0], mail[1000], mail[2000].ToLower() });
            Assert.Null(mail[1]);

            // Marking it mailed empties the queue.
            Assert.True(db.Update_AA_MailSend("0", "true"));
            Assert.Null(db.Get_WorkOrder_MailSendList()[0]);
        }

        [Fact]
        public void KmLog_AddListPerMonthAndUserDelete()
        {
            // other carries only user ID 1 in slot 6, the slot that holds the user ID in
            // get_User's result.
            string[] admin = User(), other = new string[10];
            other[6] = "1";
            // An entry is date, description and km with a decimal comma; IDs follow insertion
            // order, so this is entry 0.
            Assert.True(db.Add_kmEntry(new[] { "12.03.2024", "Fahrt Lager", "23,5" }, admin));
            Assert.True(db.Add_kmEntry(new[] { "05.03.2024", "Fahrt Bank", "7" }, admin));
            Assert.True(db.Add_kmEntry(new[] { "02.04.2024", "Fahrt Post", "3" }, admin));
            Assert.True(db.Add_kmEntry(new[] { "20.03.2024", "Fahrt Kunde", "11" }, other));
            var march = new DateTime(2024, 3, 1);

            // With false only the given user's March entries come back, sorted by date. The April
            // entry and the other user's entry are left out.
            DataTable mine = db.get_kmNachweis(march, admin, false);
            Assert.Equal(new[] { "05.03.2024", "12.03.2024" }, Col(mine, "Tag"));
            Assert.Equal(new[] { "Fahrt Bank", "Fahrt Lager" }, Col(mine, "Kunde"));
            Assert.Equal(new[] { "7", "23,5" }, Col(mine, "km"));
            // With true the other user's March entry is listed as well.
            Assert.Equal(new[] { "05.03.2024", "12.03.2024", "20.03.2024" }, Col(db.get_kmNachweis(march, admin, true), "Tag"));

            string[] array = db.get_kmNachweis_Array(march, admin);
            // Fields sit in 1000-slot blocks, sorted by date. Slot 0 is entry 1, added second but
            // dated earlier, with its text, km and dd.MM day at +1000, +2000 and +3000.
            Assert.Equal(new[] { "1", "Fahrt Bank", "7", "05.03", "1", "0", "23,5", "12.03" }, At(array, 0, 1000, 2000, 3000, 4000, 1, 2001, 3001));
            Assert.Null(array[2]);

            // Del_kmEntry takes the entry ID in slot 0; deleting entry 1 leaves only entry 0.
            Assert.True(db.Del_kmEntry(new[] { "1" }));
            Assert.Equal(new[] { "12.03.2024" }, Col(db.get_kmNachweis(march, admin, false), "Tag"));
        }

        [Fact]
        public void Photos_CollectionPerAreaAndMailFlag()
        {
            string[] kunde = KundeMitGeraeten();
            // Order 0 gets the photos; order 1 gets none.
            string[] order = NewOrder(kunde), empty = NewOrder(kunde), pumpe = Device("0");
            // Photo files live under Database/Kunden/<customer ID>; a registration whose file is
            // absent is not counted.
            string folder = t.Dir + "/Database/Kunden/0/";
            Directory.CreateDirectory(folder);
            foreach (string f in new[] { "a.jpg", "b.jpg", "c.jpg" }) File.WriteAllText(folder + f, f);
            // The registrations tie a to both device and order, b to the device only and c to the
            // order only, while fehlt.jpg has no file behind it.
            db.Set_newImage(kunde, pumpe, order, "a.jpg");
            db.Set_newImage(kunde, pumpe, None, "b.jpg");
            db.Set_newImage(kunde, None, order, "c.jpg");
            db.Set_newImage(kunde, pumpe, order, "fehlt.jpg");
            // The expected paths use backslashes, as mdbConnect builds them.
            string Photo(string f) => t.Dir + "\\Database\\Kunden\\0\\" + f;

            // The counted paths land in the static PhotosCollection.photofiles, so each list is
            // read right after its call, before the next one replaces it.
            var photos = new PhotosCollection(t.Dir, db, crypt);
            // getAll counts every existing photo of the customer, getDevice those tied to the
            // device and getOrder those tied to the order.
            Assert.Equal(3, photos.GetPhotoCollection(t.Dir, kunde, pumpe, order, "getAll"));
            Assert.Equal(new[] { Photo("a.jpg"), Photo("b.jpg"), Photo("c.jpg") }, PhotosCollection.photofiles.Cast<string>());
            Assert.Equal(2, photos.GetPhotoCollection(t.Dir, kunde, pumpe, order, "getDevice"));
            Assert.Equal(new[] { Photo("a.jpg"), Photo("b.jpg") }, PhotosCollection.photofiles.Cast<string>());
            Assert.Equal(2, photos.GetPhotoCollection(t.Dir, kunde, pumpe, order, "getOrder"));
            Assert.Equal(new[] { Photo("a.jpg"), Photo("c.jpg") }, PhotosCollection.photofiles.Cast<string>());
            // With no photos the count is 0, yet photofiles holds the noPhoto image from the
            // images folder.
            Assert.Equal(0, photos.GetPhotoCollection(t.Dir, kunde, pumpe, empty, "getOrder"));
            Assert.Equal(new[] { t.Dir + "\\images\\noPhoto.gif" }, PhotosCollection.photofiles.Cast<string>());

            Assert.Equal(new[] { true, true }, db.SendImageMail(Photo("a.jpg")).Take(2));
            Assert.Equal(new[] { true, true }, db.Update_SendImageMail(Photo("a.jpg")).Take(2));
            // The first value stays true while the second toggles with each Update_SendImageMail
            // call.
            Assert.Equal(new[] { true, false }, db.SendImageMail(Photo("a.jpg")).Take(2));
            // Once photo a's flag is false, get_PhotoFilesSendMail leaves it out, so only c
            // (order) or b (device) remains, followed by a null.
            Assert.Equal(new[] { Photo("c.jpg"), null }, db.get_PhotoFilesSendMail(kunde, pumpe, order, "getOrder").Take(2));
            Assert.Equal(new[] { Photo("b.jpg"), null }, db.get_PhotoFilesSendMail(kunde, pumpe, order, "getDevice").Take(2));
            db.Update_SendImageMail(Photo("a.jpg"));
            Assert.Equal(new[] { true, true }, db.SendImageMail(Photo("a.jpg")).Take(2));
        }

        [Fact]
        public void Settings_SavedAndReadBack_MailPasswordEncrypted()
        {
            // Slots 1 to 6 are host, sender name, address, password, port and SSL, and slot 7 is
            // the central address. Slots 8 to 12 and 16 come back through get_GlobVar, and 13 to
            // 15 come back as the sender's slots 7 to 9.
            var s = new string[17];
            s[1] = "smtp.example.test"; s[2] = "Werkstatt Korn"; s[3] = "info@example.test"; s[4] = ""; s[5] = "587"; s[6] = "True";
            s[7] = "zentrale@example.test"; s[8] = "/srv/bilder"; s[9] = "True"; s[10] = "/srv/backup"; s[11] = "False"; s[12] = "true";
            s[13] = "Sehr geehrte Damen und Herren,"; s[14] = "Mit freundlichen Grüßen"; s[15] = "Ihr Arbeitsauftrag"; s[16] = "false";
            Assert.True(db.Update_Einstellungen(s));

            // get_GlobVar returns two status texts, then a found flag and the value; booleans
            // saved as "True" or "False" read back in lower case.
            Assert.Equal(new[] { "DB Connection is successfully", "ReadData Successfully", "1", "zentrale@example.test" }, db.get_GlobVar("E_AA_Zentrale"));
            // Saving the settings ends the first start, which asks for them at every start until then.
            Assert.Equal(new[] { "/srv/bilder", "true", "/srv/backup", "false", "true", "false", "false" },
                new[] { "AA_BildQuellFolder", "E_AA_AutoPicDelete", "DB_BackupFolder", "E_DB_AutoBackuponClose", "E-MailZentrale_PicSend", "AutoLogin", "FirstSoftwareStart" }
                    .Select(v => db.get_GlobVar(v)[3]));
            // An unknown name gives "0" as the found flag and an empty value.
            Assert.Equal(new[] { "0", "" }, At(db.get_GlobVar("GibtEsNicht"), 2, 3));

            // The sender array repeats settings slots 1 to 6 in the same places, then slots 13 to
            // 15 at 7 to 9.
            string[] m = db.get_MailAbsender();
            Assert.Equal(new[] { "smtp.example.test", "Werkstatt Korn", "info@example.test", "", "587", "true", "Sehr geehrte Damen und Herren,", "Mit freundlichen Grüßen", "Ihr Arbeitsauftrag" },
                At(m, 1, 2, 3, 4, 5, 6, 7, 8, 9));

            // A password is stored encrypted: slot 4 differs from the plain text but decrypts back
            // to it.
            s[4] = "geheim";
            Assert.True(db.Update_Einstellungen(s));
            m = db.get_MailAbsender();
            Assert.NotEqual("geheim", m[4]);
            Assert.Equal("geheim", crypt.DecryptMessage(m[4]));

            // The settings view always shows an empty password box: saving without one keeps the old.
            s[4] = ""; s[6] = "False";
            Assert.True(db.Update_Einstellungen(s));
            m = db.get_MailAbsender();
            Assert.Equal("false", m[6]);
            Assert.Equal("geheim", crypt.DecryptMessage(m[4]));
        }

        /// <summary>
        /// One module entry in 1000-slot blocks: ID, name, a fixed "SHK" field, zip name,
        /// description, start path, version and a price with a decimal point.
        /// </summary>
        static void Module(string[] list, int i, string id, string name, string version)
        {
            list[i] = id; list[i + 1000] = name; list[i + 2000] = "SHK"; list[i + 3000] = "mod" + id + ".zip";
            list[i + 4000] = "Modul " + id; list[i + 5000] = "\\Module\\mod" + id + ".exe"; list[i + 6000] = version; list[i + 7000] = "49.95";
        }

        [Fact]
        public void Modules_UpdatesAndDemoPeriod_BogusCodeStaysDemo()
        {
            var list = new string[10000];
            Module(list, 0, "3", "Heizungsmodul", "1.0");
            Module(list, 1, "7", "Elektromodul", "1.0");
            Assert.True(db.set_ModulUpdates(list));
            // Before any demo period is set, the description ends with demo text for both version
            // and run-until.
            DataTable all = db.get_VerfModule(Cpu);
            Assert.Equal(new[] { "3", "7" }, Col(all, "ID"));
            Assert.Equal("Modul 3\n\nVersion:Demo-Version\nLauffähig bis :Demo n.initiiert", all.Rows[0]["Beschreibung"]);
            // get_VerfSelModule lists no module until it has a demo period.
            Assert.Empty(db.get_VerfSelModule(Cpu).Rows);

            // The update server's list again: known modules get the new data but keep name and start path.
            list[1000] = "Umbenannt"; list[4000] = "Modul 3 neu"; list[5000] = "\\anders.exe"; list[6000] = "1.1";
            // For the known module 3 the new description and version are taken over; the name and
            // start path changes are ignored, and no rows are added.
            Assert.True(db.set_ModulUpdates(list));
            Assert.Equal(2, db.get_VerfModule(Cpu).Rows.Count);
            // The price saved as "49.95" reads back as "49,95" under German culture.
            Assert.Equal(new[] { "3", "Heizungsmodul", "SHK", "Modul 3 neu", "Demo-Version", "Demo n.initiiert", "mod3.zip", "\\Module\\mod3.exe", "false", "1.1", "49,95" },
                db.get_SelModule("3", Cpu).Take(11));

            DateTime future = DateTime.Now.AddDays(30), past = DateTime.Now.AddDays(-1);
            Assert.True(db.set_DemoPeriode("3", future));
            Assert.True(db.set_DemoPeriode("7", past));
            // Slot 5 shows the demo end as dd.MM.yyyy, and slot 8 is "true" only while that date
            // lies ahead.
            Assert.Equal(new[] { "Demo-Version", future.ToString("dd.MM.yyyy"), "true" }, At(db.get_SelModule("3", Cpu), 4, 5, 8));
            Assert.Equal(new[] { "Demo-Version", past.ToString("dd.MM.yyyy"), "false" }, At(db.get_SelModule("7", Cpu), 4, 5, 8));
            // Both modules are now listed, sorted by name, including the one whose period is over.
            Assert.Equal(new[] { "Elektromodul", "Heizungsmodul" }, Col(db.get_VerfSelModule(Cpu), "ModulName"));
            Assert.EndsWith("Lauffähig bis :" + future.ToString("dd.MM.yyyy"), db.get_VerfModule(Cpu).Rows[0]["Beschreibung"].ToString());

            // An invalid code still returns true, but version and run flag stay as before.
            Assert.True(db.set_ActivateModul("3", "KEIN-GUELTIGER-CODE"));
            Assert.Equal(new[] { "Demo-Version", "true" }, At(db.get_SelModule("3", Cpu), 4, 8));
        }

        [Fact]
        public void DeviceHistory_ListsTheActivitiesOfOneDevice()
        {
            string[] kunde = KundeMitGeraeten();
            // The third activity has an empty device ID and name, so it belongs to no device.
            string[] cache = Activities(TwoActivities[0], TwoActivities[1], new[] { "", "", "Anfahrt geprüft\r\n" });
            SaveOrder(kunde, NewOrder(kunde), cache, closed: true);

            // Each device's history lists only its own activities, each with a valid date.
            DataTable pumpe = db.get_DeviceHistory(kunde, Device("0"));
            Assert.Equal(new[] { "Dichtung getauscht\r\n" }, Col(pumpe, "Aktivität"));
            Assert.True(crypt.isItaDatetime(pumpe.Rows[0]["Datum"].ToString()));
            // Passing None as the device returns the activities tied to no device.
            Assert.Equal(new[] { "Anfahrt geprüft\r\n" }, Col(db.get_DeviceHistory(kunde, None), "Aktivität"));
            // A customer ID with no record gives an empty history.
            Assert.Empty(db.get_DeviceHistory(Kunde("9"), Device("0")).Rows);
        }

        [Fact]
        public void DeleteCompleteDatabase_EmptiesDataResetsCountersAndSettings()
        {
            string[] kunde = KundeMitGeraeten();
            string[] order = NewOrder(kunde);
            SaveOrder(kunde, order, Activities(TwoActivities), closed: true);
            Directory.CreateDirectory(t.Dir + "/Database/Kunden/0");
            File.WriteAllText(t.Dir + "/Database/Kunden/0/a.jpg", "a");
            db.Set_newImage(kunde, Device("0"), order, "a.jpg");
            db.Add_kmEntry(new[] { "12.03.2024", "Fahrt Lager", "23,5" }, User());
            // Every setting holds "x" except password, SSL and backup on close, so the reset has
            // values to clear.
            var s = Enumerable.Repeat("x", 17).ToArray();
            s[4] = ""; s[6] = "True"; s[11] = "true";
            db.Update_Einstellungen(s);

            // Wiping must return true before the emptiness checks below mean anything.
            Assert.True(db.Del_kplDatabase());

            Assert.Empty(db.get_Kunden("").Rows);
            Assert.Empty(db.get_KundenDevices("", None).Rows);
            Assert.Empty(db.get_DeviceHistory(kunde, Device("0")).Rows);
            // A null slot 0 means order 0 no longer exists.
            Assert.Null(db.Get_WorkOrder_Details("0")[0]);
            Assert.Null(db.get_PhotoFilesSendMail(kunde, None, None, "getAll")[0]);
            Assert.Empty(db.get_kmNachweis(new DateTime(2024, 3, 1), User(), true).Rows);
            // Settings return to their defaults, so FirstSoftwareStart and AA_AutoImport are
            // "true" and backup on close is "false".
            Assert.Equal(new[] { "", "", "false", "true", "", "", "true" },
                new[] { "E_AA_Zentrale", "DB_BackupFolder", "E_DB_AutoBackuponClose", "FirstSoftwareStart", "AA_BildQuellFolder", "E-MailFooter", "AA_AutoImport" }
                    .Select(v => db.get_GlobVar(v)[3]));
            // The sender's text slots are cleared and SSL is back to "false".
            Assert.Equal(new[] { "", "", "", "false", "", "", "" }, At(db.get_MailAbsender(), 1, 3, 4, 6, 7, 8, 9));
            // Only the built-in admin user remains.
            Assert.Equal(new[] { "admin" }, Col(db.get_UserDT(), "Login"));

            // The ID counters restart, so the next customer and order get ID 0 again.
            SaveKunde("", "Neu", "Neu");
            Assert.Equal(new[] { "0" }, Col(db.get_Kunden(""), "ID"));
            Assert.Equal(new[] { "0", "0" }, NewOrder(Kunde("0")).Take(2));
        }
    }
}
